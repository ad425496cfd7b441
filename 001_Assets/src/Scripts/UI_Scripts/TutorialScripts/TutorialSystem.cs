using System.Collections;
using UnityEngine;

namespace Torvaria
{
	/// <summary>
	/// 로비 튜토리얼 화면: 켜지면 안내를 보이고, 잠시 터치를 막은 뒤 보일 수도 있다.
	/// </summary>
	public class TutorialSystem : MonoBehaviour
	{
		/// 인게임(전투) 중의 튜토리얼인지
		public bool IsInGame;
		/// 터치를 막는 오브젝트 (켜져 있는 동안 아래를 누를 수 없다)
		public GameObject touchBlock;

		public void SetActive()
		{
			gameObject.SetActive(true);
		}

		/// _time 초 동안 터치를 막고 켠다
		public void NoTouchSetActive(float _time)
		{
			SetActive();
			touchBlock.SetActive(true);
			StartCoroutine(CoroutineReleaseTouch(_time));
		}

		IEnumerator CoroutineReleaseTouch(float _time)
		{
			yield return new WaitForSeconds(_time);
			touchBlock.SetActive(false);
		}
	}
}
