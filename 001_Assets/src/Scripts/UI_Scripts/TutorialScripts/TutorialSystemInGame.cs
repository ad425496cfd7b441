using UnityEngine;

namespace Torvaria
{
	/// <summary>
	/// 전투 중의 튜토리얼 화면: 켜지는 동안 전투 입력을 막을 수 있다.
	/// </summary>
	public class TutorialSystemInGame : MonoBehaviour
	{
		/// 전투 입력을 막는 오브젝트
		public GameObject touchBlock;

		public void SetActive()
		{
			gameObject.SetActive(true);
		}

		/// 전투 화면의 터치를 막는다
		public void SetTouchInActiveInGame()
		{
			touchBlock.SetActive(true);
		}
	}
}
