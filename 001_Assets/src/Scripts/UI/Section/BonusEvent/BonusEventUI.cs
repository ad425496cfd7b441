/*
 * Builds the bonus-event screen: one mission entry read from contents table row 27, and one entry
 * per panel in mBounsEvents read from rows ContentsInfoTableKey.bonus + i. Show and ShowNoLobby
 * both fill the entries, register Hide as the top menu's back action, open the window and reset
 * the scroll view; ShowNoLobby then opens one stage directly. An entry is locked when the team
 * level is below its required level. Those levels are cached in mLv and mMissionLv so the click
 * handlers can check them again. The server callback stores the returned contents and redraws
 * through Show.
 */
using UnityEngine;
using Torvaria;
using Fensanix;
using LitJson;
using Torvaria.Msg;
using Torvaria.Net;

namespace Torvaria
{
    public class BonusEventUI : BaseSceneUI
    {
		public UIPanel[] mBounsEvents;
        public DailyStageIndex mMissionStage;
        public DailyStageIndex[] mBounsEventInfos;
        public UIScrollView mScrollView;

        /// <summary>
        /// Required team level per bonus entry, indexed like mBounsEvents. It is rebuilt by
        /// SetBonusStage, so OnClickDaliyEvent needs Show or ShowNoLobby to have run first.
        /// </summary>
        private int[] mLv;
        private int mMissionLv;
        private int mNormalLv;

        #region Callback

        /// <summary>
        /// Stops on an error result; otherwise copies data.user.contents into the gamer data before
        /// Show, so the redrawn entries use the new contents.
        /// </summary>
        private void OnResponseSetContents(ResultRequestServer _msg)
        {
            if (!Response.CheckErrorMsg(_msg.error, _msg.result))
                return;

            JsonData uf = _msg.data["user"];

            References._GamerData.SetContents(uf["contents"]);

            Show();
        }

        #endregion

        #region Public

        /// <summary>
        /// Active entries show their enter or completed state; inactive ones show the not-enterable
        /// state. Both pass _OpenIndex so the entry can show the matching open-time text.
        /// </summary>
        public void SetBtn(bool _Active, int _Index, bool _Complete, int _OpenIndex)
        {
            if (_Active)
                mBounsEventInfos[_Index].SetComplete(_Complete, _OpenIndex);
            else
                mBounsEventInfos[_Index].SetNoEnter(_OpenIndex);
        }

        public void Show()
        {
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, LobbySceneLogic.Inst.contentUpperObject.mBonusEventUI.Hide);

            SetMission();
            SetBonusStage();

            window.SetActive(true);

            mScrollView.ResetPosition();
        }

        public void ShowNoLobby()
        {
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, LobbySceneLogic.Inst.contentUpperObject.mBonusEventUI.Hide);

            SetMission();
            SetBonusStage();

            window.SetActive(true);

            mScrollView.ResetPosition();

            // The selected party id tells which bonus row was chosen. For example, selectPartyID =
            // bonus + 2 gives index 2, which then gets the same level check as a tap on that
            // entry.
            int _Index = References._GamerData.selectPartyID - ContentsInfoTableKey.bonus;

            OnClickDaliyEvent(_Index);
        }

        public void SetBonusStage()
        {
            mLv = new int[mBounsEvents.Length];

            int _StageEnter = LobbyClock.StageEnter();
            int _StageIndex = LobbyClock.StageEnterIndex();

            bool _IsEnter = _StageEnter > 0 ? true : false;

            for (int i = 0; i < mBounsEvents.Length; ++i)
            {
		        Fensanix.ANewGDR.AData _cContentsInfoTableData = GameDataRepository.Inst.GetContentsInfoTableData(ContentsInfoTableKey.bonus + i);

                mBounsEventInfos[i].SetInfo(ContentsInfoTableKey.bonus + i, _cContentsInfoTableData);

                // The required level is the row's open_level value with the "_1" suffix. The entry
                // is locked while teamLevel is below it: level 9 against 10 locks, and 10 against
                // 10 does not.
                mLv[i] = _cContentsInfoTableData.GetValueInt(ContentsTableKey.open_level + "_1");

                bool _IsLock = false;

                if (References._GamerData.teamLevel < mLv[i])
                    _IsLock = true;

                mBounsEventInfos[i].SetLockInfo(_IsLock, mLv[i], _cContentsInfoTableData);
            }
        }

        private void SetMission()
        {
            Fensanix.ANewGDR.AData _cContentsInfoTableData = GameDataRepository.Inst.GetContentsInfoTableData(27);
            mMissionStage.SetInfo(27, _cContentsInfoTableData);
            mMissionLv = _cContentsInfoTableData.GetValueInt(ContentsTableKey.open_level + "_1");
            bool _IsMissionLock = false;

            if (References._GamerData.teamLevel < mMissionLv)
                _IsMissionLock = true;

            mMissionStage.SetLockInfo(_IsMissionLock, mMissionLv, _cContentsInfoTableData);

            mMissionStage.mIcon.spriteName = _cContentsInfoTableData.GetValue(ContentsTableKey.stage_image);
        }

        public override void Hide()
        {
            base.Hide();
        }

        /// <summary>
        /// Closes the mission and bonus level screens reached from here, as well as this one.
        /// </summary>
        public void HideContents()
        {
            LobbySceneLogic.Inst.contentUpperObject.mMissionUI.Hide();
            LobbySceneLogic.Inst.contentUpperObject.mBonusEventLevelUI.Hide();
            Hide();
        }

        #endregion

        #region UI Event

        public void OnClickDaliyEvent(int _Index)
        {
            // The cached level is checked again because a locked entry can still be tapped. For a
            // required level of 10 the message reads "<Team> 10 <TeamPossible>".
            if (References._GamerData.teamLevel < mLv[_Index])
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$Team") + " " + mLv[_Index].ToString() + " " + StringTable.Get("$$TeamPossible"));
                return;
            }

            LobbySceneLogic.Inst.contentUpperObject.mBonusEventLevelUI.Show(ContentsInfoTableKey.bonus + _Index);
        }

        public void OnClickMission()
        {
            // Same level gate as the bonus entries, using the mission level cached by SetMission.
            if (References._GamerData.teamLevel < mMissionLv)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$Team") + " " + mMissionLv.ToString() + " " + StringTable.Get("$$TeamPossible"));
                return;
            }

            LobbySceneLogic.Inst.contentUpperObject.mMissionUI.Show();
        }

        public void OnClickStage()
        {
            LobbySceneLogic.Inst.bottomMenuUpperObject.InToWorld();
        }

        #endregion

    }
}
