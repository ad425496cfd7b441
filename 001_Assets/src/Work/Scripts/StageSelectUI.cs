/*
 * Runs the world and stage selection screen. A caller either uses Show(type, number), which sets
 * mStageType and the world first, or the base Show alone. OnShow then reloads the star rewards.
 * For general worlds it syncs the difficulty buttons and the world map. For guild dungeons it sets
 * the guild title and guild map. Both paths end in StageView, which passes the world's first stage
 * number to mStageUI. Difficulty sits in the static stageMode, which is shared with GetStageIndex
 * and kept across Hide, while Hide resets mStageType to General.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	//월드 선택 창.. 월드맵(WorldMapUI)에서 월드를 고르면 그 월드의 스테이지 목록(StageUI)을 보여준다.
	//난이도(일반/하드/지옥)는 stageMode, 일반 월드/길드 던전은 mStageType.
	public class StageSelectUI : BaseSceneUI
	{
		public enum StageMode
		{
			normal,
			hard,
			hell,
		}

		public enum StageType
		{
			General,
			Guild,
			normal = General,
		}

		/// <summary>
		/// Static, so the chosen difficulty outlives each opening of the screen and can be read by
		/// the static GetStageIndex without an instance.
		/// </summary>
		public static StageMode stageMode = StageMode.normal;

		public StageType mStageType = StageType.General;

		public WorldMapUI	mWorldMapUI;
		public StageUI		mStageUI;
		public UILabel		mTitle;

		public GameObject	mNormalModeOn;		//난이도 버튼 (선택 표시)
		public GameObject	mHardModeOn;
		public GameObject	mHellModeOn;
		public GameObject	mModeButtons;

		/// <summary>
		/// A 1-based world number; StageViewWorldMap clamps it into the range of opened worlds
		/// before it is used.
		/// </summary>
		private int mWorldNum = 1;

		private static Dictionary<int, StagePerfactRewardUI.StageStarReward> sStarRewards = null;

		//챕터별 별 보상 (chapter_reward_star.xml)
		public static Dictionary<int, StagePerfactRewardUI.StageStarReward> StarRewards
		{
			get
			{
				// An empty dictionary also triggers a reload, so a load that found nothing is
				// retried on the next access.
				if (sStarRewards == null || sStarRewards.Count == 0)
				{
					LoadStarRewards();
				}
				return sStarRewards;
			}
		}

		public static void LoadStarRewards()
		{
			// The dictionary is replaced before the early return, so when References or its XML
			// set is missing, the cache becomes empty rather than keeping old rewards.
			sStarRewards = new Dictionary<int, StagePerfactRewardUI.StageStarReward>();
			if (References.Inst == null || References.Inst.eventXmls == null)
			{
				return;
			}

			XmlNode eventNode = References.Inst.eventXmls.GetEventNode(EventXmls.FileName.chapter_reward_star);
			if (eventNode != null)
			{
				sStarRewards = EventXmls.GetStarRewards(eventNode);
			}
		}

		//챕터의 별 보상 정보 (없으면 열리지 않은 빈 정보)
		public StagePerfactRewardUI.StageStarReward GetStageStarReward(int _ChapterId)
		{
			StagePerfactRewardUI.StageStarReward reward;
			if (StarRewards.TryGetValue(_ChapterId, out reward))
			{
				return reward;
			}

			// A chapter with no entry gets a fresh, unopened reward that is not added to the
			// cache, so each call builds a new one.
			reward = new StagePerfactRewardUI.StageStarReward();
			reward.mChapterID = _ChapterId;
			reward.mOpen = 0;
			return reward;
		}

		//난이도에 따른 스테이지 번호 (테이블 ID)
		public static int GetStageIndex(int _StageId)
		{
			// Normal mode returns the id unchanged; for example, stage 5 in hard mode becomes 5 +
			// Stage.hardModeIndex, and in hell mode 5 + Stage.HellModeIndex.
			int index = _StageId;
			if (stageMode == StageMode.hard)
			{
				index += Stage.hardModeIndex;
			}
			else if (stageMode == StageMode.hell)
			{
				index += Stage.HellModeIndex;
			}
			return index;
		}

		void Start()
		{
			SetLabel();
		}

		void SetLabel()
		{
			if (mTitle != null)
			{
				mTitle.text = StringTable.Get("$$WorldMap");
			}
		}

		//길드 던전 등 종류를 정해 연다. 길드 던전은 지역 번호를 받는다: 그 지역이 든 월드 (StageUI 가 월드마다 지역 10 개를 보여준다)
		public void Show(StageType _Type, int _WorldNum)
		{
			mStageType = _Type;
			// For guilds the number is an area, and areas 1–10 map to world 1, 11–20 to world 2,
			// and so on: area 23 gives 22 / 10 + 1 = 3. Max keeps zero or negative input at world
			// 1.
			mWorldNum = Mathf.Max(1, _Type == StageType.Guild ? (_WorldNum - 1) / 10 + 1 : _WorldNum);
			Show(null);
		}

		protected override void OnShow(object _param)
		{
			// Registers Hide as the top menu's close action, so closing from the top menu runs
			// this class's cleanup.
			LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);
			LoadStarRewards();

			if (mModeButtons != null)
			{
				// Difficulty buttons are shown only for general worlds; guild dungeons have no
				// difficulty switch here.
				mModeButtons.SetActive(mStageType == StageType.General);
			}

			if (mStageType == StageType.General)
			{
				SetModeButtons();
				StageViewWorldMap();
			}
			else
			{
				if (mTitle != null)
				{
					mTitle.text = StringTable.Get("$$GuildDungeonTitle");
				}
				mWorldMapUI.Show(null);
				mWorldMapUI.SetGuild();
				StageView(mWorldNum);
			}
		}

		//월드맵 (월드 탭들) 과 고른 월드의 스테이지 목록을 보여준다.
		public void StageViewWorldMap()
		{
			if (mStageType != StageType.General || mWorldMapUI == null)
			{
				return;
			}

			// The map window is shown only when it is not already active, so a difficulty change
			// does not reopen it.
			if (!mWorldMapUI.window.activeSelf)
			{
				mWorldMapUI.Show(null);
			}

			int openWorld = GetOpenWorld();
			// Pulls the saved world back into the opened range; for example, world 4 after
			// switching to a mode with two open worlds becomes 2.
			mWorldNum = Mathf.Clamp(mWorldNum, 1, openWorld);
			mWorldMapUI.SetWrold(openWorld, mWorldNum, StarRewards);
			StageView(mWorldNum);
		}

		//_WorldNum 월드의 스테이지 목록을 보여준다.
		public void StageView(int _WorldNum)
		{
			mWorldNum = _WorldNum;

			// Normal and hard use 10 stages per world, so world 3 starts at stage 21. Guild
			// dungeons keep 10 per world even while stageMode is hell.
			int stageNum = 10 * (_WorldNum - 1) + 1;
			if (stageMode == StageMode.hell && mStageType == StageType.General)
			{
				stageNum = Define.Value.HellStageCount * (_WorldNum - 1) + 1;
			}

			mStageUI.Show(_WorldNum, stageNum, mStageType);
		}

		//지금 난이도에서 열린 마지막 월드
		int GetOpenWorld()
		{
			int world = 1;
			if (stageMode == StageMode.hell)
			{
				// Hell progress is stored as a table index, so the offset is removed to get a
				// 1-based hell stage. A value of zero or less leaves world 1.
				int last = References._GamerData.StageData.GetHellLastStage() - Stage.HellModeIndex;
				if (last > 0)
				{
					// For example, if HellStageCount were 5 and last were 12, (12 − 1) / 5 + 1 =
					// 3.
					world = (last - 1) / Define.Value.HellStageCount + 1;
				}
			}
			else if (mWorldMapUI != null)
			{
				world = mWorldMapUI.GetWorldMap();
			}
			return Mathf.Clamp(world, 1, Define.Value.WorldCount);
		}

		void SetModeButtons()
		{
			if (mNormalModeOn != null)
			{
				mNormalModeOn.SetActive(stageMode == StageMode.normal);
			}
			if (mHardModeOn != null)
			{
				mHardModeOn.SetActive(stageMode == StageMode.hard);
			}
			if (mHellModeOn != null)
			{
				mHellModeOn.SetActive(stageMode == StageMode.hell);
			}
		}

		//난이도 바꾸기.. 팀 레벨이 모자라면 막는다 (ContentsInfo 2: 하드, 3: 지옥)
		public void OnChangeStageMode(int _StageMode)
		{
			StageMode mode = (StageMode)_StageMode;
			// Choosing the current mode does nothing: no sound, and no reset of the world.
			if (stageMode == mode)
			{
				return;
			}

			if (mode != StageMode.normal)
			{
				// Content info id 2 gates hard and 3 gates hell; a missing table gives an open
				// level of 0, so nothing is blocked.
				AData table = GameDataRepository.Inst.GetContentsInfoTableData(mode == StageMode.hard ? 2 : 3);
				int openLevel = (table != null) ? table.GetValueInt("open_level_1") : 0;
				if (References._GamerData.teamLevel < openLevel)
				{
					References.Inst.sysMsgUI.Show(StringTable.Get("$$Team") + " " + openLevel.ToString() + " " + StringTable.Get("$$TeamPossible"));
					return;
				}
			}

			LobbySceneLogic.Inst.PlayAudio(LobbyAudio.UITab);
			stageMode = mode;
			// Every mode change starts again at world 1; StageViewWorldMap then clamps it and
			// redraws the map and list.
			mWorldNum = 1;
			SetModeButtons();
			StageViewWorldMap();
		}

		public void OnClickNormalMode()
		{
			OnChangeStageMode((int)StageMode.normal);
		}

		public void OnClickHardMode()
		{
			OnChangeStageMode((int)StageMode.hard);
		}

		public void OnClickHellMode()
		{
			OnChangeStageMode((int)StageMode.hell);
		}

		public override void Hide()
		{
			// The stage list is closed only when its window is visible, while the world map is
			// closed whenever its window exists.
			if (mStageUI != null && mStageUI.window != null && mStageUI.window.activeSelf)
			{
				mStageUI.InGameUIClose();
			}
			if (mWorldMapUI != null && mWorldMapUI.window != null)
			{
				mWorldMapUI.InGameUIClose();
			}
			// Reset so that the next Show without a type opens general worlds.
			mStageType = StageType.General;
			base.Hide();
		}
	}
}
