/*
 * Shows at most one side-stage marker, fight or rest, in a chapter panel, placed at the slot of
 * the player's furthest normal stage. Init first hides every marker and path. It then stops early
 * in hard mode, when nothing is recorded, when the furthest ID is a main stage, when its stage
 * number falls outside the ten stages starting at _StartId, or when WorldMapUI.mLastStage is not
 * above that number.
 */
using UnityEngine;
using Torvaria;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	public class SubStageUI : MonoBehaviour
	{
		private int mStartStageID;	// 챕터의 시작 스테이지
		private int mLastStageID;	// 최대 스테이지 번호

		public SubStageInfoUI mFightStage;
		public SubStageInfoUI mRestStage;

		public GameObject[] mFightPaths;
		public GameObject[] mRestPaths;

		public Transform[] mFightPos;
		public Transform[] mRestPos;

		public void Init(int _StartId)
		{	
			mFightStage.Hide();
			mRestStage.Hide();
			foreach(GameObject each in mFightPaths)
			{
				each.SetActive(false);
			}
			foreach(GameObject each in mRestPaths)
			{
				each.SetActive(false);
			}
			// 가장 높은 스테이지
			mLastStageID = References._GamerData.StageData.GetNormalLastStage();

			if(StageModeUI.stageMode == StageModeUI.StageMode.hard) return;
			if(mLastStageID <= 0) return;
			if(mLastStageID <= Stage.FightSubIndex) return;

			AData clearStageTable = GameDataRepository.Inst.GetStageTableData(mLastStageID);

			int StageID = clearStageTable.GetValueInt(StageTableKey.id);
			int StageNumber = clearStageTable.GetValueInt(StageTableKey.stage_number);

			if(_StartId > StageNumber || (_StartId + 10) <= StageNumber)
			{
				return;
			}

			int mProgressNum = StageNumber / 10;
			int mPosNum = 0;

			// Slot 0–9 within the chapter: stage number 23 gives 2, and 30, the tenth stage, gives
			// 9.
			if((StageNumber % 10) == 0)
			{
				mPosNum = 9;
			}
			else
			{
				mPosNum = StageNumber - (mProgressNum * 10) - 1;
			}

			if(WorldMapUI.mLastStage <= StageNumber)
			{
				return;
			}

			// 전투
			if(mLastStageID > Stage.FightSubIndex && mLastStageID < Stage.RestSubIndex)
			{
				// The sub-stage ID range picks the marker type; both types use the same slot
				// index.
				mFightStage.Init(mLastStageID, mFightPos[mPosNum].localPosition);
				mFightPaths[mPosNum].SetActive(true);
			}
			// 휴식
			else if(mLastStageID < Stage.hardModeIndex && mLastStageID > Stage.RestSubIndex)
			{
				mRestStage.Init(mLastStageID, mRestPos[mPosNum].localPosition);
				mRestPaths[mPosNum].SetActive(true);
			}
		}

		public void Hide()
		{
			mFightStage.Hide();
			mRestStage.Hide();
			foreach(GameObject each in mFightPaths)
			{
				each.SetActive(false);
			}
			foreach(GameObject each in mRestPaths)
			{
				each.SetActive(false);
			}

		}
	}
}
