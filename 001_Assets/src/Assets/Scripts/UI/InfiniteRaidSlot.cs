/*
 * Shows one raid-pass offer for the endless dungeon. Init turns a percentage into a floor count
 * based on the player's best floor, picks a crystal cost, and writes both to labels. Both click
 * handlers run the same checks in EnterGame before they open party selection. Init must run before
 * any click, because EnterGame reads mRaidFloor, mCash and mPercent, which only Init sets.
 */
using System;
using UnityEngine;
using Fensanix;

namespace Torvaria
{
	public class InfiniteRaidSlot : MonoBehaviour
	{
		public UILabel mCrystal;
		public UILabel mFloor;
		public UILabel mTitleLabel;
		public UILabel mDescLabel;
		public UILabel mBtnLabel;

		double	mRaidFloor;
		int		mCash;
		int		mPercent;

		void	Start()
		{
			SetLabel();
		}

		#region Set Data
		public void	Init(double _FloorPer)
		{
			mPercent = (int)_FloorPer;
			// The floor is the recorded max floor scaled by the percentage and then rounded. For
			// example, maxfloor 37 at 50 gives 18.5, and Math.Round's default round-half-to-even
			// turns that into 18.
			mRaidFloor = References._GamerData.infiniteRecord.maxfloor * (_FloorPer * 0.01);
			mRaidFloor = System.Math.Round(mRaidFloor);
			mFloor.text = mRaidFloor.ToString() + StringTable.Get("$$Floor");

			Fensanix.ANewGDR.AData data = null;

			// Any percentage below 90 uses the 50-percent cost row, and 90 or above uses the
			// 90-percent row.
			if( _FloorPer < 90 )
				data = GameDataRepository.Inst.GetCostTableData(CostTable.ID.clean_up_50_per);
			else
				data = GameDataRepository.Inst.GetCostTableData(CostTable.ID.clean_up_90_per);

			mCash = data.GetValueInt(CostTableKey.cash);

			mCrystal.text = mCash.ToString();
		}
        void SetLabel()
        {
			string StrDesc = StringTable.Get("$$UDRaidDesc").Replace(" ", "\n");

			mTitleLabel.text = StringTable.Get("$$UDPassTicket");
			mBtnLabel.text = StringTable.Get("$$UDPass");
			mDescLabel.text = StrDesc;
        }
		#endregion Set Data

		#region Event
		public void	OnClickOneRaid()
		{
			EnterGame();
		}

		public void OnClickTwoRaid()
		{
			EnterGame();
		}
		#endregion Event

		void	EnterGame()
		{
			Fensanix.ANewGDR.AData searchTable = GameDataRepository.Inst.GetContentsInfoTableData((int)Contents.InfinityDungeonRaid);
			int limit = searchTable.GetValueInt(ContentsTableKey.enter_limit);
			int limitCount = limit - References._GamerData.infiniteRecord.count;
			// Remaining entries are the table limit minus the entries already used. Zero or fewer
			// shows a message and stops the raid.
			if (limitCount <= 0)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$NonCount"));
				return;
			}

			// A floor of zero, as when maxfloor is 0 or rounds down to 0, is refused before any
			// crystal check.
			if (mRaidFloor <= 0)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$SkillInactive"));
				return;
			}

			if (false == LobbySceneLogic.Inst.CheckCrystal(mCash))
				return;

			// The raid percentage and flag are written to the shared record only after every check
			// has passed.
			References._GamerData.infiniteRecord.mRaidPercent = mPercent;
			References._GamerData.infiniteRecord.IsRaid = true;

			References._GamerData.selectPartyID = (int)Contents.InfinityDungeonRaid;
			LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
			LobbySceneLogic.Inst.partyInfoUI.Show(null);
		}
	}
}
