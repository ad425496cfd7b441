/*
 * Hosts the achievement window's Daily, Normal, Server and Access tabs and switches which child
 * list is shown. The current tab is held in mRepeat, whose int value is also the tab index that
 * OnClickTab receives. OnShow hides event tabs that are closed or fully claimed. For Daily or
 * Normal it picks the starting tab by which list has finished items, and Refresh then updates the
 * New badges and shows one child list. Cells call Refresh, ViewStage and SetDailyAchievementList
 * after claims and navigation.
 */
namespace Torvaria
{
    using Torvaria.Net.Request.Achievement;
    using UnityEngine;
    using System;
    using Fensanix;
    using static Fensanix.ANewGDR;
    using static Fensanix.ABDR;
    //using Fensanix.Network;
    using LitJson;

    public class AchievementListUI : BaseSceneUI
    {
        public ServerAchievementUI mServerAchievementUI;
        public NormalAchievementUI mNormalAchievementUI;
        public AccessAchievementUI mAccessAchievementUI;
        
        public GameObject           mServerNew      ;
        public GameObject           mAccessNew      ;
        public GameObject           mDailyNew       ;
        public GameObject           mNormalNew      ;

        public UIGrid               mTabGrid        ;
        public UIToggle             mServerTab      ;
        public UIToggle             mAccessTab      ;
        public UIToggle             mDailyTab       ;
        public UIToggle             mNormalTab      ;
        public UILabel              mTitle          ;

        public UILabel              mServerTabLabel ;
        public UILabel              mAccessTabLabel ;
        public UILabel              mNoSelectServerTabLabel;
        public UILabel              mNoSelectAccessTabLabel;

        public UILabel              DailyLabel;
        public UILabel              NormalLabel;
        public UILabel              NonSelectDailyLabel;
        public UILabel              NonSelectNormalLabel;

        /// <summary>
        /// Index of the current tab, compared in OnClickTab to ignore repeated clicks on the same
        /// tab. It is kept equal to (int)mRepeat.
        /// </summary>
        private int mTapIndex= 0;

        AchievementTable.AchievementRepeat mRepeat;
        /// <summary>
        /// True from the first OnShow until Hide. It guards the one-time setup and makes
        /// RefreshServer a no-op while the window is closed.
        /// </summary>
        bool IsShow = false;
        bool IsViewStage = false;
        void Start() {
            SetLabel();
        }

        protected override void OnShow(object _param)
        {
            // Top-menu registration and tab visibility run once per opening. Later OnShow calls
            // while the window is open only switch tabs.
            if (!IsShow)
            {
                LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);
                IsShow = true;
                TabHide();
            }
            mRepeat = (AchievementTable.AchievementRepeat)(int)_param;
            References.Inst.IsNewQuest = false;
            // For Daily or Normal, the requested tab is replaced by SetNormalAchievement(true):
            // Daily if any daily is at target, else Normal if any normal is, else Daily. A request
            // for Normal with nothing finished therefore opens Daily.
            if (mRepeat == AchievementTable.AchievementRepeat.Daily || mRepeat == AchievementTable.AchievementRepeat.Normal)
            {
                SetNormalAchievement(true);
            }
            Refresh(mRepeat);
        }

        /// <summary>
        /// Hides all three child lists and updates badges, then sets exactly one toggle and shows
        /// the matching list. Any kind other than Daily, Normal or Server falls through to Access.
        /// </summary>
        public void Refresh(AchievementTable.AchievementRepeat _Repeat)
        {
            mRepeat = _Repeat;
            mTapIndex = (int)mRepeat;

            mNormalAchievementUI.TabHide();
            mServerAchievementUI.TabHide();
            mAccessAchievementUI.TabHide();
            SetNew();

            if (mRepeat == AchievementTable.AchievementRepeat.Daily)
            {
                SetTabActive(true,false,false,false);
                mNormalAchievementUI.Show(mRepeat);
            }
            else if(mRepeat == AchievementTable.AchievementRepeat.Normal)
            {
                SetTabActive(false, true, false, false);
                mNormalAchievementUI.Show(mRepeat);
            }
            else if (mRepeat == AchievementTable.AchievementRepeat.Server)
            {
                SetTabActive(false, false, true, false);
                mServerAchievementUI.Show(mRepeat);
            }
            else
            {
                SetTabActive(false,false,false,true);
                mAccessAchievementUI.Show(mRepeat);
            }
        }

        /// <summary>
        /// Shows an event tab only when its event is open and at least one reward key is not yet in
        /// mAttends. With rewards keyed 1 to 7 and attends 1 to 7, count is 0 and the tab is
        /// hidden.
        /// </summary>
        public void TabHide()
        {
            int count = 0;
            foreach (var d in References._GamerData.mAccessInfo.mRewardDatas)
            {
                int Key = d.Key;
                if(References._GamerData.mAccessInfo.mAttends.Contains(Key))
                {
                    continue;
                }
                ++count;
            }
            bool IsOpen = false;
            // On first access, openness comes from IsOpen at the current time. Otherwise the tab
            // stays open while mETime is still later than nowTime.
            if (References._GamerData.mAccessInfo.IsFrist)
            {
                IsOpen = References._GamerData.mAccessInfo.IsOpen((int)References._GamerData.nowTime);
            }  
            else
            {
                IsOpen = References._GamerData.mAccessInfo.mETime > (int)References._GamerData.nowTime;
            }
            mAccessTab.gameObject.SetActive( IsOpen && count > 0 );
            count = 0;
            foreach (var d in References._GamerData.mServerOpenInfo.mRewardDatas)
            {
                int Key = d.Key;
                if (References._GamerData.mServerOpenInfo.mAttends.Contains(Key))
                {
                    continue;
                }
                ++count;
            }

           mServerTab.gameObject.SetActive(References._GamerData.mServerOpenInfo.IsOpen((int)References._GamerData.nowTime) && count > 0);

            mTabGrid.Reposition();
        }

        /// <summary>
        /// Counts achievements at or above their target to light the Daily and Normal New badges.
        /// Normal rows whose ID exceeds Stage.HellModeIndex are not counted. With _IsFrist set, it
        /// also picks the starting tab.
        /// </summary>
        public void SetNormalAchievement(bool _IsFrist) 
        {
            int Daily = 0;
            int Normal = 0;

            mDailyNew.SetActive(false);
            mNormalNew.SetActive(false);
            
            foreach (var il in References._GamerData.dailyAchievementList)
            {
                AData td = il.Value.GetAchievementTableData();
                var value = td.GetValueInt(AchievementTableKey.achievement_value);

                if (il.Value.DoneCnt >= value)
                {
                    Daily++;
                }
            }

            foreach (var il in References._GamerData.normalAchievementList)
            {
                AData td = il.Value.GetAchievementTableData();
                if(td.GetValueInt(AccessEventTableKey.ID) > Stage.HellModeIndex)   continue;

                var value = td.GetValueInt(AchievementTableKey.achievement_value);

                if (il.Value.DoneCnt >= value)
                {
                    Normal++;
                }
            }

            if (_IsFrist)
            {
                if (Daily > 0)      mRepeat = AchievementTable.AchievementRepeat.Daily;
                else if (Normal > 0) mRepeat = AchievementTable.AchievementRepeat.Normal;
                else                mRepeat = AchievementTable.AchievementRepeat.Daily;
                  
				// Keeps the tab index in step with the chosen kind.
				mTapIndex = (int)mRepeat;
            }

            if (Daily > 0)          mDailyNew.SetActive(true);
            if (Normal > 0)         mNormalNew.SetActive(true);
        }

        public void SetTabActive(bool _IsDaily, bool _IsNormal, bool _IsServer,bool _IsAccess)
        {
            mDailyTab.value = _IsDaily;
            mNormalTab.value = _IsNormal;
            mServerTab.value = _IsServer;
            mAccessTab.value = _IsAccess;
        }

        /// <summary>
        /// The event badges come from GetAttendReward. SetNormalAchievement(false) only updates
        /// badges and leaves mRepeat unchanged.
        /// </summary>
        public void SetNew()
        {
            mAccessNew.SetActive(References._GamerData.GetAttendReward(References._GamerData.mAccessInfo));
            SetNormalAchievement(false);
            mServerNew.SetActive(References._GamerData.GetAttendReward(References._GamerData.mServerOpenInfo));
        }

        void SetLabel()
        {
            mTitle.text = StringTable.Get("$$MenuAchieve");
            mServerTabLabel.text = StringTable.Get("$$ArchievServer");
            mAccessTabLabel.text = StringTable.Get("$$ArchievDaily");
            mNoSelectServerTabLabel.text = StringTable.Get("$$ArchievServer");
            mNoSelectAccessTabLabel.text = StringTable.Get("$$ArchievDaily");

            DailyLabel.text = StringTable.Get("$$DailyAhievement");
            NormalLabel.text = StringTable.Get("$$NormalAhievement");
            NonSelectDailyLabel.text = StringTable.Get("$$DailyAhievement");
            NonSelectNormalLabel.text = StringTable.Get("$$NormalAhievement");
        }

        /// <summary>
        /// Reapplies badges and refreshes the current child list without changing tab.
        /// </summary>
        public void Refresh() {
            SetNew();
            if (mRepeat == AchievementTable.AchievementRepeat.Daily)
            {
                mNormalAchievementUI.Refresh();
            }
            else if (mRepeat == AchievementTable.AchievementRepeat.Normal)
            {
                mNormalAchievementUI.Refresh();
            }
            else if (mRepeat == AchievementTable.AchievementRepeat.Server)            
            {
                mServerAchievementUI.Refresh();
            }
            else
            {
                mAccessAchievementUI.Refresh();
            }
        }

        public void RefreshServer()
        {
            if (!IsShow) return;

            SetNew();
            if (mRepeat == AchievementTable.AchievementRepeat.Daily)
            {
                mNormalAchievementUI.Refresh();
            }
            else if (mRepeat == AchievementTable.AchievementRepeat.Normal)
            {
                mNormalAchievementUI.Refresh();
            }
            else if (mRepeat == AchievementTable.AchievementRepeat.Server)
            {
                mServerAchievementUI.Refresh();
            }
            else
            {
                mAccessAchievementUI.Refresh();
            }
        }

        /// <summary>
        /// _Index is cast to AchievementRepeat, so each tab button's index must match that enum's
        /// value.
        /// </summary>
        public void OnClickTab(int _Index)
        {
            if (mTapIndex == _Index) return;
            mTapIndex = _Index;
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.UITab);
                
            Refresh((AchievementTable.AchievementRepeat)_Index);
        }

        public void Close() {
            LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
        }

        /// <summary>
        /// Clears the new-quest flag and hides the child lists before the base hide. Resetting
        /// IsShow makes the next OnShow redo the one-time setup.
        /// </summary>
        public override void Hide()
        {
            References.Inst.IsNewQuest = false;
            LobbySceneLogic.Inst.ShowNotyifyReward();
            mNormalAchievementUI.Hide();
            mServerAchievementUI.Hide();
            mAccessAchievementUI.Hide();
            IsShow = false;
            base.Hide();
        }

        /// <summary>
        /// A nonzero result from LobbyTutorialChecker.Do means a tutorial is pending. The top menu
        /// UI is then hidden and false is returned so the calling cell opens no screen. Otherwise
        /// StageNoView runs and true lets the cell navigate.
        /// </summary>
        public bool ViewStage()
        {
            References.Inst.IsNewQuest = false;
            LobbySceneLogic.Inst.ShowNotyifyReward();
            int isTutoOpen = LobbyTutorialChecker.Do();
            bool bTut = (isTutoOpen == 0) ? false : true;            
            
            if (!bTut)
            {
                LobbySceneLogic.Inst.StageNoView();
            }
            else
            {
                LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
            }
            return !bTut;
        }
        
        public void SetDailyAchievementList() {
            mNormalAchievementUI.SetDailyAchievementList();
        }
    }
}
