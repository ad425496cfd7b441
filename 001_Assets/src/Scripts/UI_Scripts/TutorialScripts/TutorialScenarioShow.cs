/*
 * Plays a tutorial scenario whenever its object is enabled. It copies its display flags to both
 * scenario systems. It then shows mScenarioNum on the introduction system or the main one, either
 * at once or, when IsLate is set, after a 0.3-second wait during which mLaterBack is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Torvaria;
using Fensanix;

namespace Torvaria
{
	public class TutorialScenarioShow : MonoBehaviour {
		public TutorialScenarioSystem mTutorialScenarioSystem;
		public TutorialScenarioSystem mTutorialScenarioIntroduction;
		public int mScenarioNum;
		public GameObject mLaterBack;

		public bool IsLate = false;
		public bool IsInGame = false;
		public bool IsNoNextActive = false;
		public bool IsNextActiveNoTouch = false;
		public bool IsIntroduction = true;

		private Vector3 mInGamePos = new Vector3 (0, -73f, 0);
		private Vector3 mOutGamePos = new Vector3 (0, -73f, 0);

		void OnEnable()
		{
			mTutorialScenarioSystem.IsInGame = IsInGame;
			mTutorialScenarioIntroduction.IsInGame = IsInGame;
			mTutorialScenarioSystem.IsNoNextActive = IsNoNextActive;
			mTutorialScenarioIntroduction.IsNoNextActive = IsNoNextActive;
			mTutorialScenarioSystem.IsNextActiveNoTouch = IsNextActiveNoTouch;
			mTutorialScenarioIntroduction.IsNextActiveNoTouch = IsNextActiveNoTouch;
			mTutorialScenarioIntroduction.transform.localPosition = mOutGamePos;

			// Hidden here as well, so a wait cut short by disabling the object does not leave it
			// showing on the next enable.
			mLaterBack.SetActive(false);

			if(!IsIntroduction)
			{
				if(!IsLate)
				{
					mTutorialScenarioSystem.Show(mScenarioNum);
				}
				else
				{
					StartCoroutine(LaterScenarioShow(0.3f));
				}
			}
			else
			{
				if(!IsLate)
				{
					mTutorialScenarioIntroduction.Show(mScenarioNum);
				}
				else
				{
					StartCoroutine(LaterScenarioShow(0.3f));
				}
			}
		}

		private IEnumerator LaterScenarioShow(float _Time)
		{
			mLaterBack.SetActive(true);
			yield return new WaitForSeconds(_Time);
			mLaterBack.SetActive(false);

			// IsIntroduction is read after the wait, so its value at that moment picks the system.
			if(!IsIntroduction)
			{
				mTutorialScenarioSystem.Show(mScenarioNum);
			}
			else
			{
				mTutorialScenarioIntroduction.Show(mScenarioNum);
			}
		}
	}

}
