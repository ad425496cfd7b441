/*
 * Lobby panel that lists daily contents and PvP modes and opens the expedition and infinite
 * dungeon windows. Show sets up the dimension door and expedition entries from their contents
 * table rows and remembers each opening level. It then initialises three PvP panels and activates
 * the window. Hide asks the content holder to delete this UI and also hides the PvP, superior PvP
 * and match info windows.
 */
using UnityEngine;

namespace Torvaria
{
    public class ExplorationUI : BaseSceneUI
    {
        public DailyStageIndex mInfiniteDungeon;
        public DailyStageIndex mExpedtion;

        public PvPSelectUI mNormalPvPPanel;
        public PvPSelectUI mSuperiorPvPPanel;
        public PvPSelectUI mClassPvPPanel;


        public PvPUI mNomralPvP;
        public SuperiorPvPUI mSuperiorPvPUI;
        public MatchPlayerInfoUI mMatchPlayerInfoUI;

        public UIScrollView mScrollView;
        /// <summary>
        /// Opening team levels returned by SetStage; mInfiniteDungeonLv is the level checked in
        /// OnClickDaliyEvent.
        /// </summary>
        int mInfiniteDungeonLv;
        int mExpeditionLv;

        public void Show()
        {
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);
            mInfiniteDungeonLv = SetStage(mInfiniteDungeon, PartyType.DimensionDoor);
            mExpeditionLv = SetStage(mExpedtion, PartyType.Expedition);
            mNormalPvPPanel.Init(PartyType.ArenaAttack);
            mSuperiorPvPPanel.Init(PartyType.SuperiorArenaAttack1);
            mClassPvPPanel.Init(PartyType.ClassPvP);


            // The window is activated only after every entry is set up, and then the scroll
            // position is reset.
            window.SetActive(true);
            mScrollView.ResetPosition();
           
        }

        /// <summary>
        /// The value open_level_1 in the contents row is the required team level, and the entry is
        /// locked when the team level is below it. SetComplete(false) runs when CompareDaily
        /// accepts the row's open_date, and SetNoEnter runs otherwise. For example, an opening
        /// level of 20 with team level 15 gives a locked entry and returns 20.
        /// </summary>
        int SetStage(DailyStageIndex _Stage, PartyType _PartyType)
        {
            var pd = GameDataRepository.Inst.GetContentsInfoTableData((int)_PartyType);
            _Stage.SetInfo((int)_PartyType, pd);

            var openLV = pd.GetValueInt(ContentsTableKey.open_level + "_1");

            bool mLock = false;

            if (References._GamerData.teamLevel < openLV)
                mLock = true;

            _Stage.SetLockInfo(mLock, openLV, pd);

            string mDate = pd.GetValue(ContentsTableKey.open_date);

            if (References._GamerData.CompareDaily(mDate))
                _Stage.SetComplete(false);
            else
                _Stage.SetNoEnter();

            if (References._GamerData.teamLevel < openLV)
                _Stage.SetLock();
            return openLV;
        }

        void DeleteUI()
        {
            mNomralPvP.Hide();
            mSuperiorPvPUI.Hide();
            mMatchPlayerInfoUI.Hide();
        }

        public void SetIcon()
        {
            // Each PvP window is refreshed only if it is assigned.
            if (mNomralPvP != null)
                mNomralPvP.SetIcon();
            if (mSuperiorPvPUI != null)
                mSuperiorPvPUI.SetIcon();
        }

        public override void Hide()
        {
            LobbySceneLogic.Inst.contentUpperObject.DeleteExplorationUI();
            DeleteUI();
            base.Hide();
        }

        public void HideContents()
        {
            LobbySceneLogic.Inst.contentUpperObject.DeleteExplorationUI();
            Hide();
        }

        public void OnClickDaliyEvent(int _Index)
        {
            // Below the infinite dungeon's opening level, a message shows the required team level;
            // otherwise the click does nothing more.
            if (References._GamerData.teamLevel < mInfiniteDungeonLv)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get(StringTable.eText.Team) + " " + mInfiniteDungeonLv.ToString()
                    + " " + StringTable.Get(StringTable.eText.TeamPossible));
                return;
            }
        }



        public void OnClickInfiniteDungeon()
        {

            LobbySceneLogic.Inst.contentUpperObject.mInfiniteDungeonUI.Show();
        }

        public void OnClickExpedtion()
        {
            LobbySceneLogic.Inst.contentUpperObject.mExpeditionUI.Show();
        }
    }
}
