using UnityEngine;

namespace Torvaria
{
	/// <summary>
	/// 조이스틱 조작의 공격 버튼: 공격할 때 앞으로 내딛는 움직임의 설정
	/// </summary>
	public class AttackBtn4Joystick : MonoBehaviour
	{
		public iTween.EaseType attackMoveType = iTween.EaseType.easeOutQuad;
		public float attackMoveDist;
		public float attackMoveSpeed;
	}
}
