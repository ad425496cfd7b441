/*
 * Draws one stage button in normal/hard mode (Init) or guild dungeon mode (InitGuild). Each mode
 * sets the stage index, world number and IsActive. SetDesc then writes the number, name and
 * background colour, and SetState toggles the button, lock, clear mark and stars. Click refuses
 * locked slots with a message. Otherwise it stores the selected stage in GamerData and opens the
 * stage info panel, passing this slot along in guild mode.
 */
using Fensanix;
using static Fensanix.ANewGDR;
using UnityEngine;

namespace Torvaria
{
	//월드의 스테이지 한 칸 (일반/하드, 길드 던전).. 번호, 이름, 별, 잠김을 보여주고 누르면 스테이지 정보창(StageInfoPanelUI)을 연다.
	public class StageSlot : MonoBehaviour
	{
		public UISprite mBack;
		public UILabel mName;
		public UILabel mStageNum;
		public GameObject[] mStars;
		public GameObject mBtnObj;
		public GameObject mLockObj;
		public GameObject mClearObj;
		public UILabel mBtnLabel;

		private int mStageIndex = 0;        //스테이지 테이블 ID (하드면 hardModeIndex 를 더한 값)
		private int mWorldNum = 0;
		private bool IsActive = false;
		private bool IsGuild = false;

		public int GetStageIndex() { return mStageIndex; }
		public bool IsOpen { get { return IsActive; } }

		//_StageId : 월드 안 일반 번호 (1 ~ 100)
		public void Init(int _StageId)
		{
			IsGuild = false;
			SetBtnLabel();

			int stageIndex = StageSelectUI.GetStageIndex(_StageId);
			mStageIndex = stageIndex;
			// Example: stage 37 sits in world 36 / 10 + 1 = 4.
			mWorldNum = (_StageId - 1) / 10 + 1;

			Stage.Clear clear = References._GamerData.StageData.GetStageInfo(stageIndex);
			// The stage currently being challenged is the last stage in the active mode's
			// progress.
			int last = (StageSelectUI.stageMode == StageSelectUI.StageMode.hard)
				? References._GamerData.StageData.GetHardLastStage()
				: References._GamerData.StageData.GetNormalLastStage();

			//깬 스테이지와 지금 도전할 스테이지만 열린다 (열린 월드 안에서)
			IsActive = clear != null || stageIndex == last;
			// Stages past WorldMapUI.mLastStage stay locked even when cleared; a value of 0 or
			// less turns this cap off.
			if (_StageId > WorldMapUI.mLastStage && WorldMapUI.mLastStage > 0)
			{
				IsActive = false;
			}

			AData td = GameDataRepository.Inst.GetStageTableData(stageIndex);
			// SetDesc and SetState both read IsActive, so it is settled before they run.
			SetDesc(stageIndex, _StageId, td);
			// The star count comes from the clear record, so an uncleared stage shows no stars.
			SetState(clear != null, clear != null ? clear.StarCount : 0);
		}

		//길드 던전 스테이지.. _WorldNum 은 길드 지역 번호
		public void InitGuild(int _StageId, int _WorldNum)
		{
			IsGuild = true;
			SetBtnLabel();

			mStageIndex = _StageId;
			mWorldNum = _WorldNum;

			// When area data is missing or the world number is out of range, the slot defaults to
			// open and not cleared.
			bool isOpen = true;
			bool isClear = false;
			if (References._GamerData.mGDDatas != null && _WorldNum >= 1 && _WorldNum <= References._GamerData.mGDDatas.Count)
			{
				// The area list is zero-based while world numbers start at 1.
				GuildDungeonUI.GuilDungeonData area = References._GamerData.mGDDatas[_WorldNum - 1];
				if (area != null)
				{
					isOpen = area.IsOpen;
					isClear = area.mClearStage != null && area.mClearStage.Contains(_StageId);
				}
			}
			IsActive = isOpen;

			AData td = GameDataRepository.Inst.GetStageTableData(_StageId);
			// The shown number is the last digit, with 0 read as 10, so ids 101 and 110 show 1 and
			// 10.
			SetDesc(_StageId, _StageId % 10 == 0 ? 10 : _StageId % 10, td);
			// A cleared guild stage always shows three stars.
			SetState(isClear, isClear ? 3 : 0);
		}

		void SetBtnLabel()
		{
			if (mBtnLabel != null)
			{
				mBtnLabel.text = StringTable.Get("$$EnterNoSpace");
			}
		}

		void SetDesc(int _StageIndex, int _StageNum, AData _Td)
		{
			if (mStageNum != null)
			{
				if (IsGuild)
				{
					mStageNum.text = mWorldNum.ToString() + " - " + _StageNum.ToString();
				}
				else
				{
					// In normal mode _StageNum runs from 1 to 100, so 37 shows "4 - 7".
					int world = (_StageNum - 1) / 10 + 1;
					int stage = (_StageNum - 1) % 10 + 1;
					mStageNum.text = world.ToString() + " - " + stage.ToString();
				}
			}
			if (mName != null)
			{
				mName.text = (_Td != null) ? StringTable.GetStageText(_StageIndex, StageTableKey.statge_name_str, _Td) : string.Empty;
			}
			if (mBack != null)
			{
				mBack.color = IsActive ? Color.white : Color.gray;
			}
		}

		void SetState(bool _IsClear, int _StarCount)
		{
			if (mBtnObj != null) mBtnObj.SetActive(IsActive);
			if (mLockObj != null) mLockObj.SetActive(!IsActive);
			if (mClearObj != null) mClearObj.SetActive(_IsClear);

			if (mStars != null)
			{
				for (int i = 0; i < mStars.Length; i++)
				{
					if (mStars[i] != null)
					{
						mStars[i].SetActive(i < _StarCount);
					}
				}
			}
		}

		public void Click()
		{
			if (!IsActive)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$StageLock"));
				return;
			}

			ReferencesSound.Inst.Play(GUIACType.snd_button_press);
			References._GamerData.selectStageID = mStageIndex;
			// Clears the sub-stage flag that SubStageInfoUI.OnClick sets.
			References._GamerData.IsSubStage = false;

			if (IsGuild)
			{
				LobbySceneLogic.Inst.worldUpperObject.mStageInfoPanelUI.Show(mStageIndex, mWorldNum, StageSelectUI.StageType.Guild, this);
			}
			else
			{
				LobbySceneLogic.Inst.worldUpperObject.mStageInfoPanelUI.Show(mStageIndex, StageSelectUI.StageType.General);
			}
		}

		public void OnClick()
		{
			Click();
		}
	}
}
