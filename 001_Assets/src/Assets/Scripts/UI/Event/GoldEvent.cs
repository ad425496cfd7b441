/*
 * Gold reward panel that allows one claim in each of three daily hour windows, tracked by
 * per-window flags in mGoldEnterTime. SetBtn reads the server-synced time, picks the window and
 * reports whether its claim is still open, updating the button only when asked. SetNew returns
 * that answer alone, and a per-frame coroutine keeps the button current while enabled. Claiming
 * sends a Gold request; a successful reply applies payment, time and the daily_gold flags, then
 * refreshes the button and removes the effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Torvaria.ServerDataScheme;
using static Fensanix.ANewGDR;
using Torvaria.Net.Request.Daily;

namespace Torvaria
{
	public class GoldEvent : BaseSceneUI
	{
		public UISprite mBtnSrptie;
		public UILabel mBtnLabel;
		public UnityEngine.Collider mBtnCol;
		public UILabel mCountLabel;
		public UILabel mRemianTime;
		public UILabel mRemianTimeLabel;
		public UILabel mTimeLabel;
		public UILabel mTitleLabel;
		public UILabel mDescLabel;
		
		public GameObject mEffect;
		public Transform mEffectTrans;

		private GameObject mEffectObject;

		void Start()
		{
			SetLabel();
		}

		void SetLabel()
		{
			mTimeLabel.text = StringTable.Get("$$DailyEventTime");
			mTitleLabel.text = StringTable.Get("$$GoldTime");
			mDescLabel.text = StringTable.Get("$$DailyEventDesc");
			mBtnLabel.text = StringTable.Get("$$GetReward");
		}

		protected override void OnShow(object _param)
        {
			SetBtn(true);
        }


		public override void Hide()
		{
			if (null != mEffectObject)
				GameObject.Destroy(mEffectObject);

			mEffectObject = null;

			base.Hide();
		}

		public void Close()
		{
			Hide();
		}

		void OnEnable()
		{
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
                SetBtn(true);
            }
		}

		public bool SetNew()
		{
			var result = SetBtn(false);

			return result;
		}

		public bool SetBtn(bool _IsBtn)
		{
			var nowTime = References._GamerData.GetDateTime();
			var IsNew = false;
			// Windows start at hours 9, 12 and 18 and each covers two hours, with the upper hour
			// excluded; for example, 10:59 is in the first window and 11:00 is in none.
			if( 9 <= nowTime.Hour && 11 > nowTime.Hour)
			{
				if(_IsBtn)
					SetEable(!References._GamerData.mGoldEnterTime.IsFristEnter);

				IsNew = !References._GamerData.mGoldEnterTime.IsFristEnter;
			}
			else if (12 <= nowTime.Hour && 14 > nowTime.Hour)
			{
				if (_IsBtn)
					SetEable(!References._GamerData.mGoldEnterTime.IsSecondEnter);

				IsNew = !References._GamerData.mGoldEnterTime.IsSecondEnter;
			}
			else if (18 <= nowTime.Hour && 20 > nowTime.Hour)
			{
				if (_IsBtn)
					SetEable(!References._GamerData.mGoldEnterTime.IsThirdEnter);

				IsNew = !References._GamerData.mGoldEnterTime.IsThirdEnter;
			}
			else
			{
				// Outside every window the button is off and nothing is reported as claimable.
				if(_IsBtn)
					SetEable(false);

				IsNew = false;
			}

			return IsNew;
		}

		void SetEable(bool _IsEnable)
		{
			mBtnCol.enabled = _IsEnable;
			if (_IsEnable)
			{
				mBtnSrptie.color = Color.white;
				mBtnLabel.color = Color.white;
				mCountLabel.text = StringTable.Get("Gold") + "+5000";
				if (null == mEffectObject)
					mEffectObject = Fensanix.Util.InstantiatePrefab(mEffect, mEffectTrans);
			}
			else
			{
				mBtnSrptie.color = Color.gray;
				mBtnLabel.color = Color.gray;
				mCountLabel.text = string.Empty;
			}
				
		}

		public void OnClickReward()
		{
			NetworkProcessor.Inst.Request(new Gold(), OnResponseGetReward);
		}

		void OnResponseGetReward(Torvaria.Msg.ResultRequestServer _msg)
		{
			if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
			{
				// A timeout result shows a message and re-checks the button against the current
				// window; other failures just return.
				if (_msg.result == Define.ServerResult.ERR_FAILED_ALREADY_TIMEOUT)
				{
					References.Inst.sysMsgUI.Show(StringTable.Get("$$NoDailyTime"));
					SetBtn(true);
				}

				return;
			}

			References.Inst.sysMsgUI.Show(StringTable.Get("$$GetRewardDesc"));

			var user = _msg.data["user"];

			var now = double.Parse(_msg.data["now"].ToJson());

			References._GamerData.SetPayment(_msg);
			References._GamerData.NowTimePass(now);
			LobbySceneLogic.Inst.UpdatePlayerInfo();

			// The window flags come from the reply's user daily_gold object, so the following
			// SetBtn sees the claimed window as used.
			References._GamerData.mGoldEnterTime.Set(LitJson.JsonMapper.ToObject<EnterTime>(user["daily_gold"].ToJson()));
			SetBtn(true);

			if (null != mEffectObject)
				GameObject.Destroy(mEffectObject);

			mEffectObject = null;
		}
	}
}
