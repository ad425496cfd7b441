using UnityEngine;

namespace Torvaria
{
	/// <summary>
	/// 캐릭터의 대신 서는 위치. 피해 숫자, 글자 FX, 맞는 FX 가 캐릭터 대신 target 에 붙는다.
	/// (큰 보스의 몸통 등)  target 이 없으면 자기 자신.
	/// </summary>
	public class CustomTarget : MonoBehaviour
	{
		public GameObject target;

		/// <summary>
		/// 색을 바꿀 target 렌더러의 머티리얼 번호들 ("0,2").
		/// </summary>
		public string param = "0";

		void Awake()
		{
			if (target == null)
			{
				target = gameObject;
			}
		}
	}
}
