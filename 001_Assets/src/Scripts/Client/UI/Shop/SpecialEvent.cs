/*
 * Builds and runs the special-event shop window: a row of tabs with one panel shown at a time and
 * red "new" dots on the tabs. Show builds the tabs once through SetTab and hides the tabs of
 * closed events through HideTab. SelectUI then shows the chosen panel, and EventHide hides the
 * rest. SetTab assigns tab positions in order and keeps them in the mIndex fields, so every later
 * lookup into mTabs depends on SetTab having run. SetNewBtn computes the dots from shared game
 * data and reports whether any is on. Hide destroys the tabs, so the next Show rebuilds them from
 * current event data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;
using Torvaria.Msg;
using Torvaria.Net;
using Torvaria.Net.Request.Shop.EventShop;
using Torvaria.ServerDataScheme;

namespace Torvaria
{
    public class SpecialEvent : BaseSceneUI 
    {
        public enum ShopType
        {
            Monthly, // 月卡
            Leaf, // 叶子券
            RaidTicket, // 扫荡券
            Gold, // 金币券
            SpecialGoods, // 特价商品
            VipOnce, // Vip一次限定
            VipWeek, // Vip一周限定
            CrystalBuy, // 钻石购买
            CrystalUse, // 钻石消费
            Package, // 活动礼包
            Vip, // VIP
        }
        public UILabel mTitle;
        public UIGrid mTabGrid;
        public GameObject mTab;

        public LeafEvent mLeafEvent;
        public RaidTicketEvent mRaidTicketEvent;
        public GoldEvent mGoldEvent;
        public RandomShopEvent mRandomShopEvent;
        public BonusStageEvent mBonusStageEvent;
        public ExpeditionEvent mExpeditionEvent;
        public NormalShopEvent mNormalShopEvent;
        public SpecialGoodsEvent mSpecialGoodsEvent;
        public MonthPayView monthPayView;
        public VipEvent mVipEvent;
        public VipOnceEvent mVipOnceEvent;
        public VipWeekEvent mVipWeekEvent;
        public CrystalEvent mCrystalEvent;
        public PackageEvent mPackageEvent;

        /// <summary>
        /// Tab index of the panel shown now, or -1 for none, so the first SelectUI after Hide is
        /// never skipped; it holds a tab index, not a ShopType value.
        /// </summary>
        private int mShopType = -1;

        /// <summary>
        /// Stays 0, which is the index SetTab gives the monthly tab, the first one added.
        /// </summary>
        private int mIndexMonthly;
        private int mIndexVipOnce;
        private int mIndexVipWeek;
        private int mIndexLeaf;
        private int mIndexRaidTicket;
        private int mIndexGold;
        private int mIndexCrystalBuy;
        private int mIndexCrystalUse;
        /// <summary>
        /// Tab indexes of the package tabs, parallel to mPacakgeEventIds: entry i of each list
        /// describes the same package.
        /// </summary>
        private List<int> mIndexPacakges = new List<int>();

        /// <summary>
        /// Tab slots in creation order; a tab's index equals its position here, which every
        /// mTabs[index] lookup relies on.
        /// </summary>
        private List<UITabSlot> mTabs = new List<UITabSlot>();
        private List<int> mPacakgeEventIds = new List<int>();



        void Start()
        {
            SetLabel();
        }

        private void SetLabel()
        {
            mTitle.text = StringTable.Get("$$SpecialEvnet");
        }

        /// <summary>
        /// Instantiates one tab under the grid and appends it; _Index must equal mTabs.Count so
        /// that the index stored in the slot and its position in mTabs agree.
        /// </summary>
        void AddTab(int _Index, string _TabLabel, UITabSlot.Click _ClickEvent)
        {
            var item = Util.InstantiatePrefab(mTab, mTabGrid.transform);
            item.SetActive(true);
            item.GetComponent<UITabSlot>().Init(_Index, _TabLabel, _ClickEvent, false);
            mTabs.Add(item.GetComponent<UITabSlot>());
        }

        public void SetTab()
        {
            // Tabs are built only once; CleacIcons empties mTabs on Hide, so the next Show
            // rebuilds them.
            if (mTabs.Count > 0)
                return;

            // 月卡
            mIndexPacakges = new List<int>();
            mPacakgeEventIds = new List<int>();
            // Layout: monthly at 0, then one tab per listed package, then VipOnce, VipWeek, Leaf,
            // RaidTicket, Gold, CrystalBuy and CrystalUse; with two packages they get 1 and 2,
            // VipOnce gets 3 and CrystalUse 9.
            int nIndexTab = 0;

            AddTab(nIndexTab, StringTable.Get("$$MonthlyPack"), OnClickTab);

            List<int> removeIdList = new List<int>();
            foreach (EventPackageInfo _Package in References._GamerData.mPackageEventInfo.mEvents.Values)
            {
                var RemainTime = _Package.mNoticeInfo.RemainTime(References._GamerData.GetDateTime());
                var RemainBeginTime = _Package.mNoticeInfo.RemainBeginTime(References._GamerData.GetDateTime());
                // Leaves out a package only when RemainTime is 0 or less and RemainBeginTime is 0
                // or more; any other package gets a tab, even one that HideTab later hides.
                if (RemainTime <= 0 && RemainBeginTime >= 0)
                    continue;

                mPacakgeEventIds.Add(_Package.mId);
                ++nIndexTab;
                mIndexPacakges.Add(nIndexTab);
                AddTab(nIndexTab, _Package.mName,
                       OnClickTab);
            }
            // Collects IDs that still have a stored new-flag but no longer appear in the package
            // event list.
            foreach (int _Id in References._GamerData.mNewData.IsPackageEvents.Keys)
            {
                if (References._GamerData.mPackageEventInfo.mEvents.ContainsKey(_Id) == false)
                {
                    if (!removeIdList.Contains(_Id))
                    {
                        removeIdList.Add(_Id);
                    }
                }
            }
            // For each such ID, deletes the folder persistentDataPath/PackageEvent/<id> with all
            // its contents; a folder that does not exist is skipped.
            for (var nI = 0; nI < removeIdList.Count; ++nI)
            {
                var packageEventDir = Application.persistentDataPath + "/PackageEvent/" +
                                      removeIdList[nI].ToString();
                if (System.IO.Directory.Exists(packageEventDir))
                {
                    System.IO.Directory.Delete(packageEventDir, true);
                }
            }

            // V的部分。
            ++nIndexTab;
            mIndexVipOnce = nIndexTab;
            AddTab(nIndexTab, StringTable.Get("$$VipPack"),
                   OnClickTab);

            ++nIndexTab;
            mIndexVipWeek = nIndexTab;
            AddTab(nIndexTab, StringTable.Get("$$VipWeek"),
                   OnClickTab);

            ++nIndexTab;
            mIndexLeaf = nIndexTab;
            AddTab(nIndexTab, StringTable.Get("$$SpecialEvent_Leaf"),
                   OnClickTab);

            ++nIndexTab;
            mIndexRaidTicket = nIndexTab;
            AddTab(nIndexTab, StringTable.Get("$$SpecialEvent_CleanUp"),
                   OnClickTab);

            ++nIndexTab;
            mIndexGold = nIndexTab;
            AddTab(nIndexTab, StringTable.Get("$$SpecialEvent_Gold"),
                   OnClickTab);

            ++nIndexTab;
            mIndexCrystalBuy = nIndexTab;
            AddTab(nIndexTab, StringTable.Get("$$Crystal_BuyEvent"),
                   OnClickTab);

            ++nIndexTab;
            mIndexCrystalUse = nIndexTab;
            AddTab(nIndexTab, StringTable.Get("$$Crystal_UseEvent"),
                   OnClickTab);
        }

        /// <summary>
        /// Turns the toggle on for the tab at _Index and off for every other; an index outside the
        /// list leaves all of them off.
        /// </summary>
        public void SetTabActive(int _Index)
        {
            for (var nI = 0; nI < mTabs.Count; ++nI)
            {
                if (nI == _Index)
                {
                    mTabs[nI].SetToggleObj(true);
                }
                else
                {
                    mTabs[nI].SetToggleObj(false);
                }
            }
        }

        // 显示
        private void HideTab()
        {
            // Shows or hides tabs by whether their event is open now; this needs SetTab to have
            // run, since it indexes mTabs by the stored positions. The crystal tabs need their
            // event info present and open at nowTime.
            var remainTime = 0;
            var remainBeginTime = 0;
            mTabs[mIndexCrystalUse].gameObject.SetActive(References._GamerData.mEventInfo.mCrystalUseEventInfo != null &&
                References._GamerData.mEventInfo.mCrystalUseEventInfo.IsOpen((int)References._GamerData.nowTime));
            mTabs[mIndexCrystalBuy].gameObject.SetActive(References._GamerData.mEventInfo.mCrystalBuyEventInfo != null &&
                References._GamerData.mEventInfo.mCrystalBuyEventInfo.IsOpen((int)References._GamerData.nowTime));
            // A package tab is shown only when RemainTime is above 0 and RemainBeginTime is below
            // 0, which is stricter than the filter in SetTab: a package with RemainTime 0 and
            // RemainBeginTime -5 keeps its tab but is hidden here.
            for (int i = 0; i < mIndexPacakges.Count; i++)
            {
                remainTime = References._GamerData.mPackageEventInfo.mEvents[mPacakgeEventIds[i]].mNoticeInfo.RemainTime(References._GamerData.GetDateTime());
                remainBeginTime = References._GamerData.mPackageEventInfo.mEvents[mPacakgeEventIds[i]].mNoticeInfo.RemainBeginTime(References._GamerData.GetDateTime());
                mTabs[mIndexPacakges[i]].gameObject.SetActive(remainTime > 0 && remainBeginTime < 0);
            }
            // The leaf, raid-ticket and gold tabs share the daily-bonus switch.
            bool isOpen = EventXmls.IsDailyBonusOpen();
            mTabs[mIndexLeaf].gameObject.SetActive(isOpen);
            mTabs[mIndexRaidTicket].gameObject.SetActive(isOpen);
            mTabs[mIndexGold].gameObject.SetActive(isOpen);

            // Re-lays out the grid after the visibility changes.
            mTabGrid.Reposition();
        }

        // 删除Ui
        private void DeleteUI()
        {
            // Hides the panels listed here without null checks, so each of these references must
            // be assigned.
            mLeafEvent.Hide();
            mRaidTicketEvent.Hide();
            mSpecialGoodsEvent.Hide();
            monthPayView.Hide();
            mVipOnceEvent.Hide();
            mVipWeekEvent.Hide();
            mCrystalEvent.Hide();
        }

        /// <summary>
        /// Ignores a click on the tab already shown.
        /// </summary>
        public void OnClickTab(int _Index)
        {
            if (mShopType == _Index)
                return;
            
            SelectUI(_Index);
        }

        /// <summary>
        /// Entry point: the top menu gets Hide as its callback, the tabs are built if needed and
        /// filtered, then _Index is selected.
        /// </summary>
        public void Show(int _Index)
        {
            LobbySceneLogic.Inst.SetTimeSpecialEvent();
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);
            SetTab();
            HideTab();
            SelectUI(_Index);
        }

        public void SelectUI(int _Type)
        {
            // Skips reselecting the current tab; mShopType is -1 after Hide, so the first call
            // after it always proceeds.
            if (mShopType == _Type)
                return;

            SetTabActive(_Type);
            mShopType = _Type;

            // null cannot convert to int, so this calls the base Show(object) that opens this
            // window, not Show(int) above.
            Show(null);

            // The fixed indexes are matched first, and any other index is looked up among the
            // package tabs; an index that matches none shows no panel.
            if (_Type == mIndexLeaf)
                mLeafEvent.Show(null);
            else if (_Type == mIndexRaidTicket)
                mRaidTicketEvent.Show(null);
            else if (_Type == mIndexGold)
                mGoldEvent.Show(null);
            else if (_Type == mIndexMonthly)
                monthPayView.Show();
            else if (_Type == mIndexVipOnce)
                mVipOnceEvent.Show();
            else if (_Type == mIndexVipWeek)
                mVipWeekEvent.Show();               
            else if (_Type == mIndexCrystalBuy)
                mCrystalEvent.Show(CrystalEvent.CrystalEventType.Buy);
            else if (_Type == mIndexCrystalUse)
                mCrystalEvent.Show(CrystalEvent.CrystalEventType.Use);
            else
            {
                // Finds the package ID that pairs with this tab through the parallel lists.
                for(var nI = 0; nI < mIndexPacakges.Count; ++nI)
                {
                    if (mIndexPacakges[nI] == _Type)
                    {
                        mPackageEvent.Show(mPacakgeEventIds[nI]);
                        break;
                    }
                }
            }
            
            // Runs after the new panel is shown and hides every other panel.
            EventHide(_Type);
        }

        public void EventHide(int _Type)
        {
            // Each panel is hidden unless _Type is its tab; null panels are skipped.
            if (_Type != mIndexLeaf &&
                mLeafEvent != null)
                mLeafEvent.Hide();
            if (_Type != mIndexRaidTicket &&
                mRaidTicketEvent != null)
                mRaidTicketEvent.Hide();
            if (_Type != mIndexGold &&
                mGoldEvent != null)
                mGoldEvent.Hide();
            if (_Type != mIndexMonthly &&
                monthPayView != null)
                monthPayView.Hide();
            if (_Type != mIndexVipOnce &&
                mVipOnceEvent != null)
                mVipOnceEvent.Hide();
            if (_Type != mIndexVipWeek &&
                mVipWeekEvent != null)
                mVipWeekEvent.Hide();
            // 캐쉬 소비or구입
            if (_Type != mIndexCrystalUse && _Type != mIndexCrystalBuy &&
                mCrystalEvent != null)
                mCrystalEvent.Hide();

            // One shared package panel serves all package tabs, so it stays open when _Type is any
            // of them.
            bool isPackageActive = false;
            for(var nI = 0; nI < mIndexPacakges.Count; ++nI)
            {
                if(_Type == mIndexPacakges[nI])
                {
                    isPackageActive = true;
                    break;
                }
            }
            if(isPackageActive == false &&
                mPackageEvent != null)
                mPackageEvent.Hide();
        }

        /// <summary>
        /// Computes the red-dot state of each tab, sets it on the tabs when they exist, and returns
        /// true if any dot is on. The flags are computed even when there are no tabs, so this works
        /// before the window is first shown.
        /// </summary>
        public bool SetNewBtn()
        {
            bool isNewShop = false;
            bool isLeaf = false;
            bool isRaidTicket = false;
            bool isGold = false;
            bool isPackage = false;

            //패키지 이벤 신조인지
            var isNewPackageEvents = new bool[References._GamerData.mPackageEventInfo.mEvents.Count];
            int num = 0;

            // Calls SetPackageNewInfo for every package instead of stopping at the first true,
            // since that call also records unseen IDs; isPackage ends true if any package is new.
            foreach (EventPackageInfo _Package in References._GamerData.mPackageEventInfo.mEvents.Values)
            {
                isNewPackageEvents[num] = SetPackageNewInfo(_Package.mId);
                if(!isPackage)
                    isPackage = isNewPackageEvents[num];
                num++;
            }
            var isCrystalUse = SetCrystalUseNewInfo();
            var isCrystalBuy = SetCrystalBuyNewInfo();
            var isVipOnce = SetVipOnceNewInfo();
            var isVipWeek = SetVipWeekNewInfo();

            if (mTabs.Count > 0)
            {
                mTabs[mIndexCrystalUse].SetNew(isCrystalUse);
                mTabs[mIndexCrystalBuy].SetNew(isCrystalBuy);
                for (int i = 0; i < mIndexPacakges.Count; i++)
                {
                    // Every package tab gets the same combined flag, not one of its own.
                    mTabs[mIndexPacakges[i]].SetNew(isPackage);
                }

                mTabs[mIndexVipOnce].SetNew(isVipOnce);
                mTabs[mIndexVipWeek].SetNew(isVipWeek);
            }

            // The leaf, raid-ticket and gold dots are computed only while the daily bonus is open,
            // and those methods set their own tab dots.
            bool isOpen = EventXmls.IsDailyBonusOpen();
            if (isOpen)
            {
                isLeaf = SetLeafNewInfo();
                isRaidTicket = SetRaidTicketNewInfo();
                isGold = SetGoldNewInfo();
            }

            // The monthly flag is computed whether or not the tabs exist, and the method sets its
            // own tab dot.
            bool isMonthPay = SetMonthPayNewInfo();

            if(isLeaf 
                || isRaidTicket 
                || isMonthPay
                || isGold 
                || isPackage 
                || isCrystalUse
                || isCrystalBuy
                || isVipOnce
                || isVipWeek
                )
            {
                isNewShop = true;
            }

            return isNewShop;
        }

        public void Refresh()
        {
        }

        public override void Hide()
        {
            // Resetting to -1 lets the next Show select any tab, including the one shown before.
            mShopType = -1;
            if(mLeafEvent != null)
                mLeafEvent.Hide();
            if(mRaidTicketEvent != null)
                mRaidTicketEvent.Hide();
            if(mSpecialGoodsEvent != null)
                mSpecialGoodsEvent.Hide();
            if(monthPayView != null)
                monthPayView.Hide();
            if(mVipOnceEvent != null)
                mVipOnceEvent.Hide();
            if (mCrystalEvent != null)
                mCrystalEvent.Hide();
            if(mPackageEvent != null)
                mPackageEvent.Hide();
            // Runs on the old tabs just before CleacIcons destroys them.
            SetTabActive(1);

            // Empties mTabs so that the next SetTab rebuilds the tabs from current event data.
            CleacIcons();
            DeleteUI();
            base.Hide();
        }

        public void Close()
        {
            Hide();
        }

        public void OnClickReady()
        {
            References.Inst.sysMsgUI.Show(StringTable.Get("$$NotAllowed"));
        }

        public void OnClickNoPoint()
        {
            References.Inst.sysMsgUI.Show(StringTable.Get("$$NoPoint"));
        }

        /// <summary>
        /// Returns whether package _EventId counts as new, using the flag table
        /// mNewData.IsPackageEvents. A missing package info, a missing table (created here, empty)
        /// and an ID not yet in the table all count as new; an unseen ID that exists in mEvents is
        /// stored as true.
        /// </summary>
        private bool SetPackageNewInfo(int _EventId)
        {
            if (References._GamerData.mPackageEventInfo == null)
                return true;

            if (References._GamerData.mNewData.IsPackageEvents == null)
            {
                References._GamerData.mNewData.IsPackageEvents = new Hashtable();
                return true;
            }

            if (References._GamerData.mNewData.IsPackageEvents.ContainsKey(_EventId) == false)
            {
                if (References._GamerData.mPackageEventInfo.mEvents.ContainsKey(_EventId)&&
                       !References._GamerData.mNewData.IsPackageEvents.ContainsKey(_EventId))
                {
                    References._GamerData.mNewData.IsPackageEvents.Add(_EventId, true);
                }

                return true;
            }
            else

            {
                // For an ID seen before, returns the stored flag, cast to bool.
                return (bool)References._GamerData.mNewData.IsPackageEvents[_EventId];
            }
        }

        /// <summary>
        /// Returns true when the crystal-use event is open and the use count already reaches the
        /// threshold of some unclaimed reward. If there is no event info at all it returns true,
        /// and a closed event returns false.
        /// </summary>
        private bool SetCrystalUseNewInfo()
        {
            if (References._GamerData.mEventInfo.mCrystalUseEventInfo == null)
            {
                return true;
            }

            if (!References._GamerData.mEventInfo.mCrystalUseEventInfo.IsOpen((int)References._GamerData.nowTime))
                return false;

            // A count saved under another event number belongs to an earlier event, so it starts
            // again from 0.
            if (References._GamerData.mCrystal.mUseEventNo != References._GamerData.mEventInfo.mCrystalUseEventInfo.mEventId)
            {
                References._GamerData.mCrystal.mUseCount = 0;
            }

            // Example: with a use count of 150 and rewards at 100 (claimed) and 200, the 100 is
            // skipped and the 200 is not reached, so the result is false.
            foreach (var item in References._GamerData.mEventInfo.mCrystalUseEventInfo.mEventRewards)
            {
                var isGet = References._GamerData.IsGetEventReward(References._GamerData.mCrystalUseEvents,
                    References._GamerData.mEventInfo.mCrystalUseEventInfo.mEventId,
                    item.mId);

                if (isGet)
                    continue;

                var currentBuyCount = References._GamerData.mCrystal.mUseCount;
                if (currentBuyCount >= item.mValue)
                {
                    // 레드닷 켜기 호출
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same rules as SetCrystalUseNewInfo, using the buy count, the buy event number and the
        /// buy reward list.
        /// </summary>
        private bool SetCrystalBuyNewInfo()
        {
            if (References._GamerData.mEventInfo.mCrystalBuyEventInfo == null)
            {
                return true;
            }

            if (!References._GamerData.mEventInfo.mCrystalBuyEventInfo.IsOpen((int)References._GamerData.nowTime))
                return false;

            if (References._GamerData.mCrystal.mBuyEventNo != References._GamerData.mEventInfo.mCrystalBuyEventInfo.mEventId)
            {
                References._GamerData.mCrystal.mBuyCount = 0;
            }

            foreach (var item in References._GamerData.mEventInfo.mCrystalBuyEventInfo.mEventRewards)
            {
                var isGet = References._GamerData.IsGetEventReward(References._GamerData.mCrystalBuyEvents,
                    References._GamerData.mEventInfo.mCrystalBuyEventInfo.mEventId,
                    item.mId);

                if (isGet)
                    continue;

                var currentBuyCount = References._GamerData.mCrystal.mBuyCount;
                if (currentBuyCount >= item.mValue)
                {
                    // 레드닷 켜기 호출
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks VIP levels 1 through mLv in order, and the first level whose one-time package is
        /// not bought decides the result by returning the IsVipOnce flag. If all are bought, or mLv
        /// is below 1, it returns false.
        /// </summary>
        private bool SetVipOnceNewInfo()
        {
            for (int i = 1; i <= References._GamerData.mVip.mLv; i++)
            {
                if (!References._GamerData.mVip.BuyOncePackage(i))
                {
                    if(!References._GamerData.mNewData.IsVipOnce)
                        return false;
                    else
                        return true;
                       
                }
            }

            return false;
        }
        /// <summary>
        /// Like SetVipOnceNewInfo but for the weekly package, and the flag re-arms itself: when it
        /// is off and nowTime has passed mVipWeekETime, it is set again and the next window ends
        /// 604800 seconds (seven days) later.
        /// </summary>
        private bool SetVipWeekNewInfo()
        {
            for (int i = 1; i <= References._GamerData.mVip.mLv; i++)
            {
                if (!References._GamerData.mVip.BuyWeekPackage(i))
                {
                    if (!References._GamerData.mNewData.IsVipWeek)
                    {
                        if (References._GamerData.nowTime > References._GamerData.mNewData.mVipWeekETime)
                        {
                            References._GamerData.mNewData.IsVipWeek = true;
                            References._GamerData.mNewData.mVipWeekETime = (int)References._GamerData.nowTime + 604800;
                            return true;
                        }
                        else
                            return false;
                    }
                    else
                        return true;
                }

            }

            return false;
        }



        /// <summary>
        /// Stamps the ticket enter-time record with nowTime. It then reports new when the current
        /// hour falls in one of three windows (9–10, 12–13, 18–19) and that window's entry flag is
        /// not set. Example: at 12:30 the second window applies, so the result is true until
        /// IsSecondEnter is set; at 15:00 the result is false.
        /// </summary>
        private bool SetLeafNewInfo()
        {
            References._GamerData.mTicketEnterTime.Set((int)References._GamerData.nowTime);
            var now = References._GamerData.GetDateTime();
            bool result = false;
            if (9 <= now.Hour && 11 > now.Hour)
                result = !References._GamerData.mTicketEnterTime.IsFristEnter;
            else if(12 <= now.Hour && 14 > now.Hour)
                result = !References._GamerData.mTicketEnterTime.IsSecondEnter;
            else if (18 <= now.Hour && 20 > now.Hour)
                result = !References._GamerData.mTicketEnterTime.IsThirdEnter;
            else
                result = false;

            // Sets this tab's dot directly when the tabs exist, besides returning the flag.
            if (mTabs.Count > 0)
            {
                mTabs[mIndexLeaf].SetNew(result);
            }
           

            return result;
        }

        /// <summary>
        /// Same hour windows and rules as SetLeafNewInfo, on the raid-ticket record.
        /// </summary>
        private bool SetRaidTicketNewInfo()
        {
            References._GamerData.mRaidTicketEnterTime.Set((int)References._GamerData.nowTime);
            System.DateTime now = References._GamerData.GetDateTime();
            bool result = false;
            if (9 <= now.Hour && 11 > now.Hour)
                result = !References._GamerData.mRaidTicketEnterTime.IsFristEnter;
            else if (12 <= now.Hour && 14 > now.Hour)
                result = !References._GamerData.mRaidTicketEnterTime.IsSecondEnter;
            else if (18 <= now.Hour && 20 > now.Hour)
                result = !References._GamerData.mRaidTicketEnterTime.IsThirdEnter;
            else
                result = false;

            if (mTabs.Count > 0)
            {
                mTabs[mIndexRaidTicket].SetNew(result);
            }
            
            return result;
        }

        /// <summary>
        /// Same hour windows and rules again, on the gold record.
        /// </summary>
        private bool SetGoldNewInfo()
        {
            References._GamerData.mGoldEnterTime.Set((int)References._GamerData.nowTime);
            System.DateTime now = References._GamerData.GetDateTime();
            bool result = false;
            if (9 <= now.Hour && 11 > now.Hour)
                result = !References._GamerData.mGoldEnterTime.IsFristEnter;
            else if (12 <= now.Hour && 14 > now.Hour)
                result = !References._GamerData.mGoldEnterTime.IsSecondEnter;
            else if (18 <= now.Hour && 20 > now.Hour)
                result = !References._GamerData.mGoldEnterTime.IsThirdEnter;
            else
                result = false;

            if (mTabs.Count > 0)
            {
                mTabs[mIndexGold].SetNew(result);
            }
           
            return result;
        }

        private bool SetGachaNewInfo()
        {
            // Passes the shop's gold and cash timers and the gold count to OnSetTimeEvent.
            bool result = OnSetTimeEvent(
                                          References._GamerData.shopGoldTime, References._GamerData.shopGoldCount,
                                          References._GamerData.shopCashTime, References._GamerData.shopCashCount);

            return result;
        }

        private bool OnSetTimeEvent(int nGoldTime, int nGoldCount, int nCrystalTime, int nCrystalCount)
        {
            // True when the crystal timer is 0 or less; otherwise true when the gold timer is 0 or
            // less with count left. Example: crystal 30, gold 0 and count 2 give true, while count
            // 0 gives false.
            bool result = false;
            if (nCrystalTime <= 0)
                result = true;
            else if (nGoldTime <= 0 && nGoldCount > 0)
                result = true;

            return result;
        }

        private bool SetBounsStageNewInfo()
        {
            bool result = SetBounsStageEable();

            return result;
        }

        private bool SetBounsStageEable()
        {
            // Reports new only when LobbyClock.StageEnter() is above 0 and at least one of the
            // first bonus_party_count bonus entries has an open level at or below teamLevel; the
            // loop stops at the first such entry.
            bool returnValue = false;
            int nCount = LobbyClock.StageEnter();
            if (nCount > 0)
                returnValue = true;

            bool Is_Open = false;
            for(int i = 0; i < ContentsInfoTableKey.bonus_party_count; ++i)
            {
                AData Info_Data =
                    GameDataRepository.Inst.GetContentsInfoTableData(
                        ContentsInfoTableKey.bonus + i);
                int nOpenLevel = Info_Data.GetValueInt(ContentsTableKey.open_level + "_1");
                if(References._GamerData.teamLevel >= nOpenLevel)
                {
                    Is_Open = true;
                    break;
                }
                else
                {
                    Is_Open = false;
                }
            }

            if (!(Is_Open))
                return false;

            return returnValue;
        }

        // 좌측 하단 적색 표기 월정액
        public bool SetMonthPayNewInfo()
        {
            // The monthly dot starts cleared on each call, and only an active subscription with a
            // reward left turns it on.
            if (mTabs.Count > 0)
            {
                mTabs[mIndexMonthly].SetNew(false);
            }
            
            if (References._GamerData.monthPayTime <= 0) // 월정액 구매중이 아닌경우
            {
                // Without a subscription the result comes from stored data and the tab dot stays
                // off.
                if (References._GamerData.mNewData.IsMonthPay)
                    return true;

                if (References._GamerData.mNewData.mMonthPayTime > 0)
                    return true;

                return false;
            }
            else
            {
                // With a subscription, reports new only when today's reward has not been taken.
                if (!(IsRemainReward()))
                    return false;

                if (mTabs.Count > 0)
                {
                    mTabs[mIndexMonthly].SetNew(true);
                }
                return true;
            }
        }
        private bool IsRemainReward()
        {
            // Compares the year, month and day of the last reward time with DateTime.Today, the
            // device's local date; only the same calendar day returns false.
            System.DateTime RewardTime = TimeUtil.ConvertDateTime(References._GamerData.monthPayRewardTime);

            if (RewardTime.Year == System.DateTime.Today.Year)
            {
                if (RewardTime.Month == System.DateTime.Today.Month)
                {
                    if (RewardTime.Day == System.DateTime.Today.Day)
                        return false;
                }
            }

            return true;
        }

        private void CleacIcons()
        {
            // Destroys each tab object under the grid; Unity's Destroy takes effect at the end of
            // the frame.
            foreach (Transform _child in mTabGrid.transform)
            {
                Destroy(_child.gameObject);
            }

            mTabs.Clear();
        }

    }
}
