using UnityEngine;

namespace Torvaria
{
	/// <summary>
	/// 캐릭터 프리팹에 붙여 두는 초기화 속성. ActionAgentHelper.CreatePrefabIP 가 프리팹을 만든 뒤
	/// 캐릭터 테이블 ID 로 Do 를 부른다. (캐릭터마다 다른 꾸밈 등)
	/// </summary>
	public abstract class AInitProperty : MonoBehaviour
	{
		/// <summary>
		/// Called once per CreatePrefabIP call, after the instance is created.
		/// </summary>
		public abstract void Do(int _characterID);
	}
}
