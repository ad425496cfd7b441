/*
 * Drives the lobby's top bar: it sets event icons from the current gamer data, toggles the left
 * and right menus, and opens panels through LobbySceneLogic.Inst. Opened panels register close
 * callbacks through SetCurrentUI, and SetHideUI, DelteUI and AllHideUI unwind that list for back
 * navigation, with mUICount tracking how many remain. Buying a ticket runs in order BuyTicket, the
 * confirmation prompt, OnOKTicketPlus and the server response, sharing the cost row in
 * mTikeyByeValue. Debug requests for cash, items and team level follow the same request and
 * response pattern.
 */
using UnityEngine;
using System.Collections.Generic;
using Torvaria;
using LitJson;
using Torvaria.Net.Request.Cheat;
using Torvaria.Msg;
using Torvaria.Net;
using Torvaria.Net.Request.Charge;

namespace Torvaria {
public class TopMenuUpperObject : MonoBehaviour
{
    /// <summary>
    /// Close callback for one opened panel; SetHideUI and AllHideUI call it to dismiss that panel.
    /// </summary>
    public delegate void OnHide();
    public LobbyNotifyUI mLobbyNotifyUI;     //알림
    public TopMenuGoldUI mTopMenuGoldUI;        //골드 
    public PlayerUI mPlayerUI;                  //플레이어 UI
    public HotTimeInfoUI mHotTimeInfoUI;        //핫타임 시간창
    public PlayerInfo mPlayerInfo;              //플레이어 정보

    //버튼 
    public ArrowBtn mRightArrow;                //우측 버튼
    public ArrowBtn mLeftArrow;                 //좌측 버튼
    public ArrowBtn mTopArrow;                  //상단버튼
    public UILabel mHotTimeHour;                //핫타임 시간
    public GameObject mAcessIcon;               //엑세스 접속출석 아이콘
    public GameObject mServerOpenIcon;          //서버오픈출석
    public GameObject mFristBuyIcon;
    public GameObject mUI;
    public GameObject mInfo;
    public GameObject mMenu;
    public GameObject mBack;

    public GameObject mServerOpenEventIcon;
    public GameObject mAccessEventIcon;
    public GameObject mHotTimeEventIcon;

    public GameObject mGoogleMenu;

    /// <summary>
    /// Cost row from the refill table, set by BuyTicket and read by OnOKTicketPlus; index 0 is the
    /// crystal price checked before the request, index 1 is only shown in the prompt.
    /// </summary>
    private int[] mTikeyByeValue;           //티켓 구매 정보    

    /// <summary>
    /// Open state of the side menus; both start open in Start and are applied by SetLeftMenu and
    /// SetRightMenu.
    /// </summary>
    private bool IsRightOpen;
    private bool IsLeftOpen;

    /// <summary>
    /// Close callbacks in opening order; the last entry belongs to the most recently opened panel.
    /// </summary>
    List<OnHide> mHideEvents = new List<OnHide>();

    /// <summary>
    /// Number of registered panels; SetCurrentUI, SetHideUI and DelteUI keep it in step with
    /// mHideEvents, and AllHideUI resets it to 0.
    /// </summary>
    int mUICount;
    bool IsClick = false;

    private void Start()
    {
        IsClick = false;
        IsRightOpen = true;
        IsLeftOpen = true;

        // SetLabel indexes BtnLabels directly, so the left and right arrows need at least five
        // labels and the top arrow at least four.
        SetLabel();
    }

    #region 이벤트 아이콘
    /// <summary>
    /// Sets the visibility of the access, server-open and hot time icons from gamer data at the
    /// current server time.
    /// </summary>
    public void HideIcon()
    {
        //엑세스 출석
        int mValue = 0;
        // Counts reward days not yet attended; with rewards for days 1 to 7 and days 1 and 2
        // attended, mValue ends at 5.
        foreach (var _Reward in References._GamerData.mAccessInfo.mRewardDatas)
        {
            int mDay = _Reward.Key;

            if (References._GamerData.mAccessInfo.mAttends.Contains(mDay)) continue;
            else mValue++;
        }

        // On the first access the event's own IsOpen decides; afterwards it counts as open only
        // while mETime is later than now.
        bool mIsOpenAccessEvent = false;
        //첫 엑세스인경우
        if (References._GamerData.mAccessInfo.IsFrist)
            mIsOpenAccessEvent = References._GamerData.mAccessInfo.IsOpen((int)References._GamerData.nowTime);
        else
            mIsOpenAccessEvent = (References._GamerData.mAccessInfo.mETime > (int)References._GamerData.nowTime);

        // The icon shows only when the event is open and at least one reward day is unattended.
        mAccessEventIcon.SetActive(mIsOpenAccessEvent && mValue > 0);

        //서버오픈 출석    
        mValue = 0;
        // Same count for the server-open event, reusing mValue after it was cleared.
        foreach (var _Reward in References._GamerData.mServerOpenInfo.mRewardDatas)
        {
            int mDay = _Reward.Key;

            if (References._GamerData.mServerOpenInfo.mAttends.Contains(mDay)) continue;
            else mValue++;
        }

        mServerOpenEventIcon.SetActive(References._GamerData.mServerOpenInfo.IsOpen((int)References._GamerData.nowTime) && mValue > 0);

        //핫타임  
        bool mIsOpen = References._GamerData.mEventInfo.mHotTimeEvent.IsOpen((int)References._GamerData.nowTime);
        mHotTimeEventIcon.SetActive(mIsOpen);
        // The hot time label is refreshed only while the event is open.
        if (mIsOpen)
            mHotTimeHour.text = References._GamerData.mEventInfo.mHotTimeEvent.GetTime(References._GamerData.nowTime);
    }
    #endregion

    #region 로비 상단 / 백버튼 숨기기
    public void SetActiveBackBtn(bool _IsShow)
    {
        mUI.SetActive(_IsShow);
    }

    /// <summary>
    /// Besides swapping the top panel, this form shows or hides the main menu and lobby creatures
    /// together, then registers the close callback.
    /// </summary>
    public void ShowUI(bool _IsShow,bool _IsMenuShow,OnHide _Hide)
    {
        ShowUI(_IsShow, _IsMenuShow);
        mMenu.SetActive(_IsMenuShow);
        LobbySceneLogic.Inst.ActiveCreatrue(_IsMenuShow);

        SetCurrentUI(_Hide);
    }
    /// <summary>
    /// Registers _Hide without touching the main menu or the creatures.
    /// </summary>
    public void ShowUI(bool _IsShow, OnHide _Hide)
    {
        ShowUI(_IsShow, true);

        SetCurrentUI(_Hide);
    }

    /// <summary>
    /// mUI and mInfo are always set opposite to each other, and the UI state becomes LobbyUI on
    /// every call, including when hiding.
    /// </summary>
    public void ShowUI(bool _IsShow, bool _IsMenuShow)
    {
        mUI.SetActive(_IsShow);
        mInfo.SetActive(!_IsShow);

        References.UIStatu = References.UIBack.LobbyUI;
    }    

    public void SetCurrentUI(OnHide _Hide)
    {       
        // Delegates compare by target and method, so the same handler registered twice counts once
        // and mUICount does not grow.
        if (mHideEvents.Contains(_Hide)) return; //중복막기
        mHideEvents.Add(_Hide);        
        mUICount++;
    }

    public void HideUI()
    {        
        SetHideUI();
    }

    /// <summary>
    /// 현재 UI를 갈고 다른 UI를 띄울때 사용
    /// </summary>
    public void DelteUI()
    {       
        // Drops the newest callback without running it and leaves mUICount equal to the new list
        // size; with an empty list the index is -1 and RemoveAt throws.
        mUICount = mHideEvents.Count - 1;
        mHideEvents.RemoveAt(mUICount);
    }

    /// <summary>
    /// Restores the plain lobby: top UI hidden, info, menu and creatures shown, and all three
    /// back-state values set to None.
    /// </summary>
    void HideThings()
    {
        ShowUI(false, true);
        mMenu.SetActive(true);
        LobbySceneLogic.Inst.ActiveCreatrue(true);
        References.UIStatu = References.UIBack.None;
        References.PerUIStatu = References.UIBack.None;
        References.LobbyUIStatu = References.UIBack.None;
    }

    public void SetHideUI()
    {
        // While a random option is pending, the back action is refused with a message and nothing
        // is closed.
        if (LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mRandomOptionInfoUI.IsOption)
        {
            References.Inst.sysMsgUI.Show(StringTable.Get("$$OptionMessage"));
            return;
        }
            
        if (mUICount > 0)
        {
            // Example with two panels: mUICount goes from 2 to 1, callback 1 runs and is removed,
            // and the lobby stays covered; the next call runs callback 0 and, at 0, restores the
            // lobby.
            mUICount--;
            mHideEvents[mUICount]();            
            // The callback may change the list, so removal happens only if an entry still exists
            // at that index.
            if (mHideEvents.Count > mUICount) //맨처음 실행시
                mHideEvents.RemoveAt(mUICount);

            //상점에서 수호신 돌아가기 누르면
            if(LobbySceneLogic.Inst.IsGuardianShop)
            {
                // Coming back from the shop to the guardian view reopens it on the Info tab, and
                // the flag is cleared so this happens once.
                LobbySceneLogic.Inst.servantUpperObject.ShowGuardianView(null, GuardianSelectUI.TabType.Info, 1);
                LobbySceneLogic.Inst.IsGuardianShop = false;
            }

            if (mUICount <= 0)
            {
                HideThings();
            }
        }
        else //이건 맨위에만 적용
        {                                           
            // With nothing registered, back goes straight to the plain lobby.
            HideThings();
        }
    }

    /// <summary>
    /// Runs every callback from oldest to newest, then empties the list; unlike SetHideUI it does
    /// not call HideThings, so the UI state ends as LobbyUI from ShowUI.
    /// </summary>
    public void AllHideUI() //backbutton눌러서 숨길때 사용
    {       
        for (int i = 0; i < mHideEvents.Count; i++)
        {            
            mHideEvents[i]();            
        }
        mUICount = 0;
        mHideEvents.Clear();        
        ShowUI(false, true); 
    }
    #endregion

    #region 메뉴 숨기기
    /// <summary>
    /// Flips the stored state, then applies it through SetLeftMenu.
    /// </summary>
    void ShowLeftMenu()
    {
        IsLeftOpen = !IsLeftOpen;
        SetLeftMenu(IsLeftOpen);
    }

    /// <summary>
    /// Flips the stored state, then applies it through SetRightMenu.
    /// </summary>
    void ShowRightMenu()
    {
        IsRightOpen = !IsRightOpen;
        SetRightMenu(IsRightOpen);
    }

    void SetLabel()
    {
        mLeftArrow.BtnLabels[0].text = StringTable.Get("$$MenuMail");
        mLeftArrow.BtnLabels[1].text = StringTable.Get("$$MenuFriend");
        mLeftArrow.BtnLabels[2].text = StringTable.Get("$$MenuChatting");
        mLeftArrow.BtnLabels[3].text = StringTable.Get("$$MenuGuild");
        mLeftArrow.BtnLabels[4].text = StringTable.Get("$$Community");

        mRightArrow.BtnLabels[0].text = StringTable.Get("$$Attend");
        mRightArrow.BtnLabels[1].text = StringTable.Get("$$MenuSpecialEvent");
        mRightArrow.BtnLabels[2].text = StringTable.Get("$$MenuAchieve");
        mRightArrow.BtnLabels[3].text = StringTable.Get("$$AccessAttend");
        mRightArrow.BtnLabels[4].text = StringTable.Get("$$ServerOpenAttend");        

        mTopArrow.BtnLabels[0].text = StringTable.Get("$$FristCharge");
        mTopArrow.BtnLabels[1].text = StringTable.Get("$$GoldTab");
        mTopArrow.BtnLabels[2].text = StringTable.Get("$$Charge");
        mTopArrow.BtnLabels[3].text = StringTable.Get("$$MonthlyPayment");
    }

    /// <summary>
    /// Stores the flag, then shows or hides the menu and swaps the arrow sprites: Up sprites when
    /// open, Down sprites when closed.
    /// </summary>
    public void SetLeftMenu(bool _IsLeftOpen)
    {
        IsLeftOpen = _IsLeftOpen;
        mLeftArrow.mMenu.SetActive(_IsLeftOpen);
                
        if (_IsLeftOpen)
        {
            mLeftArrow.mArrow.spriteName = Define.SpriteName.MainMenuButtonUpA;
            mLeftArrow.mBtn.normalSprite = Define.SpriteName.MainMenuButtonUpA;
            mLeftArrow.mBtn.pressedSprite = Define.SpriteName.MainMenuButtonUpB;
        }
        else
        {
            mLeftArrow.mArrow.spriteName = Define.SpriteName.MainMenuButtonDownA;
            mLeftArrow.mBtn.normalSprite = Define.SpriteName.MainMenuButtonDownA;
            mLeftArrow.mBtn.pressedSprite = Define.SpriteName.MainMenuButtonDownB;
        }              
    }

    public void SetRightMenu(bool _IsRightOpen)
    {
        IsRightOpen = _IsRightOpen;
        mRightArrow.mMenu.SetActive(_IsRightOpen);

        if (_IsRightOpen)
        {
            mRightArrow.mArrow.spriteName = Define.SpriteName.MainMenuButtonUpA;
            mRightArrow.mBtn.normalSprite = Define.SpriteName.MainMenuButtonUpA;
            mRightArrow.mBtn.pressedSprite = Define.SpriteName.MainMenuButtonUpB;
        }
        else
        {
            mRightArrow.mArrow.spriteName = Define.SpriteName.MainMenuButtonDownA;
            mRightArrow.mBtn.normalSprite = Define.SpriteName.MainMenuButtonDownA;
            mRightArrow.mBtn.pressedSprite = Define.SpriteName.MainMenuButtonDownB;
        }
    }

    /// <summary>
    /// Reapplies the stored IsLeftOpen to the menu and sprites without changing it.
    /// </summary>
    public void SetLeftMenu()
    {        
        mLeftArrow.mMenu.SetActive(IsLeftOpen);

        if (IsLeftOpen)
        {
            mLeftArrow.mArrow.spriteName = Define.SpriteName.MainMenuButtonUpA;
            mLeftArrow.mBtn.normalSprite = Define.SpriteName.MainMenuButtonUpA;
            mLeftArrow.mBtn.pressedSprite = Define.SpriteName.MainMenuButtonUpB;
        }
        else
        {
            mLeftArrow.mArrow.spriteName = Define.SpriteName.MainMenuButtonDownA;
            mLeftArrow.mBtn.normalSprite = Define.SpriteName.MainMenuButtonDownA;
            mLeftArrow.mBtn.pressedSprite = Define.SpriteName.MainMenuButtonDownB;
        }
    }

    /// <summary>
    /// Reapplies the stored IsRightOpen to the menu and sprites without changing it.
    /// </summary>
    public void SetRightMenu()
    {
        mRightArrow.mMenu.SetActive(IsRightOpen);
        
        if (IsRightOpen)
        {
            mRightArrow.mArrow.spriteName = Define.SpriteName.MainMenuButtonUpA;
            mRightArrow.mBtn.normalSprite = Define.SpriteName.MainMenuButtonUpA;
            mRightArrow.mBtn.pressedSprite = Define.SpriteName.MainMenuButtonUpB;
        }
        else
        {
            mRightArrow.mArrow.spriteName = Define.SpriteName.MainMenuButtonDownA;
            mRightArrow.mBtn.normalSprite = Define.SpriteName.MainMenuButtonDownA;
            mRightArrow.mBtn.pressedSprite = Define.SpriteName.MainMenuButtonDownB;
        }
    }
    #endregion

    #region 특별 이벤트 버튼

    public void ShowAchievementUI()
    {
        // The repeat kind is passed boxed as an object to the list panel's Show.
        System.Object mObject = AchievementTable.AchievementRepeat.Daily;
        LobbySceneLogic.Inst.achievementUpperObject.mAchievementListUI.Show(mObject);
    }

    /// <summary>
    /// 서버 퀘스트
    /// </summary>
    public void ShowServerAhievementUI()
    {
        System.Object mObject = AchievementTable.AchievementRepeat.Server;
        LobbySceneLogic.Inst.achievementUpperObject.mAchievementListUI.Show(mObject);
    }

    /// <summary>
    /// 엑세스 퀘스트
    /// </summary>
    public void ShowAccessAhievementUI()
    {
        System.Object mObject = AchievementTable.AchievementRepeat.Access;
        LobbySceneLogic.Inst.achievementUpperObject.mAchievementListUI.Show(mObject);
    }
    #endregion

    #region 가신
    public void ShowServantListUI()
    {
        ShowGuardianInfos();
    }

    public void ShowGuardianInfos()
    {
        LobbySceneLogic.Inst.servantUpperObject.ShowGuardianView(null, GuardianSelectUI.TabType.Info, 0);
    }
    #endregion

    #region 아이템
    public void ShowInventoryListUI()
    {
        LobbySceneLogic.Inst.invenUpperObject.mInventoryUI.Show(InventoryUI.InventoryTab.Item);
    }
    #endregion

    #region 상점
    public void ShowShopMainUI()
    {
        LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.Show(ShopMainUI.ShopType.eShopType_Gacha);
    }

    public void ShowShopNormalUI()
    {
        LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.Show(ShopMainUI.ShopType.eShopType_Normal);
    }

    public void ShowShopCrystalUI()
    {
        LobbySceneLogic.Inst.shopUpperObject.mShopCrystalUI.Show(null);        
    }

    //========================이벤트 / 월정액================
    public void ShowMonthEvent()
    {
        LobbySceneLogic.Inst.shopUpperObject.mSpecialEvent.Show(0);
    }    
    #endregion

    #region 친구
    public void ShowFreindUI()
    {
        LobbySceneLogic.Inst.friendUpperObject.mFriendUI.Show();
    }
    #endregion

    #region 채팅
    public void ShowChatUI()
    {
        References.Inst.uiRoot.GetComponent<ReferencesUIRoot>().chatUI.Show(ChatUI.ChatToggle.World);
    }
    #endregion    

    #region 스페셜
    public void ShowSpecialEvent()
    {
        LobbySceneLogic.Inst.shopUpperObject.mSpecialEvent.Show(0);
    }
    #endregion    

    #region 전서구
    /// <summary>
    /// Only reports an error through CheckErrorMsg; a successful response changes nothing.
    /// </summary>
    void OnRegisterResponse(ResultRequestServer _msg)
    {
        if (!Response.CheckErrorMsg(_msg.error, _msg.result))
        {
            return;
        }
    }

    public void ShowMailUI()
    {
        LobbySceneLogic.Inst.mailUpperObject.mMailUI.Show(MailUI.MailType.Present);
    }
    #endregion

    #region 동맹
    public void ShowGuildUI()
    {     
        // The required team level comes from the guild_join cost row, truncated to an int.
        int mMyNeeedTeamLevel = (int)(GameDataRepository.Inst.GetCostTableData(CostTable.ID.guild_join).GetValueSingle(CostTableKey.value));

        // In debug builds with the NoLevel switch on, the level requirement drops to 0.
        if (Debug.isDebugBuild && LobbyRefresh.Inst.NoLevel)
        {
            mMyNeeedTeamLevel = 0;
        }

        // Example: a requirement of 20 with team level 18 shows the team-level message with 20 and
        // stops.
        if (References._GamerData.teamLevel < mMyNeeedTeamLevel)
        {
            References.Inst.sysMsgUI.Show(StringTable.Get("$$Team") + " " + mMyNeeedTeamLevel.ToString() + " " + StringTable.Get("$$TeamPossible"), true);
            return;
        }

        // Joining must also be allowed at the current server time, checked after the level.
        if (!References._GamerData.myGuild.IsGuildJoin((int)References._GamerData.nowTime))
        {
            References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildJoinNotAllow"));
            return;
        }

        // Closes all stacked panels through AllHideUI before the guild info opens.
        LobbySceneLogic.Inst.topMenuUpperObject.AllHideUI();
        LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.Show();        
    }
    #endregion

    #region 골드
    public void ShowTopMenuGoldUI()
    {
        // The gold panel opens only once the Midas system is available; otherwise the message
        // names the level at which it opens.
        if(!SystemOpenTable.IsAvailable(SystemOpenTable.Type.Midas))
        {
            int mTeamLevel = SystemOpenTable.GetAvailableLevel(SystemOpenTable.Type.Midas);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$Team") + " " + mTeamLevel.ToString() + " " + StringTable.Get("$$TeamPossible"));
            return;
        }
        mTopMenuGoldUI.OnClickShowPlusGold();
    }
    #endregion

    public void OnClickCrystalShop()
    {
        LobbySceneLogic.Inst.shopUpperObject.mShopCrystalUI.Show(null);
    }

    public void OnClickHotTimeUI()
    {
        mHotTimeInfoUI.Show(null);
    }

    #region 티켓
    //티켓 구매
    public void OnClickTicketPlus()
    {
        LobbySceneLogic.Inst.PlayAudio(LobbyAudio.Button1);
        BuyTicket();
    }
    public void BuyTicket()
    {
        // The cost row is looked up by how many ticket refills have been used so far.
        mTikeyByeValue = RefillCostTable.GetRefillCostTableData(RefillCostTable.typeId.ticket, References._GamerData.mRefreshCount.mTicket);
        int mCashCount = References._GamerData.mVip.mResetCount.mTicket;
        // The VIP ticket reset count is the refill cap; once the refill count reaches it, no
        // purchase is offered.
        if (References._GamerData.mRefreshCount.mTicket >= mCashCount)
        {
            LobbySceneLogic.Inst.ShowCheckCountMsg(StringTable.Get("$$NoBuyTicket"));
            return;
        }

        // Example: a cap of 5 with 2 refills used shows " (3/5)".
        int mLimitCount = (mCashCount - References._GamerData.mRefreshCount.mTicket);
        string mTicketCount = " (" + mLimitCount + "/" + mCashCount + ")"; //(남은 횟수 / 최대 회수)


        AttendUI.AttendRewardData[] mRewardData = new AttendUI.AttendRewardData[1];
        mRewardData[0] = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Crystal, 0, mTikeyByeValue[0], 0);

        // The prompt combines both cost values with the remaining count; OnOKTicketPlus runs only
        // on confirm.
        LobbySceneLogic.Inst.mNeedItemMsgUI.Show(mRewardData, StringTable.Get("$$Ticket"), mTikeyByeValue[0] + StringTable.Get("$$CashUseLeaf") + mTikeyByeValue[1] + StringTable.Get("$$LeafConfirmation") + mTicketCount, OnOKTicketPlus);
    }

    void OnOKTicketPlus()
    {
        // Relies on mTikeyByeValue from the preceding BuyTicket; if crystals fall short,
        // CheckCrystal returns false and no request is sent.
        if (!LobbySceneLogic.Inst.CheckCrystal(mTikeyByeValue[0])) return;
        NetworkProcessor.Inst.Request(new AddTicket(), OnResponseAddTicket);
    }

    void OnCancelTicketPlus(params System.Object[] _params)
    {
    }

    void OnResponseAddTicket(ResultRequestServer _msg)
    {
        if (!Response.CheckErrorMsg(_msg.error, _msg.result))
        {
            return;
        }

        Igaw.Retention(IgawString.charge_foliage);

        JsonData _user = _msg.data["user"];
        // Payment data is applied from the whole message before the ticket fields are read from
        // user.ticket.
        References._GamerData.SetPayment(_msg);
        ReferencesSound.Inst.Play(GUIACType.snd_Coin);
        ReferencesSound.Inst.Play(GUIACType.snd_Fill);        

        JsonData _data = _user["ticket"];
        // Ticket count and update time come from user.ticket; int.Parse and double.Parse throw if
        // a field is missing or not numeric.
        References._GamerData.GetTicket = int.Parse(_data["count"].ToString());
        References._GamerData.ticketUTime = double.Parse(_data["u_time"].ToString());
        References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
        References._GamerData.SetAchievement(_msg.data["user"]);        
        
        // The refill count is replaced by ticket.vip.v_count from the server, which BuyTicket
        // compares against the cap on the next purchase.
        References._GamerData.mRefreshCount.mTicket = int.Parse(_data["vip"]["v_count"].ToString());
        LobbySceneLogic.Inst.UpdatePlayerInfo();

        // The quest flag mirrors IsNewAchievement before the achievement marker and crystal
        // display refresh.
        if (LobbySceneLogic.Inst.IsNewAchievement()) References.Inst.IsNewQuest = true;
        else References.Inst.IsNewQuest = false;
        LobbySceneLogic.Inst.ShowAchievemnet();
        LobbySceneLogic.Inst.RefreshCrystalInfo();
    }
    #endregion       

    #region 치트

    private void OnOk(params System.Object[] _param)
    {        
        // The first parameter must be a boxed int; any other type throws InvalidCastException on
        // the cast.
        int mMoney = (int)_param[0];
        OnRequestAddCash(mMoney);
    }

    private void OnCancel(params System.Object[] _param)
    {
    }

    private void OnSettingOk(params System.Object[] _param)
    {
        int mMoney = (int)_param[0];
        OnRequestAddCash(mMoney);        
    }

    private void OnSettingCancel(params System.Object[] _param)
    {
        
    }

    void RequestAddTeamLevel(int _level)
    {
        NetworkProcessor.Inst.Request(new AddTeamLevel(_level), OnResponseAddTeamLevel);
    }

    void OnResponseAddTeamLevel(ResultRequestServer _msg)
    {
        if (!Response.CheckErrorMsg(_msg.error, _msg.result))
        {
            return;
        }

        // The team level from the response replaces the local value before the player info
        // refreshes.
        References._GamerData.teamLevel = int.Parse(_msg.data["level"].ToString());
        LobbySceneLogic.Inst.UpdatePlayerInfo();
    }

    void OnCheatTeamLevel(object[] _params)
    {
        LobbyRefresh.Inst.IsEveryDay = true;
        // Requests level 15 only when the team is below it; the every-day flag is set either way.
        if (References._GamerData.teamLevel < 15)
            RequestAddTeamLevel(15);
    }    

    void OnMobileCheat(object[] _params)
    {
        // isDebug ends true outside debug builds, so the method returns there and the cheat starts
        // only in debug builds.
        bool isDebug = true;

        if (Debug.isDebugBuild )
        {
            isDebug = false;
        }

        if (isDebug == true)
        {
            return;
        }

        SevantTestMobileCheat.Start(new SevantTestMobileCheat.StartParams(
            80,
            100,
            100000,
            100000000,
            10000,
            9999,
            999
            ));
    }

    #endregion

    /// <summary>
    /// 로비의 플레이어 정보 버튼
    /// </summary>
    public void OnClickPlayerInfo()
    {
        LobbySceneLogic.Inst.mPlayerUIType = PlayerUI.PlayerUIType.Info;
        mPlayerUI.Show(PlayerUI.PlayerUIType.Info);
    }

    #region 세팅
    public void OnClickSetting()
    {
        LobbySceneLogic.Inst.mPlayerUIType = PlayerUI.PlayerUIType.Setting;
        mPlayerUI.Show(PlayerUI.PlayerUIType.Setting);
    }
    #endregion    

    public void OnClickGuild(int _cash)
    {
        // Confirm passes _cash to OnOk, which sends an add-cash request; cancel does nothing.
        References.Inst.sysMsgUI.SetFuncYes(OnOk,_cash);
        References.Inst.sysMsgUI.SetFuncNo(OnCancel,null);
        References.Inst.sysMsgUI.Show("Show me this money?", false);
    }
    public void OnClickRaidTicket(int _count)
    {
        // Confirm passes _count to OnItemOk, which requests that many of a fixed item id.
        References.Inst.sysMsgUI.SetFuncYes(OnItemOk, _count);
        References.Inst.sysMsgUI.SetFuncNo(OnCancel,null);
        References.Inst.sysMsgUI.Show("Do you play raid?", false);
    }

    public void OnClickShowAttendUI()
    {
        //출석 UI        
        LobbySceneLogic.Inst.attendUI.Show(false); 
    }

    public void OnClickShowVipInfoUI()
    {
        LobbySceneLogic.Inst.vipInfoUI.Show();
    }

    #region == 구글 업적, 리더보드 ==
    public void OnClickShowGoogleMenu()
    {
        // Toggles the menu; its tweens replay only when it becomes visible.
        mGoogleMenu.SetActive(!mGoogleMenu.activeSelf);
        
        if (mGoogleMenu.activeSelf)
            GoogleTween();
    }

    public void GoogleTween()
    {
        UITweener[] mTweeners = mGoogleMenu.GetComponentsInChildren<UITweener>();

        foreach(UITweener _Tweener in mTweeners)
        {            
            // Each child tweener is rewound before playing so the open animation starts from its
            // beginning every time.
            _Tweener.ResetToBeginning();
            _Tweener.Play();
        }
    }

    public void OnGoogleAchievementUI()
    {
        // Uses Unity's Social API to show the platform's achievements screen.
        UnityEngine.Social.ShowAchievementsUI();
    }

    public void OnGoogleReaderBoradUI()
    {
        UnityEngine.Social.ShowLeaderboardUI();
    }
    #endregion

    #region 치트아이템
    private void OnItemOk(params System.Object[] _param)
    {
        int mCount = (int)_param[0];
        OnRequestAddItem(5000001, mCount);
    }

    void OnClickName()
    {
        References.Inst.sysMsgUI.Show("ID \n" + References._GamerData.userId);
    }

    #endregion

    #region 치트아이템 요청
    void OnRequestAddItem(int _itemId, int _count)
    {
        Debug.Log("OnRequestAddItem => " + _itemId + "," + _count);
        NetworkProcessor.Inst.Request(new AddItem(_itemId, _count), OnResponseAddItem);
    }

    void OnResponseAddItem(ResultRequestServer _msg)
    {
        if (!Response.CheckErrorMsg(_msg.error, _msg.result))
        {
            return;
        }
        Debug.Log("OnResponseAddItem => OK!");

        JsonData _items = _msg.data["items"];

        // Only the first entry of the items array is read and added to the inventory.
        int _itemId = int.Parse(_items[0]["item_no"].ToString());
        int _count = int.Parse(_items[0]["count"].ToString());

        References._GamerData.Inven.AddItem(_itemId, _count);      
    }
    #endregion

    #region 치트골드 요청
    void OnRequestAddCash(int _cash)
    {
        NetworkProcessor.Inst.Request(new AddCash(_cash), OnResponseAddCash);
    }

    void OnResponseAddCash(ResultRequestServer _msg)
    {
        if (!Response.CheckErrorMsg(_msg.error, _msg.result))
        {
            return;
        }
        Debug.Log("OnResponseAddCash => OK!");

        // Currency values are applied from the response through SetPayment before the player info
        // refreshes.
        References._GamerData.SetPayment(_msg);
        LobbySceneLogic.Inst.UpdatePlayerInfo();
       
    }
    #endregion

    public void OpenCommunity()
    {
        // Opens the community page outside the game through Application.OpenURL.
        Application.OpenURL("http://community.example/");
    }

    #region 퀘스트 알림
    public void SetMissionNew(bool _IsNew)
    {
        // Only the mission marker is toggled here.
        mLobbyNotifyUI.mNotifyMission.SetActive(_IsNew);
    }
    #endregion
        
    public void TestFPS()
    {
        // The stage id is set before the scene load starts.
        References._GamerData.selectStageID = Define.Value.SwitchingContentID;
        References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Area_03_01);        
    }
        
    /// <summary>
    /// Inspector group of icon, labels and progress bars for the player summary; nothing in this
    /// class writes them.
    /// </summary>
    [System.Serializable]
    public class PlayerInfo
    {
        public UISprite icon;

        public UILabel nick;
        public UILabel ticket;
        public UILabel gold;
        public UILabel cash;
        public UILabel teamLevel;
        public UILabel vipLevel;
        public UILabel vipExp;
        public UILabel teamExp;
        public UILabel power;

        public UIProgressBar teamExpBar;
        public UIProgressBar vipExpBar;
    }

    /// <summary>
    /// Inspector group of notification markers and flags; in this class only mNotifyMission is set,
    /// by SetMissionNew.
    /// </summary>
    [System.Serializable]
    public class LobbyNotifyUI
    {
        public GameObject mNotifyMail;                  // 메일 알림
        public GameObject mNotifyFriend;                // 친구 알림
        public GameObject mNotifyServent;               // 가신 알림
        public GameObject mNotifyReward;                // 보상 알림
        public GameObject mNotifyShop;                  // 상점 알림
        public GameObject mNotifyRandomShop;            // 가신 모집 무료
        public GameObject mNotifyRight;                 // 우측 메뉴 알림
        public GameObject mNotifyLeft;                  // 좌측 메뉴 알림
        public GameObject mNotifySpecial;
        public GameObject mNotifyServer;
        public GameObject mNotifyAccess;
        public GameObject mNotifyMission;
        public GameObject mNotifyMontly;

        public bool IsNotifyMail = false;
        public bool IsNotifyFriend = false;
        public bool IsNotifyServnat = false;
        public bool IsNotifyReward = false;
        public bool IsNotifyShop = false;
        public bool IsNotifySpecial = false;
        public bool IsNotifyServer = false;
        public bool IsNotifyAccess = false;
        public bool IsNotifyMission = false;
    }

    /// <summary>
    /// Inspector group for one arrow menu: the menu object, arrow sprite and button that the menu
    /// setters switch, and the labels SetLabel fills by index.
    /// </summary>
    [System.Serializable]
    public class ArrowBtn
    {
        public GameObject mMenu;
        public UISprite mArrow;
        public UIButton mBtn;
        public NGUI.ResetTweenerOnEnable[] mTweeners;
        public UILabel[] BtnLabels;
    }
}

}
