/*
 * Daily ticket reward panel driven by the game clock. During hours 9–10, 12–13 and 18–19 it
 * enables the claim button when that window's slot in mTicketEnterTime is not yet entered, and
 * greys it out otherwise. A per-frame coroutine re-runs SetBtn while the object is active. A
 * successful claim writes the server's ticket count, u_time and slot flags back into _GamerData,
 * then re-checks the button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Torvaria
{
	public class LeafEvent : BaseSceneUI
	{
		public UISprite mBtnSrptie;
		public UILabel mBtnLabel;
		public Collider mBtnCol;
		public UILabel mCountLabel;
		public UILabel mRemianTime;
		public UILabel mRemianTimeLabel;
		public UILabel mTimeLabel;
		public UILabel mTitleLabel;
		public UILabel mDescLabel;
		public GameObject mEffect;
		public Transform mEffectTrans;
		/// <summary>
		/// Effect spawned when the button turns on. It is cleared on Hide and after a successful
		/// claim, so it is only created again on the next enable.
		/// </summary>
		GameObject mEffectObject = null;
		
		void Start()
		{
			SetLabel();
		}

		void SetLabel()
		{
			mTimeLabel.text = StringTable.Get("$$DailyEventTime");
			mTitleLabel.text = StringTable.Get("$$LeafTime");
			mDescLabel.text = StringTable.Get("$$DailyEventDesc");
			mBtnLabel.text = StringTable.Get("$$GetReward");
		}

		protected override void OnShow (object _param)
		{
			SetBtn(true);
		}

		public override void Hide ()
		{
			if(mEffectObject != null)
			{
				GameObject.Destroy(mEffectObject);
			}
			mEffectObject = null;
			base.Hide ();
		}

		public void Close()
		{
			Hide ();
		}

		void OnEnable()
		{
			// Started by name so that OnDisable can stop it by the same name.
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
			bool _IsNew = SetBtn(false);
			return _IsNew;
		}

		/// <summary>
		/// With _IsBtn false, only the flag is computed and the button is left alone; SetNew relies
		/// on this. Example: at 12:30 the hour is 12, so the second slot applies and the result is
		/// true if IsSecondEnter is false. At 11:15 no window matches, so the result is false.
		/// </summary>
		public bool SetBtn(bool _IsBtn)
		{
			System.DateTime _DataTime =	References._GamerData.GetDateTime();

			bool _IsNew = false;

			if(9 <= _DataTime.Hour && 11 > _DataTime.Hour)
			{
				if(_IsBtn)
				{
					SetEable(!References._GamerData.mTicketEnterTime.IsFristEnter);
				}
				_IsNew = !References._GamerData.mTicketEnterTime.IsFristEnter;
			}
			else if(12 <= _DataTime.Hour && 14 > _DataTime.Hour)
			{
				if(_IsBtn)
				{
					SetEable(!References._GamerData.mTicketEnterTime.IsSecondEnter);
				}
				_IsNew = !References._GamerData.mTicketEnterTime.IsSecondEnter;
			}
			else if(18 <= _DataTime.Hour && 20 > _DataTime.Hour)
			{
				if(_IsBtn)
				{
					SetEable(!References._GamerData.mTicketEnterTime.IsThirdEnter);
				}
				_IsNew = !References._GamerData.mTicketEnterTime.IsThirdEnter;
			}
			else
			{
				if(_IsBtn)
				{
					SetEable(false);
				}
				_IsNew = false;
			}
			return _IsNew;
		}

		void SetEable(bool _IsEnable)
		{
			mBtnCol.enabled = _IsEnable;

			if(_IsEnable)
			{
				mBtnSrptie.color = Color.white;
				mBtnLabel.color = Color.white;
				mCountLabel.text = StringTable.Get("Ticket") + "+30";
				// The null check stops the per-frame refresh from spawning a new effect on every
				// frame.
				if(mEffectObject == null)
				{
					mEffectObject = Fensanix.Util.InstantiatePrefab(mEffect, mEffectTrans);
				}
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
			// REQ
			NetworkProcessor.Inst.Request(new Net.Request.Daily.Ticket(), OnResponseGetReward);
		}

		void OnResponseGetReward(Msg.ResultRequestServer _msg)
		{
			if (!Net.Response.CheckErrorMsg (_msg.error, _msg.result))
			{
				// Only the timeout result shows a message and refreshes the button; any other
				// failure just returns.
				if (_msg.result == Define.ServerResult.ERR_FAILED_ALREADY_TIMEOUT)
				{
					// 시간이 지나서 더 이상 획득은 불가능합니다.
					References.Inst.sysMsgUI.Show(StringTable.Get("$$NoDailyTime"));

					SetBtn(true);
				}
				return;
			}
			
			// 성공 보상은 획득하였습니다.
			References.Inst.sysMsgUI.Show(StringTable.Get("$$GetRewardDesc"));

			// 보상 입력
			LitJson.JsonData _jUser = _msg.data["user"];

			// 현재 시간으로 바꾸기
			double _now = double.Parse(_msg.data["now"].ToJson());

			// 따옵표로 감싸져있는 숫자에서 바로 형변환이 안되므로, 한 번 거쳐가는 과정.
			LitJson.JsonData _tmpTicket = _jUser["ticket"];
			int _uGetTicket = int.Parse(_tmpTicket["count"].ToString());
			References._GamerData.GetTicket = _uGetTicket;
			References._GamerData.ticketUTime = double.Parse(_tmpTicket["u_time"].ToString());
			// The ticket count and u_time are stored before NowTimePass receives the server's now
			// value.
			References._GamerData.NowTimePass(_now);

			// 재화 표시.
			LobbySceneLogic.Inst.UpdatePlayerInfo();

			// 시간 갱신
			References._GamerData.mTicketEnterTime.Set(LitJson.JsonMapper.ToObject<ServerDataScheme.EnterTime>(_jUser["daily_ticket"].ToJson()));

			// Runs after the slot flags are updated, so a claimed window greys the button before
			// the effect is destroyed.
			SetBtn(true);

			if(mEffectObject != null)
			{
				GameObject.Destroy(mEffectObject);
			}
			mEffectObject = null;
		}
	}
}
