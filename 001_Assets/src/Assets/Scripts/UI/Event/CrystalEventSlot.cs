/*
 * One reward tier row of a crystal event. Init stores the event, tier and type, lays out item
 * icons and then a gold icon in the grid, shows progress as current/required, and picks one of
 * three button states. Icons are pooled in mItemIcons and reused across Init calls, with mCount
 * marking how many are in use and the rest hidden. Clicking the enabled button sends a buy or use
 * reward request with the event version, event id and tier id. A successful response updates
 * player data and switches the row to completed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Torvaria.ServerDataScheme;
using static Fensanix.ANewGDR;
using Torvaria.Net.Request.Payment;
using Torvaria.Net.Request.Own;
using Torvaria.Net.Request.Event;
using Torvaria.Msg;
using Torvaria.Net;

namespace Torvaria
{
	public class CrystalEventSlot : MonoBehaviour
	{
		// ### UI 변수
		public UIGrid mItemGrid;
		public GameObject mReward;
		public UILabel mCrysytalValue;
		public GameObject mBtn;
		public GameObject mComplete;
		public GameObject mNonBtn;
		public UISprite mBtnSprite;
		public UILabel mBtnLabel;
		public UILabel mCompleteLabel;
		CrystalEvent.CrystalEventType mType;
		int mCount = 0;
		bool IsGet = false;

		// ### 데이터 변수
		CrystalEventInfo mInfo;
		CrystalEventReward mRewardInfo;

		// ### 아이콘 리스트 변수
		List<GameObject> mItemIcons = new List<GameObject>();

		void AddIcon(AttendUI.AttendRewardData _Data)
		{
			var icon = Fensanix.Util.InstantiatePrefab(mReward, mItemGrid.transform);
			icon.GetComponent<AttendRewardSlot>().Init(_Data);
			icon.SetActive(true);
			mItemIcons.Add(icon);
		}

		/// <summary>
		/// All pooled icons are reactivated first so they can be re-initialized; those beyond
		/// mCount are hidden after layout.
		/// </summary>
		public void Init(CrystalEventInfo _Info, CrystalEventReward _Reward, int _Value, CrystalEvent.CrystalEventType _Type)
		{
			mInfo = _Info;
			mRewardInfo = _Reward;
			mType = _Type;
			mCount = 0;
			IsGet = false;

			for(int i = 0; i < mItemIcons.Count; i++)
			{
				mItemIcons[i].SetActive(true);
			}

			// ### UI 설정.
			SetItem(_Reward);
			SetReward(_Reward);

			mItemGrid.Reposition();

			for (int i = mCount; i < mItemIcons.Count; i++)
				mItemIcons[i].SetActive(false);

			mCrysytalValue.text = _Value + "/" + _Reward.mValue;

			mBtnLabel.text = StringTable.Get("$$Get");
			mCompleteLabel.text = StringTable.Get("$$CompleteReward");

			SetBtn(_Value, _Reward.mValue);
		}

		/// <summary>
		/// Picks state 0 (claimable) when the tier is unclaimed and the value reaches the
		/// requirement, 1 when it is unclaimed and short, and 2 when it was already claimed. For
		/// example, an unclaimed 7/10 gives 1 and 10/10 gives 0.
		/// </summary>
		public void SetBtn(int _Value, int _NeedValue)
		{
			bool IsRewardGet = false;

			// ### 타입에 맞게 설정.
			if (mType == CrystalEvent.CrystalEventType.Buy)
			{
				IsRewardGet = References._GamerData.IsGetEventReward(References._GamerData.mCrystalBuyEvents, mInfo.mEventId, mRewardInfo.mId);
			}
			else if (mType == CrystalEvent.CrystalEventType.Use)
			{
				IsRewardGet = References._GamerData.IsGetEventReward(References._GamerData.mCrystalUseEvents, mInfo.mEventId, mRewardInfo.mId);
			}

			if (IsRewardGet == false)
			{
				if (_Value >= _NeedValue)
				{
					SetBtn(0);
				}
				else
				{
					SetBtn(1);
				}
			}
			else
			{
				SetBtn(2);
			}
		}

		/// <summary>
		/// Only state 0 sets IsGet, which OnClickReward requires. State 1 keeps the button but
		/// shows mNonBtn over it, and any other value hides the button and shows the completed
		/// mark.
		/// </summary>
		public void SetBtn(int _Get)
		{
			mBtn.SetActive(true);
			mComplete.SetActive(false);
			mNonBtn.SetActive(false);

			if (_Get == 0)
			{
				IsGet = true;
				mNonBtn.SetActive(false);
			}
			else if (_Get == 1)
			{
				IsGet = false;
				mNonBtn.SetActive(true);
			}
			else
			{
				IsGet = false;
				mBtn.SetActive(false);
				mComplete.SetActive(true);
			}
		}

		void SetReward(CrystalEventReward _Package)
		{
			// ### 골드 보상이 있다면 아이콘 생성.
			if (_Package.mGold > 0)
			{
				AttendUI.AttendRewardData GoldData = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Gold, 0, _Package.mGold);

				if (mCount + 1 > mItemIcons.Count)
					AddIcon(GoldData);
				else
					mItemIcons[mCount].GetComponent<AttendRewardSlot>().Init(GoldData);

				mCount += 1;
			}
		}

		void SetItem(CrystalEventReward _Package)
		{
			// ### 아이템 보상 아이콘 생성.
			foreach (KeyValuePair<int, int> item in _Package.mItems)
			{
				AttendUI.AttendRewardData InvenData = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Item, item.Key, item.Value);

				if (mCount + 1 > mItemIcons.Count)
					AddIcon(InvenData);
				else
					mItemIcons[mCount].GetComponent<AttendRewardSlot>().Init(InvenData);

				mCount += 1;
			}
		}

		public void OnClickReward()
		{
			// ### 버튼이 비활성화 되어있다면.
			if (IsGet == false)
				return;

			// ### 시간이 끝났다면.
			if(mInfo.IsOpen((int)References._GamerData.nowTime) == false)
				return;

			// ### 타입에 맞게 설정.
			if (mType == CrystalEvent.CrystalEventType.Buy)
			{
				NetworkProcessor.Inst.Request(new JewelBuy(mInfo.mVersion, mInfo.mEventId, mRewardInfo.mId), OnResponseReward);
			}
			else if (mType == CrystalEvent.CrystalEventType.Use)
			{
				NetworkProcessor.Inst.Request(new JewelUse(mInfo.mVersion, mInfo.mEventId, mRewardInfo.mId), OnResponseReward);
			}
		}

		void OnResponseReward(ResultRequestServer _msg)
		{
			// On any failure the row state is left unchanged; only the already-rewarded result
			// shows a message.
			if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
			{
				// ## 이미 보상을 받은 상황!
				if (_msg.result == Define.ServerResult.ERR_FAILED_ALREADY_REWARD)
				{
					References.Inst.sysMsgUI.Show(StringTable.Get("$$AlreadyAttend"));
				}

				return;
			}

			//## 시간정보 갱신
			References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

			// ## 인벤토리 갱신
			References._GamerData.Inven.AddItem(_msg);
			References._GamerData.SetPayment(_msg);
			References._GamerData.SetPackageEvent(_msg);

			//## 플레이어 정보 갱신
			LobbySceneLogic.Inst.UpdatePlayerInfo();
			// Marks the tier completed directly, without re-reading the claimed-reward list.
			SetBtn(2);
		}
	}
}
