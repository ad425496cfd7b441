/*
 * Shows the level-up popup. Show fills the old and new values, plays a sound, spawns effects and
 * reveals the three increased values one by one through coroutines. Hide works only while IsHide
 * is true, which Show can hold off for delaySetEnabled seconds; it also destroys the spawned
 * effect children. SetTutorial, called before Hide, decides whether closing resumes the in-game
 * tutorial.
 */
using UnityEngine;
using System.Collections;

using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	public class PlayerLevelUpDescUI : MonoBehaviour
	{
		public GameObject window;

		public UISprite mIcon;
		public UILabel mLevel;
		public UILabel mLevelUp;
		public UILabel mLeaf;
		public UILabel mLeafUp;
		public UILabel mMaxLeaf;
		public UILabel mMaxLeafUp;
		public UILabel mGuaridanMaxLv;
		public UILabel mGuaridanMaxLvUp;

		public UILabel mLevelLabel;
		public UILabel mLeafLabel;
		public UILabel mMaxLeafLabel;
		public UILabel mGuaridanMaxLvLabel;
		
		public GameObject mUIEffect;
		public GameObject mUILevelEffect;
		public GameObject mUIFrontEffect;
		public Transform[] mUIEffectTrans;
		public Transform mUIFrontTrans;
		public Transform mUITrans;

		public float delaySetEnabled;
		public Collider delayTarget;

		/// <summary>
		/// Gate for Hide. It is false for delaySetEnabled seconds after Show, so early close
		/// requests are ignored.
		/// </summary>
		bool IsHide;
		bool IsTutiral = false;
		int curLevel = 0;

		public void Show(int _PerLevel, int _Level, int _PerLeaf, int _Leaf)
		{
			Igaw.FirstTeamLevel (_Level);
			References._GamerData.mServerEnter.EnterAchievement = false;

			curLevel = _Level;
			References.SetUIHide(References.UIBack.LevelInfoUI, Hide);
			window.SetActive(true);
			SetLabel ();
			IsHide = true;

			ReferencesSound.Inst.Play(GUIACType.snd_levelup);

			mIcon.spriteName = References._GamerData.iconName;

			mLevelLabel.text = StringTable.Get("$$PlayerLevel") + " " + _Level;

			mLeaf.text = _PerLeaf + "";
			mLeafUp.text = _Leaf + "";

			// The maximum is 30 plus 2 per level above 1; for example, level 5 gives 30 + 8 = 38.
			mMaxLeaf.text = (30 + (_PerLevel - 1) * 2) + "";
			mMaxLeafUp.text = (30 + (_Level - 1) * 2) + "";

			mGuaridanMaxLv.text = _PerLevel + "";
			mGuaridanMaxLvUp.text = _Level + "";

			SetUpLabel();

			Fensanix.Util.InstantiatePrefab(mUIEffect, mUITrans);
			GameObject _Obj2 = Fensanix.Util.InstantiatePrefab(mUIFrontEffect, mUIFrontTrans);

			References.ChangeLayersRecursively(_Obj2.transform, "NewFX");

			if (this.delaySetEnabled > 0)
			{
				IsHide = false;

				MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(this.delaySetEnabled, delegate(object[] _params)
				{
					IsHide = true;
				}, null);
			}
		}

		/// <summary>
		/// The labels start hidden and appear at 0, 0.3 and 0.6 seconds. The last argument indexes
		/// mUIEffectTrans, which therefore needs at least four entries.
		/// </summary>
		public void SetUpLabel()
		{
			mLeafUp.gameObject.SetActive(false);
			mMaxLeafUp.gameObject.SetActive(false);
			mGuaridanMaxLvUp.gameObject.SetActive(false);

			float _Time = 0.3f;
			int _Index = 0;
			StartCoroutine(DelayUpLabel(mGuaridanMaxLvUp.gameObject, _Time*_Index++, 3));
			StartCoroutine(DelayUpLabel(mLeafUp.gameObject, _Time*_Index++, 1));
			StartCoroutine(DelayUpLabel(mMaxLeafUp.gameObject, _Time*_Index++, 2));
		}

		/// <summary>
		/// After the wait, plays a click sound, spawns a level effect at the indexed transform's
		/// position, then shows the label.
		/// </summary>
		IEnumerator DelayUpLabel(GameObject _Label, float _Time, int _Index)
		{
			yield return new WaitForSeconds (_Time);
			
			ReferencesSound.Inst.Play(GUIACType.snd_button_a_click);

			GameObject _Obj2 = Instantiate (mUILevelEffect, mUIEffectTrans[_Index].position, new Quaternion ()) as GameObject;
			References.ChangeLayersRecursively(_Obj2.transform, "NewFX");

			_Label.SetActive(true);
		}

		public void SetLabel()
		{
			mLeafLabel.text = StringTable.Get("$$PresentTicket");
			mMaxLeafLabel.text = StringTable.Get("$$MaxTicket");
			mGuaridanMaxLvLabel.text = StringTable.Get("$$MenuGuardian") + " " + StringTable.Get("$$MaxCount") + StringTable.Get("$$Level");
		}

		/// <summary>
		/// TutorialActive runs before IsTutiral is cleared, or the tutorial would never resume.
		/// </summary>
		public void Hide()
		{
			if (!IsHide) return;

			TutorialActive();
			IsTutiral = false;

			window.SetActive(false);
			References.SetUIStatue ();

			foreach(Transform _Children in mUITrans)
			{
				Destroy(_Children.gameObject);
			}

			foreach(Transform _Children in mUIFrontTrans)
			{
				Destroy(_Children.gameObject);
			}
		}

		void TutorialActive()
		{
			if (IsTutiral)
			{
				References.Inst.uiRoot.GetComponent<ReferencesUIRoot>().SetTutorialInGame(1);
			}
		}

		/// <summary>
		/// Only stage 1, and only while it is not yet cleared, marks the tutorial for resumption
		/// when the popup closes.
		/// </summary>
		public void SetTutorial()
		{
			IsTutiral = false;
			int value = References._GamerData.selectStageID;
			
			if(value != 1) return;

			if(References._GamerData == null) return;

			if (References._GamerData.StageData.IsClearStage(value)) 
			{
				return;
			}
			
			// 1 스테이지 
			IsTutiral = true;
		}
	}
}
