/*
 * Shows the star reward progress of one world. GetChapterID maps the world and stage mode to a key
 * in StageSelectUI.StarRewards, and GetStarCount asks the stage data for the stars earned. Refresh
 * combines the two to set the star bar and mark each of the two reward boxes as present, claimable
 * or already received. IsReward runs the same claim test without the window, so callers can flag
 * worlds with rewards waiting. OnClickReward passes a step's rewards to the lobby reward info
 * window.
 */
using UnityEngine;
using System.Collections.Generic;
using Fensanix;

namespace Torvaria
{
	//월드(챕터) 별 별 보상.. 월드의 스테이지에서 모은 별이 1단계(mFirstCount), 2단계(mSecondCount)에 닿으면 보상 상자가 열린다.
	//보상 정보는 chapter_reward_star.xml (EventXmls.GetStarRewards), 받은 보상은 GamerData.StageData.IsStarReward.
	public class StagePerfactRewardUI : BaseSceneUI
	{
		public class StageStarReward
		{
			public int mChapterID;
			public AttendUI.AttendRewardData[] mFristRewards = new AttendUI.AttendRewardData[0];
			public AttendUI.AttendRewardData[] mSecondRewards = new AttendUI.AttendRewardData[0];
			public int mFirstCount;
			public int mSecondCount;
			/// <summary>
			/// An mOpen of 0 turns off the chapter's rewards in both IsReward and Refresh.
			/// </summary>
			public int mOpen;
		}

		public UILabel		mStarCount;			//모은 별 / 최대 별
		public UIProgressBar	mStarBar;
		public UILabel[]	mRewardStars;		//단계별 필요한 별
		public GameObject[]	mRewardBoxes;		//단계별 보상 상자
		public GameObject[]	mRewardOpens;		//받을 수 있는 상자 표시
		public GameObject[]	mRewardGets;		//이미 받은 상자 표시

		private int mWorldNum;
		private StageStarReward mReward;
		private int mStar;

		//_WorldNum 월드의 챕터 번호 (모드에 따라)
		public static int GetChapterID(int _WorldNum)
		{
			if (StageSelectUI.stageMode == StageSelectUI.StageMode.hell)
			{
				// Hell chapters step by HellStageCount per world and add HellModeIndex.
				return Define.Value.HellStageCount * (_WorldNum - 1) + 1 + Stage.HellModeIndex;
			}

			// The normal chapter id is the world's first stage, so world 3 gives 21.
			int chapterId = 10 * (_WorldNum - 1) + 1;
			// Hard mode adds hardModeIndex only when a reward entry exists for that id; otherwise
			// the normal chapter's entry is used.
			if (StageSelectUI.stageMode == StageSelectUI.StageMode.hard && StageSelectUI.StarRewards.ContainsKey(chapterId + Stage.hardModeIndex))
			{
				chapterId += Stage.hardModeIndex;
			}
			return chapterId;
		}

		//_WorldNum 월드에서 모은 별
		public static int GetStarCount(int _WorldNum)
		{
			if (References._GamerData == null || References._GamerData.StageData == null)
			{
				return 0;
			}

			// Each mode passes the world's first stage id in its own numbering; hard always adds
			// hardModeIndex here, even when GetChapterID does not.
			switch (StageSelectUI.stageMode)
			{
			case StageSelectUI.StageMode.hard:
				return References._GamerData.StageData.GetHardStarCount(10 * (_WorldNum - 1) + 1 + Stage.hardModeIndex);
			case StageSelectUI.StageMode.hell:
				return References._GamerData.StageData.GetHellStarCount(Define.Value.HellStageCount * (_WorldNum - 1) + 1 + Stage.HellModeIndex);
			default:
				return References._GamerData.StageData.GetStarCount(10 * (_WorldNum - 1) + 1);
			}
		}

		//월드에서 받을 수 있는 별 보상이 있나
		public static bool IsReward(int _WorldNum)
		{
			int chapterId = GetChapterID(_WorldNum);
			StageStarReward reward;
			if (!StageSelectUI.StarRewards.TryGetValue(chapterId, out reward) || reward.mOpen == 0)
			{
				return false;
			}

			int star = GetStarCount(_WorldNum);
			// Steps with a need of 0 are skipped; e.g. needs of 15 and 30 with 20 stars make step
			// 1 claimable unless it was already received.
			for (int step = 1; step <= 2; ++step)
			{
				int need = (step == 1) ? reward.mFirstCount : reward.mSecondCount;
				if (need > 0 && star >= need && !References._GamerData.StageData.IsStarReward(chapterId, step))
				{
					return true;
				}
			}
			return false;
		}

		//_param : 월드 번호
		protected override void OnShow(object _param)
		{
			if (_param is int)
			{
				// A parameter that is not an int keeps the previous world number.
				mWorldNum = (int)_param;
			}

			Refresh();
		}

		public void Refresh()
		{
			int chapterId = GetChapterID(mWorldNum);
			// The field is cleared first, and TryGetValue also sets it to null on a miss.
			mReward = null;
			StageSelectUI.StarRewards.TryGetValue(chapterId, out mReward);
			mStar = GetStarCount(mWorldNum);

			// Three stars per stage: 30 for the ten normal or hard stages, 3 x HellStageCount in
			// hell.
			int maxStar = 3 * ((StageSelectUI.stageMode == StageSelectUI.StageMode.hell) ? Define.Value.HellStageCount : 10);
			if (mStarCount != null)
			{
				mStarCount.text = mStar.ToString() + "/" + maxStar.ToString();
			}
			if (mStarBar != null)
			{
				// Example: 18 of 30 stars fills the bar to 0.6.
				mStarBar.value = (maxStar > 0) ? (float)mStar / maxStar : 0f;
			}

			for (int i = 0; i < 2; ++i)
			{
				int need = GetNeedStar(i + 1);
				// The box shows when the step exists and is enabled; the claim marker also needs
				// the reward not yet received and enough stars.
				bool has = mReward != null && mReward.mOpen != 0 && need > 0;
				bool got = has && References._GamerData.StageData.IsStarReward(chapterId, i + 1);

				SetActive(mRewardBoxes, i, has);
				SetActive(mRewardOpens, i, has && !got && mStar >= need);
				SetActive(mRewardGets, i, got);
				if (mRewardStars != null && i < mRewardStars.Length && mRewardStars[i] != null)
				{
					mRewardStars[i].text = has ? need.ToString() : string.Empty;
				}
			}
		}

		int GetNeedStar(int _Step)
		{
			if (mReward == null)
			{
				return 0;
			}
			return (_Step == 1) ? mReward.mFirstCount : mReward.mSecondCount;
		}

		/// <summary>
		/// Short arrays and empty entries are skipped, so a prefab may hold fewer than two objects
		/// per list.
		/// </summary>
		static void SetActive(GameObject[] _Objs, int _Index, bool _Active)
		{
			if (_Objs != null && _Index < _Objs.Length && _Objs[_Index] != null)
			{
				_Objs[_Index].SetActive(_Active);
			}
		}

		//보상 상자.. 받을 보상과 필요한 별을 보여준다.
		public void OnClickReward(int _Step)
		{
			if (mReward == null)
			{
				return;
			}

			// Step 1 picks the first reward list, and any other step picks the second.
			AttendUI.AttendRewardData[] datas = (_Step == 1) ? mReward.mFristRewards : mReward.mSecondRewards;
			if (datas == null)
			{
				return;
			}

			LobbySceneLogic.Inst.PlayAudio(LobbyAudio.Button1);
			// Hell calls the three-argument Show, while the other modes pass an extra false.
			if (StageSelectUI.stageMode == StageSelectUI.StageMode.hell)
			{
				LobbySceneLogic.Inst.rewardInfoUI.Show(datas, mStar, GetNeedStar(_Step));
			}
			else
			{
				LobbySceneLogic.Inst.rewardInfoUI.Show(datas, mStar, GetNeedStar(_Step), false);
			}
		}

		public void OnClickFirstReward()
		{
			OnClickReward(1);
		}

		public void OnClickSecondReward()
		{
			OnClickReward(2);
		}

		public override void Hide()
		{
			window.SetActive(false);
		}
	}
}
