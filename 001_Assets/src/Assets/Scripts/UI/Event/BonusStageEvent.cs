/*
 * Lobby panel for bonus stages. Start fills the static labels, plus a name and sprite for each of
 * the bonus_party_count table rows. While the panel is enabled, a coroutine runs SetEable(true)
 * every frame so the enter button follows the lobby clock. SetEable needs at least one bonus row
 * whose open level the team has reached; otherwise it returns false without touching the button.
 * SetNew runs the same check without changing the button, and Hide destroys the spawned effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Torvaria.ServerDataScheme;
using static Fensanix.ANewGDR;
using Torvaria.Net.Request.Daily;

namespace Torvaria
{
	public class BonusStageEvent : BaseSceneUI
	{
		public UISprite mBtnSrptie;
		public UILabel mBtnLabel;
		public UnityEngine.Collider mBtnCol;
		public UILabel mDesc;
		public UILabel mEnterTimeTitleLabel;
		public UILabel mEnterTimeLabel;
		public UILabel mBonusStageLabel;
		public UILabel[] mBonusStageNames;
		public UISprite[] mBonusStageSprites;

		public GameObject mEffect;
		public Transform mEffectTrans;

		private GameObject mEffectObject;

		void Start()
		{
			SetLabel();
		}

		void SetLabel()
		{
			mDesc.text = StringTable.Get("$$BonusEnterDesc");
			mBonusStageLabel.text = StringTable.Get("$$Mission");
			mEnterTimeTitleLabel.text = StringTable.Get("$$EnterTime") + ":";
			mEnterTimeLabel.text = "9:00 ~ 11:30, 12:00 ~ 17:30, 18:00 ~ 8:30";
			mBtnLabel.text = StringTable.Get("$$PastEnter");

			// mBonusStageNames and mBonusStageSprites are indexed up to bonus_party_count, so each
			// array must hold at least that many entries.
			for(int i = 0; i < ContentsInfoTableKey.bonus_party_count; i++ )
			{
				AData group_data = GameDataRepository.Inst.GetContentsInfoTableData(ContentsInfoTableKey.bonus + i);

				mBonusStageNames[i].text = StringTable.GetContentText(ContentsInfoTableKey.bonus + i, ContentsTableKey.group_name_str, group_data);
				mBonusStageSprites[i].spriteName = group_data.GetValue(ContentsTableKey.stage_image);
			}
		}

		protected override void OnShow(object _param)
        {
            SetEable(true);
        }

		public override void Hide()
		{
			if(null != mEffectObject)
				GameObject.Destroy(mEffectObject);

			mEffectObject = null;

			base.Hide();
		}

		void OnEnable()
		{
			// The coroutine is started by name so OnDisable can stop it with the same name string.
			StartCoroutine("onTimer");
		}

		void OnDisable()
		{
			StopCoroutine("onTimer");
		}

		IEnumerator onTimer()
		{
			while (true)
			{
				yield return null;
                SetEable(true);
            }
		}

		public bool SetNew()
		{
			var result = SetEable(false);

			return result;
        }

        /// <summary>
        /// The result is true only when LobbyClock.StageEnter returns a positive value and some
        /// bonus row is open at the team level. The button state itself follows only the clock
        /// value.
        /// </summary>
        public bool SetEable(bool _IsBtn)
		{
            var result = false;
			int enter = LobbyClock.StageEnter();
			if(enter > 0)
			{
                result = true;
			}

            var IsAnyEnter = false;
            // Stops at the first row whose open level is at or below the team level; for example,
            // with levels 20 and 5 and team level 8, IsAnyEnter becomes true on the second row.
            for (int i = 0; i < ContentsInfoTableKey.bonus_party_count; i++)
            {
                AData group_data = GameDataRepository.Inst.GetContentsInfoTableData(ContentsInfoTableKey.bonus + i);
                var open_level = group_data.GetValueInt(ContentsTableKey.open_level + "_" + 1);
                if (References._GamerData.teamLevel >= open_level)
                {
                    IsAnyEnter = true;
                    break;
                }
                else
                {
                    IsAnyEnter = false;
                }
            }

            if (!IsAnyEnter)
                return false;

			if (_IsBtn)
            {
                SetBtn(enter > 0);
            }

            return result;
        }

        void SetBtn(bool _IsEnable)
		{
			mBtnCol.enabled = _IsEnable;
            if (_IsEnable)
			{
				mBtnSrptie.color = Color.white;
				mBtnLabel.color = Color.white;

				if(null == mEffectObject)
					mEffectObject = Instantiate(mEffect, mEffectTrans.position, new Quaternion()) as GameObject;
			}
			else
			{
				mBtnSrptie.color = Color.gray;
				mBtnLabel.color = Color.gray;
			}
		}

		public void OnClickStage()
		{
			LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
			LobbySceneLogic.Inst.contentUpperObject.mBonusEventUI.Show();
		}
	}
}
