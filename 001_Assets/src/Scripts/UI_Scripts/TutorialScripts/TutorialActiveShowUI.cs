using UnityEngine;
using Torvaria;
using Fensanix;

namespace Torvaria
{
	/// <summary>
	/// 객체가 SetActive(true)가 될 때 실행된다.
	/// </summary>
	public class TutorialActiveShowUI : MonoBehaviour {
		public TutorialSystem mTutorialSystem;
		public string mMethodName; //Invoke할 메소드의 이름

		/// <summary>
		/// Calls mMethodName on mTutorialSystem by name with no delay on every enable.
		/// </summary>
		void OnEnable()
		{
			mTutorialSystem.Invoke(mMethodName, 0);
		}

		void Update()
		{

		}

	}

}
