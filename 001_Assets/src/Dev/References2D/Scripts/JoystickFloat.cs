using UnityEngine;

namespace Torvaria
{
	/// <summary>
	/// 전투 화면의 떠 있는 조이스틱 (연출 중에는 꺼 둔다)
	/// </summary>
	public class JoystickFloat : MonoBehaviour
	{
	}
}
