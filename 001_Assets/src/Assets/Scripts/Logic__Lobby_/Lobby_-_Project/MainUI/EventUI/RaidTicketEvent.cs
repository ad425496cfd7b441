/*
 * Daily raid ticket reward panel with the same hour windows as the ticket panel, 9–10, 12–13 and
 * 18–19. It checks the slot flags in mRaidTicketEnterTime and redraws every frame through a
 * coroutine. Claiming sends a daily item request; on success, every returned item is added to the
 * inventory and the slot flags are replaced from daily_item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Torvaria
{
	public class RaidTicketEvent : BaseSceneUI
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
		/// Created when the button enables; destroyed on Hide and after a successful claim.
		/// </summary>
		GameObject mEffectObject = null;
		
		void Start()
		{
			SetLabel();
		}
		
		void SetLabel()
		{
			mTimeLabel.text = StringTable.Get("$$DailyEventTime");
			mTitleLabel.text = StringTable.Get("$$RaidTicketTime");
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
			bool _IsNew = SetBtn(false);
			return _IsNew;
		}
		
		/// <summary>
		/// _IsBtn false only computes the flag; SetNew uses this. Example: at 18:59 the hour is 18,
		/// so the third slot applies. At 20:00 no window matches, so the button greys and the
		/// result is false.
		/// </summary>
		public bool SetBtn(bool _IsBtn)
		{
			System.DateTime _DataTime =	References._GamerData.GetDateTime();
			
			bool _IsNew = false;
			
			if(9 <= _DataTime.Hour && 11 > _DataTime.Hour)
			{
				if(_IsBtn)
				{
					SetEable(!References._GamerData.mRaidTicketEnterTime.IsFristEnter);
				}
				_IsNew = !References._GamerData.mRaidTicketEnterTime.IsFristEnter;
			}
			else if(12 <= _DataTime.Hour && 14 > _DataTime.Hour)
			{
				if(_IsBtn)
				{
					SetEable(!References._GamerData.mRaidTicketEnterTime.IsSecondEnter);
				}
				_IsNew = !References._GamerData.mRaidTicketEnterTime.IsSecondEnter;
			}
			else if(18 <= _DataTime.Hour && 20 > _DataTime.Hour)
			{
				if(_IsBtn)
				{
					SetEable(!References._GamerData.mRaidTicketEnterTime.IsThirdEnter);
				}
				_IsNew = !References._GamerData.mRaidTicketEnterTime.IsThirdEnter;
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
				mCountLabel.text = StringTable.Get("$$RaidTicket") + "+2";
				if(mEffectObject == null)
				{
					// Spawned at mEffectTrans's position without being parented to it, unlike a
					// prefab created under the transform.
					mEffectObject = GameObject.Instantiate(mEffect, mEffectTrans.position, new Quaternion()) as GameObject;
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
			NetworkProcessor.Inst.Request(new Net.Request.Daily.Item(), OnResponseGetReward);
		}
		
		void OnResponseGetReward(Msg.ResultRequestServer _msg)
		{
			if (!Net.Response.CheckErrorMsg (_msg.error, _msg.result))
			{
				// Only a timeout shows the message and re-checks the button; other errors just
				// return.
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
			
			// 보상 획득에 성공하였습니다.
			Dictionary<string, ServerDataScheme.NItem> _nItemList = LitJson.JsonMapper.ToObject<Dictionary<string, ServerDataScheme.NItem>>(_msg.data["items"].ToJson());
			
			// The dictionary keys are ignored; each item value goes into the inventory.
			foreach (var _item in _nItemList)
			{
				References._GamerData.Inven.AddItem(_item.Value);
			}

			// 시간 갱신
			References._GamerData.mRaidTicketEnterTime.Set(LitJson.JsonMapper.ToObject<ServerDataScheme.EnterTime>(_jUser["daily_item"].ToJson()));
			
			if(mEffectObject != null)
			{
				GameObject.Destroy(mEffectObject);
			}
			// Cleared before SetBtn, so if the slot is still open, SetEable spawns a new effect.
			mEffectObject = null;
			
			// 획득하였으면 체크 다시 한 번 하기.
			SetBtn(true);
		}
	}
}
