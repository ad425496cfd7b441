/*
 * Drives the world-map stage screen. It switches between normal and hard mode, picks which region
 * panel in mStage to open, and sets the title and mode buttons. On enable it first syncs the mode
 * buttons to the static stageMode. It then opens either the general view, which works out the
 * chapter from the selected or last cleared stage, or the guild view, which uses worldNum as set
 * through SetStageType. SetStageType must be called before the object is enabled, because OnEnable
 * reads mStageType and OnDisable resets it to General. Mode switches go through OnChangeStageMode,
 * which checks team level and refreshes the open region.
 */
using UnityEngine;
using System;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	public class StageModeUI : MonoBehaviour
	{
		public enum StageMode
		{
			normal,
			hard
		}

		public enum StageType
		{
			General,
			Guild,
		}

		/// <summary>
		/// Static, so it is shared by every instance and read by GetStageIndex and the sub-stage
		/// display; the chosen mode also survives closing and reopening this screen.
		/// </summary>
		public static StageMode stageMode;

		/// <summary>
		/// Region panels indexed by zero-based chapter; only the one at worldNum is activated here,
		/// and the others are left as they are.
		/// </summary>
		public RegionInfoUI[] mStage;
		public int worldNum = 1;

		public GameObject stageModeNormal;
		public GameObject stageModeHard;

		public UISprite stageModeNormalClick;
		public UISprite stageModeHardClick;

		public GameObject normalModeBack;
		public GameObject hardModeBack;

		public GameObject generalBtn;
		public GameObject guildBtn;

		public UILabel mNormalBtnLabel = null;
		public UILabel mHardBtnLabel = null;
		public UILabel mButtonRankLabel = null;
		public UILabel mButtonStoreLabel = null;
		public UILabel mTitle = null;

		public StageType mStageType = StageType.General;

		/// <summary>
		/// Collider of the current mode's button, kept disabled so the active mode cannot be picked
		/// again. ChangeStageMode sets it, and OnChangeStageMode relies on that having happened
		/// first.
		/// </summary>
		private Collider SelctObject = null;

		public static int GetStageIndex(int _stageIndex)
		{
			int index = _stageIndex;
			// Hard stages reuse the normal numbering shifted by Stage.hardModeIndex, so stage 3 in
			// hard mode becomes hardModeIndex + 3.
			if(StageModeUI.stageMode == StageModeUI.StageMode.hard) index += Stage.hardModeIndex;

			return index;
		}

		void OnEnable(){
			ChangeStageMode();

			// Both buttons start hidden; only StageView shows generalBtn again, so the guild view
			// leaves both off.
			generalBtn.SetActive(false);
			guildBtn.SetActive(false);

			if(mStageType == StageType.General)
			{
				StageView();
			}
			else if(mStageType == StageType.Guild)
			{
				SetGuildView();
			}
		}

		void OnDisable()
		{
			SetLevelBtnActive(true);
			// Reset so the next opening shows the general view unless SetStageType is called again
			// before enabling.
			mStageType = StageType.General;
		}

		public void SetStageType(StageType _Type)
		{
			mStageType = _Type;
		}

		public void SetStageType(StageType _Type, int _WorldNum)
		{
			mStageType = _Type;
			// Stored zero-based: world 2 becomes index 1, and SetGuildView adds the one back when
			// it calls SetWorld.
			worldNum = _WorldNum - 1;
		}

		void Start()
		{
			mNormalBtnLabel.text = StringTable.Get("$$NormalModeEnter");
			mHardBtnLabel.text = StringTable.Get("$$HardModeEnter");
			mButtonRankLabel.text = StringTable.Get("RankLabel");
			mButtonStoreLabel.text = StringTable.Get("$$Guild") + " " + StringTable.Get("$$MenuShop"); 
		}

		public void StageView()
		{
			generalBtn.SetActive(true);

			mTitle.text = StringTable.Get("$$WorldMap");

			// 노말, 하드 스테이지
			bool isLast = false;
			int lastStage = 0;			
			// isLast marks a selection equal to the furthest stage recorded for the current mode;
			// below, such a selection is treated like having no selection.
			if(References._GamerData.selectStageID > 0)
			{
				if(StageModeUI.stageMode == StageMode.normal)
				{
					//기본 스테이지 세팅
					lastStage = References._GamerData.StageData.GetNormalLastStage();
					// 기본에서 선택이 저장한 최대와 같은 경우
					if(References._GamerData.selectStageID == lastStage) isLast = true;
				}
				else if(StageModeUI.stageMode == StageMode.hard)
				{
					//하드 스테이지 세팅
					lastStage = References._GamerData.StageData.GetHardLastStage();
					// 하드에서 선택이 저장한 최대와 같은 경우
					if(References._GamerData.selectStageID == lastStage) isLast = true;
				}
				else
				{
					throw new System.Exception();
				}
			}

			int StageID = 0;
			int gStage = 0;
			// Fall back to the last cleared stage when no valid selection exists: no selection, an
			// ID beyond DailyMode, the furthest stage itself, or an ID in the rest sub-stage
			// range. Otherwise the selected ID is used as is.
			if(References._GamerData.selectStageID < 1 ||
			    References._GamerData.selectStageID > (int)Define.Value.DailyMode || isLast ||
			    (References._GamerData.selectStageID > Stage.RestSubIndex && References._GamerData.selectStageID < Stage.hardModeIndex))
			{
				int clear = 0;
				if(StageModeUI.stageMode == StageMode.normal)
				{
					clear = References._GamerData.StageData.ClearStages.Count;
					if(clear > 0) gStage = References._GamerData.StageData.ClearStages[clear - 1].StageID; // 마지막 클리어
				}
				else if(StageModeUI.stageMode == StageMode.hard)
				{
					clear = References._GamerData.StageData.ClearHardStages.Count;
					if(clear > 0) gStage = References._GamerData.StageData.ClearHardStages[clear - 1].StageID;
				}

				// At or past LastStage the selection is used only when IsWorld is set. With no
				// clears, the mode's first stage is used. Otherwise the furthest normal stage from
				// StageData is taken, in either mode.
				if(gStage >= (int)Define.Value.LastStage)
				{
					if(References._GamerData.IsWorld) //3챕터 이상에서 해야함
						gStage = References._GamerData.selectStageID;
				}
				else if(gStage <= 0)
				{
					if(StageModeUI.stageMode == StageMode.hard)
						gStage = Stage.hardModeIndex + 1;
					else
						gStage = 1;
				}
				else gStage = References._GamerData.StageData.GetNormalLastStage();
			}
			else
			{
				gStage = References._GamerData.selectStageID; // 기본 스테이지 중 하나
			}

			// Reduce the ID to a plain stage number: remove the hard offset, or the fight or rest
			// sub-stage offset, or clamp to LastStage.
			if(StageModeUI.stageMode == StageModeUI.StageMode.hard)
			{
				gStage = gStage - Stage.hardModeIndex;
			}
			else if(gStage > Stage.FightSubIndex && gStage < Stage.RestSubIndex)
			{
				gStage = gStage - Stage.FightSubIndex;  // 맨 처음 1-1같은 거 가져오기
			}
			else if(gStage < Stage.hardModeIndex && gStage > Stage.RestSubIndex)
			{
				gStage = gStage - Stage.RestSubIndex;
			}
			else if(gStage >= (int)Define.Value.LastStage)
			{
				gStage = (int)Define.Value.LastStage;
			}

			// Ten stages per chapter, numbered from 1: 15 gives 1, and 20 gives 2 and then steps
			// back to 1, so 11 through 20 all open panel 1.
			worldNum = gStage / 10;
			if((gStage % 10) == 0) // ex) 20일 경우 1챕터로 세팅
				worldNum--;

			mStage[worldNum].gameObject.SetActive(true);
		}

		public void SetGuildView()
		{
			mTitle.text = StringTable.Get("$$GuildDungeonTitle");
			// worldNum comes from SetStageType or an earlier view, not from any stage ID.
			mStage[worldNum].SetWorld(worldNum + 1);
			mStage[worldNum].gameObject.SetActive(true);

		}

		public void SetWorldNum(int _StageID)
		{
			// Plain division without StageView's step back for multiples of ten, so 20 gives 2
			// here.
			worldNum = _StageID / 10;
		}

		public void OnChangeStageMode(int _stageMode)
		{
			// _stageMode is the enum value, 0 for normal and 1 for hard; choosing the current mode
			// does nothing.
			if(stageMode == (StageMode)_stageMode)
				return;

            // 레벨 체크
            AData table = GameDataRepository.Inst.GetContentsInfoTableData(2);
			int OpenLevel = table.GetValueInt("open_level_1");

            // Switching in either direction is gated by the level read from contents row 2. Below
            // that level a message is shown and the normal-mode sprite stays.
            if (References._GamerData.teamLevel < OpenLevel)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$Team") + " " + OpenLevel.ToString() + " " + StringTable.Get("$$TeamPossible"));
                SetLevelBtnActive(true);
                return;
            }

			// 스테이지 모드 설정
			stageMode = (StageMode)_stageMode;

			// Re-enable the old mode's button before pointing at the new one, then disable the new
			// one's collider so only the other mode stays clickable.
			SelctObject.enabled = true;

			if(StageModeUI.stageMode == StageMode.normal)
			{
				SelctObject = stageModeNormal.collider;
				SetLevelBtnActive(true);
			}
			else if(StageModeUI.stageMode == StageMode.hard)
			{
				SelctObject = stageModeHard.collider;
				SetLevelBtnActive(false);
			}

			SelctObject.enabled = false;

			// 스테이지 리프레쉬
			mStage[worldNum].Refresh();
		}

		public void ChangeStageMode()
		{
			// Sets both colliders directly rather than through SelctObject, which is still null on
			// first enable; afterwards SelctObject matches the current mode.
			if(StageModeUI.stageMode == StageMode.normal)
			{
				normalModeBack.SetActive(true);
				SelctObject = stageModeNormal.collider;
				stageModeNormal.collider.enabled = false;
				stageModeHard.collider.enabled = true;
				SetLevelBtnActive(true);
			}
			else if(StageModeUI.stageMode == StageMode.hard)
			{
				normalModeBack.SetActive(true);
				SelctObject = stageModeHard.collider;
				stageModeNormal.collider.enabled = true;
				stageModeHard.collider.enabled = false;
				SetLevelBtnActive(false);
			}
		}

		private void SetLevelBtnActive(bool _IsNormal)
		{
			// Exactly one of the two click sprites is shown; true shows the normal one.
			stageModeNormalClick.gameObject.SetActive(_IsNormal);
			stageModeHardClick.gameObject.SetActive(! _IsNormal);
		}

		public void OnClickGuildRank()
		{
		}

	}
}
