/*
 * Mission board screen. While mServerEnter.EnterMission is false, Show asks the server for mission
 * info, sets that flag, stores the counter and slots in shared player data, and then shows the
 * panel. Otherwise it shows the panel at once. SetPenal works out remaining attempts, the reset
 * cost and the sweep ticket count, and hands each MissionData to a MissionSlot. The reset button
 * confirms, sends a New request and redraws on reply. MissionData wraps a random-task table row,
 * and its SetTableData must run before any getter, since each getter reads mTableData.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Fensanix;
using LitJson;
using Torvaria.ServerDataScheme;
using Torvaria.Net.Request.Mission;
using Torvaria.Msg;

namespace Torvaria
{
	public class MissionUI : BaseSceneUI
	{
		public MissionSlot[]	mMissionSlots;
		public UILabel			mClearAmount;
		public UILabel			mMissionCount;
		public UILabel			mCleanUpTicketCount;
		public UILabel			mTitle;
		public UILabel			mMissionCountLabel;
		public UILabel			mClearMissionLabel;

		public GameObject		mRewardInfo;
		public GameObject		mRestBtn;
		public UILabel			mRewardGold;
		public ShopItemSlot[]	mRewardItems;
		public UILabel			mRewardDesc;
		public UILabel			mOkBtn;

		int						mCash;
		/// <summary>
		/// Attempts left, read by MissionSlot before every play or sweep. Only SetPenal sets it.
		/// </summary>
		public int				mCount;

		void Start()
		{
			SetLabel();
		}

		public void Show()
		{
			LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);

			if(false == References._GamerData.mServerEnter.EnterMission)
			{
				// The Info reply handler calls Show(null) itself, so the panel opens only after
				// the data arrives.
				NetworkProcessor.Inst.Request( new Info(), OnResponseSetContents );
			}
			else
			{
				Show(null);	
			}
		}

		void OnResponseSetContents(Torvaria.Msg.ResultRequestServer _msg)
		{
			if(false == Net.Response.CheckErrorMsg(_msg.error, _msg.result))
				return;

			// The server time arrives as JSON text and is parsed as a double before the clock is
			// updated.
			References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
			References._GamerData.mServerEnter.EnterMission = true;

			JsonData json = _msg.data["user"]["tobol"];
			Mission mission = JsonMapper.ToObject<Mission>(json.ToJson());	
			References._GamerData.mRefreshCount.mMissionCount = mission.count;
			References._GamerData.SetMissionData(mission.slots);

			Show(null);
		}

		protected override void OnShow(object _param)
		{
			SetPenal();
		}

		void SetPenal()
		{
			int max = References._GamerData.mVip.mResetCount.mMissionMax;
			// Remaining attempts are the VIP maximum minus those used. For example, max 5 with 5
			// used gives 0, which shows the reset button.
			mCount = max - References._GamerData.mRefreshCount.mMissionCount;
			mRestBtn.SetActive( mCount <= 0 );

			// Clear Cash
			mCash = GameDataRepository.Inst.GetCostTableData(CostTable.ID.task_reget).GetValueInt(CostTableKey.cash);
			mClearAmount.text = mCash.ToString();

			// Have Mission Count
			mMissionCount.text = mCount.ToString() + "/" + max.ToString();

			// Clean up Item
			Fensanix.ANewGDR.AData data = GameDataRepository.Inst.GetRandomTaskData(1);
			int itemCount = References._GamerData.Inven.GetItemCount(data.GetValueInt(RandomTaskTableKey.clean_Item));
			mCleanUpTicketCount.text = "x" + itemCount.ToString();

			// Slots are paired with mMissionDatas by index, so the data list needs at least as
			// many entries as there are slots.
			for( int i=0 ; i<mMissionSlots.Length ; i++ )
			{
				mMissionSlots[i].SetData(References._GamerData.mMissionDatas[i]);
			}
		}

		void SetLabel()
		{
			mMissionCountLabel.text = StringTable.Get("$$ChallangeAllowCount");
			mClearMissionLabel.text = StringTable.Get("$$NewMission");
			mOkBtn.text = StringTable.Get("$$Confirm");
			mRewardDesc.text = StringTable.Get("$$GetRewardDesc");
		}

		public override void Hide()
		{
			base.Hide();
		}

		void	YesRestMission(params object[] _params)
		{
			NetworkProcessor.Inst.Request( new New(), OnResponseSetNewContents);
		}

		void	Cancel(params object[] _params)
		{}

		void	OnResponseSetNewContents(Torvaria.Msg.ResultRequestServer _msg)
		{
			if(false == Net.Response.CheckErrorMsg(_msg.error, _msg.result))
				return;

			// Unlike the Info reply, this reply also updates payment state through SetPayment.
			References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
			References._GamerData.SetPayment(_msg);

			JsonData json = _msg.data["user"]["tobol"];
			Mission mission = JsonMapper.ToObject<Mission>(json.ToJson());	
			References._GamerData.mRefreshCount.mMissionCount = mission.count;
			References._GamerData.SetMissionData(mission.slots);
		
			LobbySceneLogic.Inst.UpdatePlayerInfo();
			// SetPenal redraws the open panel directly, without going through Show.
			SetPenal();
		}

		public class MissionData
		{
			public int					mId;
			public int					mStageId;
			public List<Inventory.Item>	mReward;

			int							mContentId;
			Fensanix.ANewGDR.AData		mTableData;
			Fensanix.ANewGDR.AData		mContentsData;

			public	MissionData()
			{
				mId = 0;
			}

			public int	GetLevel()
			{
				int level = mTableData.GetValueInt(RandomTaskTableKey.contents_lv);

				return level;
			}

			public int	GetGold()
			{
				int gold = mTableData.GetValueInt(RandomTaskTableKey.gold);

				return gold;
			}

			public int	GetCleanUpCrystal()
			{
				int crystal = mTableData.GetValueInt(RandomTaskTableKey.clean_cash);

				return crystal;
			}

			public int GetCleanUpItem()
			{
				int itemID =  mTableData.GetValueInt(RandomTaskTableKey.clean_Item);

				return itemID;
			}

			public int	GetCleanUpItemCount()
			{
				int itemCount = mTableData.GetValueInt(RandomTaskTableKey.item_value);

				return itemCount;
			}

			public string GetName()
			{
				string name = StringTable.GetContentText(mContentId, ContentsTableKey.group_name_str, mContentsData);

				return name;
			}

			public string GetDesc()
			{
				string desc = StringTable.GetContentText(mContentId, ContentsTableKey.group_desc_str, mContentsData);

				return desc;
			}

			public void	SetTableData()
			{
				mTableData = GameDataRepository.Inst.GetRandomTaskData(mId);

				// Searches the numbered stage columns 1..count_stage_id for mStageId, so mStageId
				// must be set first. The matching column index selects the content ID. With no
				// match, mContentId and mContentsData keep their earlier values, which are 0 and
				// null for a new instance.
				for(int i=0; i<RandomTaskTableKey.count_stage_id; i++)
				{
					int stage = mTableData.GetValueInt(RandomTaskTableKey.contents + (i+1).ToString());

					if(mStageId == stage)
					{
						mContentId = mTableData.GetValueInt(RandomTaskTableKey.contens_info_id + (i+1).ToString());

						mContentsData = GameDataRepository.Inst.GetContentsInfoTableData(mContentId);
						break;
					}
				}
			}

			public void	SetReward(List<int> _Reward)
			{
				mReward = new List<Inventory.Item>();

				for(int i=0; i<_Reward.Count; i++)
				{
					Inventory.Item reward = new Inventory.Item();

					// Reward codes below 10 name the column directly, so 3 reads the item and
					// item_count keys with 3 appended. Codes of 10 or more keep only the last
					// digit and append it to the item1 and item_count1 keys, so 12 appends 2.
					if(_Reward[i] < 10)
					{
						reward.tableID = mTableData.GetValueInt(RandomTaskTableKey.item + _Reward[i].ToString());
						reward.stackCount = mTableData.GetValueInt(RandomTaskTableKey.item_count + _Reward[i].ToString());
					}
					else
					{
						int key = _Reward[i] % 10;
						reward.tableID = mTableData.GetValueInt(RandomTaskTableKey.item1 + key.ToString());
						reward.stackCount = mTableData.GetValueInt(RandomTaskTableKey.item_count1 + key.ToString());
					}
					
					mReward.Add(reward);
				}
			}
		}

		public void ShowRewardInfo(MissionData _MissionData)
		{
			// Reopens the mission board before building the reward popup.
			Show();
			
			List<AttendUI.AttendRewardData> rewards = new List<AttendUI.AttendRewardData>();

			AttendUI.AttendRewardData gold = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Gold, 0, _MissionData.GetGold());
			rewards.Add(gold);

			// The loop length follows mRewardItems, not mReward, so mReward needs at least that
			// many entries. Gold always comes first in the popup.
			for(int i=0 ; i<mRewardItems.Length ; i++)
			{
				AttendUI.AttendRewardData item = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Item, _MissionData.mReward[i].tableID, _MissionData.mReward[i].stackCount);
				rewards.Add(item);
			}

			LobbySceneLogic.Inst.rewardInfoUI.Show(rewards.ToArray(), StringTable.Get("$$GetRewardDesc"));
		}

		public void OnClickRewardOk()
		{
			mRewardInfo.SetActive(false);
		}

		public void OnClickResetMission()
		{
			// Crystals are checked before the confirm dialog appears, and the No callback does
			// nothing.
			if(false == LobbySceneLogic.Inst.CheckCrystal(mCash))
				return;

			References.Inst.sysMsgUI.SetFuncYes(YesRestMission, null);
			References.Inst.sysMsgUI.SetFuncNo(Cancel, null);
			References.Inst.sysMsgUI.Show(StringTable.Get("$$MissionShuffle"), false);
		}
	}
}
