/*
 * Runs the world map panel. SetWrold records how many worlds are unlocked and which tab is
 * current, initializes every slot, refreshes New badges and highlights the current tab. Tabs call
 * OnChangeWorld, which ignores the tab already shown and otherwise has that slot move to its world
 * and moves the highlight. The static SetLastStage and SetHellLastStage take the last stage from
 * chapter open flags, and GetWorldMap maps the player's last stage id to a world number. SetGuild
 * reuses the same slots for guild areas, and Hide returns stage selection to its world map view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fensanix;

namespace Torvaria
{
	public class WorldMapUI : Torvaria.BaseSceneUI {

		public WorldMapSlot[] mWorldMapSlot;
		public UIGrid mMapGrid;
		
		private int mTabWorldNum = 0;
		private int mWorldNum;
		/// <summary>
		/// Static, so the value is shared by all instances; written by SetLastStage and used to
		/// clamp GetWorldMap.
		/// </summary>
		public static int mLastStage;
		public static int mLastHellStage;
		private StageSelectUI.StageMode mStageMode;
		
		public GameObject mGuildMapSlot;
		public UILabel mWorldTitleLabel;
		
		private List<WorldMapSlot> mGuildMapSlots = new List<WorldMapSlot>();

		// Use this for initialization
		public void Start () {
			SetLabel();
		}
		
		public void SetLabel()
		{
			if (mWorldTitleLabel != null)
				mWorldTitleLabel.text = StringTable.Get("$$Sanctuary");
		}
		
		protected override void OnShow (object _param)
		{
		}
		
		public void SetWrold(int _WorldNum, int _ThisWorldNum, Dictionary<int, StagePerfactRewardUI.StageStarReward> _WorldInfo)
		{
			mWorldNum = _WorldNum;
			mTabWorldNum = _ThisWorldNum;

			mStageMode = StageSelectUI.stageMode;
			SetWorldSlot(_WorldInfo);
			
			SetWorldNew();

			SetTabActive(_ThisWorldNum);
		}
		
		string GetWorldModeStr(Torvaria.StageSelectUI.StageMode _StageMode)
		{
			string tStr = string.Empty;
			switch (_StageMode)
			{
			case StageSelectUI.StageMode.normal:
				tStr = StringTable.Get("$$DifficultyNormal");
				break;
			case StageSelectUI.StageMode.hard:
				tStr = StringTable.Get("$$DifficultyHard");
				break;
			case StageSelectUI.StageMode.hell:
				tStr = StringTable.Get("$$DifficultyHell");
				break;
			}
			return tStr;
		}
		
		public void SetTabActive(int _Index)
		{
			for(int i = 0;i < mWorldMapSlot.Length;i++)
			{
				// _Index is 1-based: tab 1 highlights slot 0.
				if (i == _Index - 1)
				{
					mWorldMapSlot[i].SetSelectObject(true);
				}
				else
				{
					mWorldMapSlot[i].SetSelectObject(false);
				}
			}
		}
		
		public void OnChangeWorld(int _WorldNum)
		{
			if (mTabWorldNum == _WorldNum)
			{
				return;
			}

			mTabWorldNum = _WorldNum;
			// World numbers start at 1, so world 3 is slot 2.
			mWorldMapSlot[_WorldNum - 1].ToWorld();
			SetTabActive(_WorldNum);
		}

		private void SetWorldSlot(Dictionary<int, StagePerfactRewardUI.StageStarReward> _WorldInfo)
		{
			string tSpriteName = string.Empty;

			SetWroldMapSlot(tSpriteName, _WorldInfo);
			
			
		}

		public void SetWorldNew()
		{
			for(int i = 0;i < mWorldMapSlot.Length;i++)
			{
				mWorldMapSlot[i].SetNew();
			}
		}
		public void SetWorldNew(int _World)
		{
			for(int i = 0;i < mWorldMapSlot.Length;i++)
			{
				if (_World == mWorldMapSlot[i].mWorldNum)
				{
					mWorldMapSlot[i].SetNew();
				}
			}
		}
		
		private void SetWroldMapSlot(string _SpriteName, Dictionary<int, StagePerfactRewardUI.StageStarReward> _WorldInfo)
		{
			for(int i = 0;i < mWorldMapSlot.Length;i++)
			{
				// With mWorldNum 3, slots 0 to 2 become Select and the rest Lock.
				if (i + 1 <= mWorldNum)
				{
					mWorldMapSlot[i].InitWorld(i + 1, WorldMapSlot.WorldMapType.Select, new UITabSlot.Click(OnChangeWorld));
				}
				else
				{
					mWorldMapSlot[i].InitWorld(i + 1, WorldMapSlot.WorldMapType.Lock, new UITabSlot.Click(OnChangeWorld));
				}			
			}
			
			// The second pass can turn any slot, Select ones included, into OpenLock when its
			// chapter entry exists and mOpen is not 1; slots with no entry keep their first-pass
			// type.
			if (StageSelectUI.stageMode == StageSelectUI.StageMode.hell)
			{
				for(int i = 0;i < mWorldMapSlot.Length;i++)
				{
					int tChpaterID = Define.Value.HellStageCount * i + 1 + Stage.HellModeIndex;
					if (_WorldInfo.ContainsKey(tChpaterID) == false)
					{
						continue;
					}
					if (_WorldInfo[tChpaterID].mOpen == 1)
					{
						continue;
					}
					mWorldMapSlot[i].InitWorld(i + 1, WorldMapSlot.WorldMapType.OpenLock, new UITabSlot.Click(OnChangeWorld));
				}
			}
			else
			{
				for(int i = 0;i < mWorldMapSlot.Length;i++)
				{
					// Slot 2 checks chapter 21, the first stage id of world 3.
					int tChapterID = 10 * i + 1;
					if (_WorldInfo.ContainsKey(tChapterID) == false)
					{
						continue;
					}
					if (_WorldInfo[tChapterID].mOpen == 1)
					{
						continue;
					}
					mWorldMapSlot[i].InitWorld(i + 1, WorldMapSlot.WorldMapType.OpenLock, new UITabSlot.Click(OnChangeWorld));
				}
			}
		}

		public static void SetLastStage(Dictionary<int, StagePerfactRewardUI.StageStarReward> _WorldInfo)
		{
			// The loop runs upward, so the last open chapter wins: chapters 1 and 11 open give 11
			// + 9 = 20. With none open, the earlier value stays.
			for (int i = 0; i < Define.Value.WorldCount; ++i)
			{
				int tChapterID = 10 * i + 1;
				if (_WorldInfo.ContainsKey(tChapterID) == false)
				{
					continue;
				}

				if(_WorldInfo[tChapterID].mOpen == 1)
				{
					mLastStage = tChapterID + 9;
				}
			}
		}

		public static void SetHellLastStage(Dictionary<int, StagePerfactRewardUI.StageStarReward> _WorldInfo)
		{
			for (int i = 0; i < Define.Value.WorldCount; ++i)
			{
				int tChapterID = Define.Value.HellStageCount * i + 1 + Stage.HellModeIndex;
				if (_WorldInfo.ContainsKey(tChapterID) == false)
				{
					continue;
				}

				if(_WorldInfo[tChapterID].mOpen == 1)
				{
					// Subtracting HellModeIndex gives a plain count: with HellStageCount 5 and
					// slot 1 open, 5 + 1 + HellModeIndex + 4 - HellModeIndex = 10.
					mLastHellStage = tChapterID + Define.Value.HellStageCount - 1;
					mLastHellStage -= Stage.HellModeIndex;
				}
			}
		}

		bool Checklevel(PartyType _PartyType)
		{
			Fensanix.ANewGDR.AData tContentsData = GameDataRepository.Inst.GetContentsInfoTableData((int)_PartyType);
			int tOpenLevel = tContentsData.GetValueInt("open_level_1");

			// A team below the open level gets a message and false.
			if (References._GamerData.teamLevel < tOpenLevel)
			{
				References.Inst.sysMsgUI.Show(  StringTable.Get("$$Team") + " " +
				                              tOpenLevel.ToString() + " "+StringTable.Get("$$TeamPossible"));
				return false;
			}

			return true;
		}

		public int GetWorldMap()
		{
			int tLastStage = 0;
			if (StageSelectUI.stageMode == StageSelectUI.StageMode.normal)
			{
				tLastStage = References._GamerData.StageData.GetNormalLastStage();
			}
			else if (StageSelectUI.stageMode == StageSelectUI.StageMode.hard)
			{
				tLastStage = References._GamerData.StageData.GetHardLastStage();
			}

			// Hard and sub-stage offsets are removed first, and the sub-stage cases also set
			// IsSubStage; only a plain id is clamped to mLastStage.
			if (tLastStage > Stage.hardModeIndex)
			{
				tLastStage -= Stage.hardModeIndex;
			}
			//일반던전 보스
			else if (tLastStage > Stage.FightSubIndex && tLastStage < Stage.RestSubIndex)
			{
				References._GamerData.IsSubStage = true;
				tLastStage -= Stage.FightSubIndex;
			}
			//하드모드 보스
			else if (tLastStage < Stage.hardModeIndex && tLastStage > Stage.RestSubIndex)
			{
				References._GamerData.IsSubStage = true;
				tLastStage -= Stage.RestSubIndex;
			}
			else if (tLastStage >= mLastStage)
			{
				tLastStage = mLastStage;
			}

			// Ten stages per world: stage 20 gives 20 / 10 = 2, minus 1 for the zero remainder,
			// plus 1, so world 2, while stage 21 gives world 3.
			int tWorldMap = tLastStage / 10;
			if (tLastStage % 10 == 0)
			{
				tWorldMap--;
			}

			tWorldMap++;
			return tWorldMap;
		}

		void AddSlot(int _WorldNum, WorldMapSlot.WorldMapType _WorldMapType, UITabSlot.Click _ClickEvent)
		{
			// Guild slots made here are tracked in mGuildMapSlots, which SetGuildTabActive walks.
			GameObject Temp = Fensanix.Util.InstantiatePrefab(mGuildMapSlot, mMapGrid.transform);
			Temp.SetActive(true);
			Temp.GetComponent<WorldMapSlot>().InitGuild(_WorldNum, _WorldMapType, _ClickEvent);
			mGuildMapSlots.Add(Temp.GetComponent<WorldMapSlot>());
		}

		public void SetGuild()
		{
			mTabWorldNum = 1;
			SetGuildMapSlot();
		}


		private void SetGuildMapSlot()
		{
			Hashtable tGuildDungeonArea = GameDataRepository.Inst.GetGuildAreaTableData();

			// Rounds up at ten areas per world: 23 areas give 3 worlds.
			int tWorldSum = tGuildDungeonArea.Count / 10;
			if (tGuildDungeonArea.Count % 10 > 0)
				tWorldSum++;
			for(int i = 0; i < tWorldSum; i++)
			{
				mWorldMapSlot[i].InitGuild(i + 1, WorldMapSlot.WorldMapType.Select, new UITabSlot.Click(OnChangeGuildDungeon));
			}

			// Slots past the last guild world show the open-lock overlay.
			for(int i = tWorldSum; i < mWorldMapSlot.Length; i++)
			{
				mWorldMapSlot[i].InitGuild(i + 1, WorldMapSlot.WorldMapType.OpenLock, new UITabSlot.Click(OnChangeGuildDungeon));
			}

			SetTabActive(1);
		}

		public void SetGuildTabActive(int _Index)
		{
			for(int i = 0;i < mGuildMapSlots.Count;i++)
			{
				if (i == _Index - 1)
				{
					mGuildMapSlots[i].SetSelectObject(true);
				}
				else
				{
					mGuildMapSlots[i].SetSelectObject(false);
				}
			}
		}

		public void OnChangeGuildDungeon(int _WorldNum)
		{
			// Same steps as OnChangeWorld for guild tabs.
			if (mTabWorldNum == _WorldNum)
			{
				return;
			}

			mTabWorldNum = _WorldNum;
			mWorldMapSlot[_WorldNum - 1].ToWorld();
			SetTabActive(_WorldNum);
		}

		public override void Hide()
		{
			// Stage selection is switched to its world map view before the base Hide runs.
			LobbySceneLogic.Inst.worldUpperObject.mStageSelectUI.StageViewWorldMap();
			base.Hide ();
		}
	}
}
