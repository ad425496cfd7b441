/*
 * Fills the stage list panel. Show stores the world number, stage number and stage type, then
 * calls the base Show; OnShow picks one of three fillers: normal or hard list, hell list, or guild
 * list. Each filler reuses existing slot components by index and instantiates more from a prefab
 * only when the list is short, then repositions the table and resets the scroll view. Hide
 * destroys every slot child and clears both lists, so the next showing rebuilds from prefabs.
 * SetGrid keeps only one of the two tables active at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using Fensanix;

namespace Torvaria
{
	public class StageUI : BaseSceneUI 
	{
		public UICenterOnChild mCenter;
		public UIScrollView mView;
		public UITable mTable;
		public UITable mHellTable;
		public GameObject mStageSlot;
		public GameObject mHellStageSlot;
		public StagePerfactRewardUI mStagePerfactRewardUI;
		public StagePerfactRewardUI mHellStagePerfactRewardUI;

		private Torvaria.StageSelectUI.StageType mStageType;

		private GameObject mSelectObj;
		private int mWorldNum;
		private int mStageNum;

		/// <summary>
		/// Slots are reused by list index across refills and emptied only by Hide.
		/// </summary>
		public List<StageSlot> mStageSlots = new List<StageSlot>();
		public List<HellStageSlot> mHellStageSlots = new List<HellStageSlot>();

		void ClearStage()
		{
			foreach (Transform child in mTable.transform)
			{
				// Destroy takes effect later in the frame, while Clear drops the list references
				// at once.
				GameObject.Destroy(child.gameObject);
			}
			mStageSlots.Clear();
		}

		void ClearHellStage()
		{
			foreach (Transform child in mHellTable.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
			mHellStageSlots.Clear();
		}

		void AddHellStage(int _StageNum)
		{
			GameObject Temp = Fensanix.Util.InstantiatePrefab(mHellStageSlot, mHellTable.transform);
			Temp.SetActive(true);
			Temp.GetComponent<HellStageSlot>().Init(_StageNum);
			mHellStageSlots.Add(Temp.GetComponent<HellStageSlot>());
		}

		void AddStage(int _StageNum)
		{
			GameObject Temp = Fensanix.Util.InstantiatePrefab(mStageSlot, mTable.transform);
			Temp.SetActive(true);
			Temp.GetComponent<StageSlot>().Init(_StageNum);
			mStageSlots.Add(Temp.GetComponent<StageSlot>());
		}

		void AddGuildStage(int _StageNum, int _WorldNum)
		{
			GameObject Temp = Fensanix.Util.InstantiatePrefab(mStageSlot, mTable.transform);
			Temp.SetActive(true);
			Temp.GetComponent<StageSlot>().InitGuild(_StageNum, _WorldNum);
			mStageSlots.Add(Temp.GetComponent<StageSlot>());
		}


		public void Show(int _WorldNum, int _StageNum, Torvaria.StageSelectUI.StageType _StageType)
		{
			mWorldNum = _WorldNum;
			mStageNum = _StageNum;
			mStageType = _StageType;
			
			Show();
		}

		protected override void OnShow(object _param)
		{	
			if (mStageType == StageSelectUI.StageType.General)
			{
				if (StageSelectUI.stageMode == StageSelectUI.StageMode.hell)
					SetHellStage();
				else
				{
					SetStage();
				}
				
			}
			else 
			{
				SetStageGuild();
			}
		}

		public void SetStage()
		{
			mHellStagePerfactRewardUI.Hide();

			SetGrid(false);

			// First stage id of the world: world 3 gives 10 * 2 + 1 = 21, so the ten slots get ids
			// 21 to 30.
			int _StageNum = 10 * (mWorldNum - 1) + 1;
			for(int i = 0;i < 10;i++)
			{
				// Slot i exists only while i < Count; otherwise a new one is created.
				if (i + 1 > mStageSlots.Count)
				{
					AddStage(_StageNum + i);
				}
				else
				{
					mStageSlots[i].Init(_StageNum + i);
				}
			}

			// The selected id first has its hard or sub-stage offset removed so it lines up with
			// the plain ids used for the slots.
			int StageNum = References._GamerData.selectStageID;
			if (StageSelectUI.stageMode == StageSelectUI.StageMode.hard)
			{
				StageNum -= Stage.hardModeIndex;
			}
			else if (StageNum > Stage.FightSubIndex && StageNum < Stage.RestSubIndex)
			{
				StageNum -= Stage.FightSubIndex;
			}
			else if (StageNum < Stage.hardModeIndex && StageNum > Stage.RestSubIndex)
			{
				StageNum -= Stage.RestSubIndex;
			}

			// Turns the id into a row offset in this world: selected 24 in world 3 gives 24 - 21 =
			// 3, so the view moves 103 * 3 = 309 units.
			StageNum -= ((10 * (mWorldNum - 1) + 1));
			mStagePerfactRewardUI.Show(mWorldNum);
			mTable.Reposition();
			mView.ResetPosition();
			// Only a stage past the world's first moves the view; otherwise it stays at the reset
			// position.
			if (StageNum > 0)
			{
				mView.MoveRelative(new Vector3(0,103 * StageNum,0));
				mView.Scroll(0.00000000000000000000000000005f); //드래그시에 재배치가 되는것을 막기 위해 0으로 하지않음.
			}
		}

		public void SetHellStage()
		{
			mStagePerfactRewardUI.Hide();
			
			SetGrid(true);
			
			// Hell worlds hold HellStageCount stages each, so world 2 starts at HellStageCount +
			// 1.
			int _StageNum = Define.Value.HellStageCount * (mWorldNum - 1) + 1 ;
			for(int i = 0;i < Define.Value.HellStageCount; i++)
			{
				if (i + 1 > mHellStageSlots.Count)
				{
					AddHellStage(_StageNum + i);
				}
				else
				{
					mHellStageSlots[i].Init(_StageNum + i);
				}
			}
			
			int StageNum = References._GamerData.selectStageID;
			// The hell offset is removed before the world's first id is subtracted, as in
			// SetStage.
			StageNum -= Stage.HellModeIndex; 
			StageNum -= Define.Value.HellStageCount * (mWorldNum - 1) + 1;
			mHellStagePerfactRewardUI.Show(mWorldNum);
			mHellTable.Reposition();
			mView.ResetPosition();
			if (StageNum > 0)
			{
				mView.MoveRelative(new Vector3(0,103 * StageNum,0));
				mView.Scroll(0.00000000000000000000000000005f); //드래그시에 재배치가 되는것을 막기 위해 0으로 하지않음.
			}
		}


		public void SetStageGuild()
		{
			SetGrid(false);
			// The guild list forces the shared static mode back to normal.
			StageSelectUI.stageMode = StageSelectUI.StageMode.normal;
			
			int _StageNum = 10 * (mWorldNum - 1) + 1;
			for(int i = 0; i < 10; i++)
			{
				Fensanix.ANewGDR.AData tGuildAreaTableData = GameDataRepository.Inst.GetGuildAreaTableData(_StageNum + i);
				// Ids with no guild area row or a Stage_ID of 0 or less are skipped, while i still
				// advances; a slot already at that index keeps whatever it last showed.
				if (tGuildAreaTableData == null)
				{
					continue;
				}

				int tWorld = tGuildAreaTableData.GetValueInt(GuildAreaTabelKey.ID);
				int tNum = tGuildAreaTableData.GetValueInt(GuildAreaTabelKey.Stage_ID);
				if (tNum <= 0)
				{
					continue;
				}

				if (i + 1 > mStageSlots.Count)
				{
					AddGuildStage(tNum, tWorld);
				}
				else
				{
					mStageSlots[i].InitGuild(tNum, tWorld);
				}
			}
			mTable.Reposition();
			mView.ResetPosition();
		}

		public void SetGrid(bool _IsHell)
		{
			// Only one of the two tables is active, so the normal and hell lists never show
			// together.
			mHellTable.gameObject.SetActive(_IsHell);
			mTable.gameObject.SetActive(!_IsHell);
		}


		public override void Hide()
		{
			// Both lists are cleared whichever one was in use.
			ClearStage();
			ClearHellStage();
			base.Hide();
		}
	}
}
