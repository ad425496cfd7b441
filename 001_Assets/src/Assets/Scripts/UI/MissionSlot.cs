/*
 * Drives one mission card. SetData fills level, title, description, gold and item rewards from a
 * MissionData. The two sweep buttons open a confirmation showing the cost in crystals or ticket
 * items. Their confirm callbacks recheck the remaining count and the cost, then send a Clear
 * request with mode 2 for crystals or 1 for items. The play button instead stores the mission as
 * the selected stage and opens party selection. OnResponMission applies the server reply to shared
 * player data and refreshes the mission, lobby and guardian screens.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Torvaria.Msg;
using Torvaria.Net.Request.Mission;
using Torvaria.ServerDataScheme;
using LitJson;

namespace Torvaria
{
	public class MissionSlot : MonoBehaviour
	{
		public AttendRewardSlot[]	mRewardSlots;
		public UILabel				mLv;
		public UILabel				mTitle;
		public UILabel				mDesc;
		public UILabel				mRaidAmount;
		public UILabel				mRaidItemCount;
		public UILabel				mPlayBtnLabel;

		MissionUI.MissionData		mMissionData;
		int							mCash;

		void Start()
		{
			SetLabel();
		}

		void SetLabel()
		{
			mPlayBtnLabel.text = StringTable.Get("$$Challenge");
			mRaidAmount.text = StringTable.Get("$$Raid");
			mRaidItemCount.text = StringTable.Get("$$Raid");
		}

		public void	SetData(MissionUI.MissionData _MissionData)
		{
			mMissionData = _MissionData;

			mLv.text = "Lv. " + mMissionData.GetLevel();
			mTitle.text = mMissionData.GetName();
			mDesc.text = mMissionData.GetDesc();
			mCash = mMissionData.GetCleanUpCrystal();

			// Slot 0 always holds gold, and slot i from 1 onward shows reward i-1, so mReward
			// needs at least Length-1 entries.
			mRewardSlots[0].InitReward(AttendRewardSlot.RewardType.Gold, mMissionData.GetGold(), 0);

			for( int i=1 ; i<mRewardSlots.Length ; i++)
			{
				mRewardSlots[i].InitReward(AttendRewardSlot.RewardType.Item, mMissionData.mReward[i-1].stackCount, mMissionData.mReward[i-1].tableID);
			}
		}

		public void OnClickRaid()
		{
			AttendUI.AttendRewardData[] NeedItem = new AttendUI.AttendRewardData[1];
			// Only the crystal cost is passed here, while the item variant below passes the owned
			// count and the required count as separate arguments.
			NeedItem[0] = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Crystal, 0, mCash, 0);

			LobbySceneLogic.Inst.mNeedItemMsgUI.Show(NeedItem, StringTable.Get("$$MissionTitle"), StringTable.Get("$$RaidQuestion"), CrystalCleanUp);
		}

		public void OnClickItemRaid()
		{
			AttendUI.AttendRewardData[] NeedItem = new AttendUI.AttendRewardData[1];

			int itemId = mMissionData.GetCleanUpItem();
			int itemCount = References._GamerData.Inven.GetItemCount(itemId);
			
			NeedItem[0] = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Item, itemId, itemCount, mMissionData.GetCleanUpItemCount());

			LobbySceneLogic.Inst.mNeedItemMsgUI.Show(NeedItem, StringTable.Get("$$MissionTitle"), StringTable.Get("$$RaidQuestion"), CrystalCleanUpItem);
		}

		void CrystalCleanUp()
		{
			// These checks run when the confirm callback fires, not when the dialog opens.
			// Remaining attempts come from MissionUI.mCount, which SetPenal computes.
			int count = LobbySceneLogic.Inst.contentUpperObject.mMissionUI.mCount;
			if(count <= 0)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$NonCount"));
				return;
			}

			if (false == LobbySceneLogic.Inst.CheckCrystal(mCash))
				return;

			NetworkProcessor.Inst.Request( new Clear(mMissionData.mId, 2), OnResponMission);
		}

		void CrystalCleanUpItem()
		{
			int count = LobbySceneLogic.Inst.contentUpperObject.mMissionUI.mCount;
			if(count <= 0)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$NonCount"));
				return;
			}

			int itemCount = References._GamerData.Inven.GetItemCount(mMissionData.GetCleanUpItem());

			// The owned ticket count is read again at confirm time, and fewer than the required
			// count stops before any request is sent.
			if( itemCount < mMissionData.GetCleanUpItemCount() )
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$NoRaidTicket"));
				return;
			}

			NetworkProcessor.Inst.Request( new Clear(mMissionData.mId, 1), OnResponMission);
		}

		void OnResponMission(ResultRequestServer _msg)
		{
			// On an error nothing below runs, so the local player data stays unchanged.
			if(false == Net.Response.CheckErrorMsg(_msg.error, _msg.result))
				return;

			// Set Tobol
			JsonData json = _msg.data["user"]["tobol"];
			// The tobol object holds the mission counter and slots, which are mapped onto Mission
			// and stored in the shared player data.
			Mission mission = JsonMapper.ToObject<Mission>(json.ToJson());
			References._GamerData.mRefreshCount.mMissionCount = mission.count;
			References._GamerData.SetMissionData(mission.slots);

			// Set reward
			var itemData = JsonMapper.ToObject<System.Collections.Generic.Dictionary<string,ServerDataScheme.NItem>>(_msg.data["items"].ToJson());
			// Every granted item in the string-keyed items map is added to the inventory.
			foreach(KeyValuePair<string, ServerDataScheme.NItem> entry in itemData)
			{
				References._GamerData.Inven.AddItem(entry.Value);
			}
			References._GamerData.SetPayment(_msg);

			References._GamerData.SetAchievement(_msg.data["user"]);

			//show result
			LobbySceneLogic.Inst.contentUpperObject.mMissionUI.ShowRewardInfo(mMissionData);
			LobbySceneLogic.Inst.UpdatePlayerInfo();
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.RefreshRaid();
		}

		public void OnClickPlay()
		{
			int count = LobbySceneLogic.Inst.contentUpperObject.mMissionUI.mCount;
			if(count <= 0)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$NonCount"));
				return;
			}

			References._GamerData.selectPartyID = (int)Contents.Mission;
			LobbySceneLogic.Inst.partyInfoUI.eventStageId = mMissionData.mStageId;
			References._GamerData.selectStageID = mMissionData.mStageId;

			References._GamerData.mSelectMission = mMissionData;

			LobbySceneLogic.Inst.partyInfoUI.Show(null);

			List<int> missionReward = new List<int>();

			// Each reward becomes its table ID repeated stackCount times. For example, rewards ID
			// 5 x2 and ID 7 x1 give the drop list [5,5,7].
			for(int i=0; i<mMissionData.mReward.Count; i++)
			{
				for(int j=0; j<mMissionData.mReward[i].stackCount; j++)
				{
					missionReward.Add(mMissionData.mReward[i].tableID);
				}
			}
			
			References._GamerData.StageData.BeginStage.SetDropItems(missionReward.ToArray());
		}
	}
}
