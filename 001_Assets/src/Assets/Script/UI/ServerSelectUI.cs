/*
 * Drives the server-select screen between login and the lobby. It restores the saved server
 * history, merges it with the given server list, and either enters the chosen server or opens the
 * selection box. Entering runs a chain of requests where each response handler issues the next:
 * server select, join, user info for returning users, daily achievements and event info. The event
 * XML update then ends in OnResponseGuestLogin, which saves data and loads the lobby. The current
 * choice lives in mServerData, the entered-server history in mSelectServers and the channel in
 * mChannel, and p keeps the user-info response for the event steps.
 */
using UnityEngine;
using System.Collections;
using static Fensanix.ANewGDR;
using System.Collections.Generic;
using System.Xml;
using static Fensanix.Util;

namespace Torvaria 
{
    public class ServerSelectUI : MonoBehaviour 
    {
        public LoginGuestUI mLoginGuestUI;
        public NickNameUI mNickNameUI;
        public ServerSelectBoxUI mServerSelectBoxUI;
    
        public UISprite mServerBack;
        public UILabel mID;
        public UILabel mPerServer;
        public UILabel mLanguage;
        public UILabel mGameStartLabel;
        public UILabel mDifferentLoginLabel;

        /// <summary>
        /// Set only by SetLoginSelectUI; LogOut shows it, so that call must come first.
        /// </summary>
        private LoginSelectUI mLoginSelectUI;
        private LoginType mLoginType;
        /// <summary>
        /// Servers offered in the selection box, rebuilt by SetServer and ordered by SortIndex.
        /// </summary>
        private List<ServerData> mServers;
        private List<ServerData> mNewServers;
        private ServerData mServerData;
        /// <summary>
        /// Servers the user has entered, at most one per group number when added through
        /// SetSelectServerList; restored from and written back to the saved client server data.
        /// </summary>
        private ArrayList mSelectServers = new ArrayList();
        private bool IsActive;
        /// <summary>
        /// True only when SetLocalSever restored a server from history; OnClickEnterServer then
        /// requests that server directly instead of opening the box.
        /// </summary>
        private bool IsSelectServer;

        /// <summary>
        /// The most recent server passed to SetSelectServerList or RequestServerSelect; it is saved
        /// together with the history.
        /// </summary>
        private ServerData mLastServerData;
        private bool IsDownload;

        /// <summary>
        /// The channel restored from saved data; GetChannel keeps it as long as the server still
        /// offers it.
        /// </summary>
        private int mChannel;
        
	    void Start () 
        {
            SetLable();
	    }

        void SetLable()
        {
            mGameStartLabel.text = StringTable.Get("$$TouchStart");
            mDifferentLoginLabel.text = StringTable.Get("$$SelectServer");
        }

        public void SetLoginSelectUI(LoginSelectUI _LoginSelectUI, LoginType _Type)
        {
            mLoginSelectUI = _LoginSelectUI;
            mLoginType = _Type;
        }

        /// <summary>
        /// Clears stored client data and the in-memory history, then returns to the login selection
        /// screen and hides this one.
        /// </summary>
        public void LogOut()
        {
            References.Inst.DeleteClientData();

            mSelectServers.Clear();

            mLoginSelectUI.Show();
            Hide();
        }

        public void OnClickLogOut()
        {
            mServerSelectBoxUI.Hide();

            LogOut();
        }

        /// <summary>
        /// Always records the server as the last one, but appends it to the history only if no
        /// entry has the same group number. With history [3, 7], passing group 7 leaves the list as
        /// is and only updates the last server.
        /// </summary>
        public void SetSelectServerList(ServerData _Data)
        {
            mLastServerData = _Data;

            for(int i = 0; i < mSelectServers.Count; i++)
            {
                ServerData data = mSelectServers[i] as ServerData;

                if (data.mGroupNum == _Data.mGroupNum)
                    return;
            }

            mSelectServers.Add(mLastServerData);
        }

        public void SetCookie()
        {
            Net.Response.SetServerCookie();
        }

        public void GetCookie()
        {
            Net.Response.GetServerCookie();
        }

        /// <summary>
        /// SetLocalSever must run before SetServer, because SetServer checks the restored selection
        /// against the server list and clears it when that group is gone.
        /// </summary>
        public void Show(ServerData[] _Servers)
        {
            mLoginGuestUI.Hide();

            IsSelectServer = false;

            string sSeverName = SetLocalSever();

            SetServer(_Servers);

            Show(sSeverName);
        }

        /// <summary>
        /// With a non-empty saved history, it restores the history, last server and channel, writes
        /// them back with the current login type, and builds a label naming the chosen server.
        /// Otherwise it returns the generic select-server label and leaves no selection.
        /// </summary>
        public string SetLocalSever()
        {
            string sSeverName;
            References.ClientServerData data = UserData.GetValue(Define.Value.UserServerDataKey) as References.ClientServerData;

            IsSelectServer = false;

            if (data != null)
            {
                if (data.mSelectServers != null && data.mSelectServers.Count > 0)
                {
                    mSelectServers = data.mSelectServers;
                    mLastServerData = data.mLastServer;
                    mChannel = data.mChanel;

                    References.Inst.WriteServerData(mSelectServers, mLoginType, mLastServerData, mChannel);

                    mServerData = data.mLastServer;

                    // A missing last server, or one with a group number of 0 or less, falls back
                    // to the newest history entry; for example, history [3, 7] selects group 7.
                    if (data.mLastServer == null || data.mLastServer.mGroupNum <= 0)
                        mServerData = mSelectServers[mSelectServers.Count - 1] as ServerData;
                    else
                        mServerData = data.mLastServer;

                    // The server name is looked up in the string table under a key built from the
                    // group number.
                    sSeverName = StringTable.Get("$$Server") + ": " + StringTable.Get("$$" + mServerData.mGroupNum.ToString());
                    IsSelectServer = true;
                }
                else
                {
                    sSeverName = StringTable.Get("$$SelectServer");
                    mServerData = null;
                }
            }
            else
            {
                sSeverName = StringTable.Get("$$SelectServer");
                mServerData = null;
            }

            return sSeverName;
        }

        /// <summary>
        /// When the shared IsServerSelet flag is set, all game data is marked for loading and the
        /// box opens. The flag is then cleared, so this happens on one Show only. With no
        /// selection, the box opens as well.
        /// </summary>
        public void Show(string _ServerName)
        {
            gameObject.SetActive(true);

            mID.text = StringTable.Get("$$Account") + ": " + References._GamerData.Id;
            mPerServer.text = _ServerName;
            mLanguage.text = StringTable.Get("$$Language") + ": " + StringTable.Inst.GetLanguage();

            if (References.Inst.IsServerSelet)
            {
                GameDataRepository.Inst.SetLoadAll(true);
                OnClickShowBoxUI();
            }

            References.Inst.IsServerSelet = false;

            if (mServerData == null)
            {
                OnClickShowBoxUI();
            }
        }

        public void OnClickShowBoxUI()
        {
            mServerSelectBoxUI.Show(mServers, mServerData);
        }

        public void Hide()
        {
            mServerSelectBoxUI.Hide();
            gameObject.SetActive(false);
        }

        public void OnClickDifferentLogin()
        {
            mLoginGuestUI.Show(true);
        }

        /// <summary>
        /// If the restored server's group is missing from the new list, the selection is dropped.
        /// Otherwise the restored object itself stays in the list in place of the matching new
        /// entry and takes over only its status.
        /// </summary>
        void SetServer(ServerData[] _Servers)
        {
            mServers = new List<ServerData>();

            bool IsEqual = false;

            foreach (ServerData server in _Servers)
            {
                if (mServerData != null && server.mGroupNum == mServerData.mGroupNum)
                {
                    IsEqual = true;
                    break;
                }
            }

            if (IsEqual == false)
                mServerData = null;
            
            if(mServerData != null)
                mServers.Add(mServerData);
            
            foreach (ServerData server in _Servers)
            {
                if (mServerData != null && server.mGroupNum == mServerData.mGroupNum)
                {
                    // Only the status is copied; every other field of the restored object keeps
                    // its saved value.
                    mServerData.mServerStatus = server.mServerStatus;
                    continue;
                }
                else
                    mServers.Add(server);
            }

            // Sorts ascending by SortIndex, so the selected server is placed by its index like any
            // other.
            mServers.Sort((ServerData x, ServerData y) => { return x.SortIndex.CompareTo(y.SortIndex); });
        }

        /// <summary>
        /// A null server opens the selection box. Otherwise, local client data for that group is
        /// loaded before the request, and the chat server address is set immediately instead of in
        /// the response.
        /// </summary>
        public void RequestServerSelect(ServerData _Data) 
        {
            if (_Data == null)
            {
                OnClickShowBoxUI();
                return;
            }

            mServerData = _Data;
            SetData(mServerData);
            mLastServerData = mServerData;

            NetworkProcessor.Inst.Request(new Net.Request.Server.Select(mServerData.mGroupNum), OnResponseUserUUID);
            References._GamerData.chatting_ip = mServerData.chatting_server;
        }

        /// <summary>
        /// Needs mServerData to be set. It resends the same select request as RequestServerSelect,
        /// but without reloading client data, and returns silently when the white-list node is
        /// absent or the id is not on it.
        /// </summary>
        public void CheckWhiteId()
        {
            // 화이트 리스트에 있다면 점검 중이어도 통과 가능함.
            XmlNode node = References.Inst.eventXmls.GetEventNode("white_user.xml");
            if (node == null)
                return;

            if (EventXmls.IsWhiteId(node, References._GamerData.Id) == false)
                return;
            
            NetworkProcessor.Inst.Request(new Net.Request.Server.Select(mServerData.mGroupNum), OnResponseUserUUID);
        }
        
        /// <summary>
        /// Without a restored server, this opens the selection box instead of sending a request.
        /// </summary>
        public void OnClickEnterServer()
        {
            if (IsSelectServer == true)
            {
                RequestServerSelect(mServerData);                
            }
            else
            {
                mServerSelectBoxUI.Show(mServers, mServerData);
            }
        }

        /// <summary>
        /// When a saved user data file exists, the client data for the server's group number is
        /// read from it. Without one, a fresh GamerData with zero tickets, an empty inventory,
        /// initialized parties and an empty Id is installed instead.
        /// </summary>
        void SetData(ServerData _ServerData)
        {
            if (UserData.Exists() == true)
            {
                UserData.Read();

                References.Inst.InitData(UserData.GetValue(_ServerData.mGroupNum) as References.ClientData);
            }
            else
            {
                GamerData NewData = new GamerData();
                NewData.ticket = 0;
                NewData.Id = References._GamerData.Id;
                
                var NewItems = new Dictionary<int, Inventory.Item>();
                NewData.Inven = new Inventory();
                NewData.Inven.init(NewItems);

                NewData.InitPartyList();

                NewData.SetParty(null, null);

                NewData.Id = string.Empty;

                References.Inst.InitData(NewData);
            }
        }

        /// <summary>
        /// On error, only a not-found-server result reopens the box; any other failure just
        /// returns. On success, the group number becomes the server id and part of the table URL,
        /// and the channel and port are chosen before the join request.
        /// </summary>
        void OnResponseUserUUID(Msg.ResultRequestServer _msg)
        {
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
            {
                if(_msg.result == Define.ServerResult.ERR_FAILED_NOT_FOUND_SERVER)
                    mServerSelectBoxUI.Show(mServers, mServerData);

                return;
            }

            References.serverGUID = mServerData.mGroupNum;
            EventXmls.testURL = (Net.Config.localServer + "/table/" + mServerData.mGroupNum + "/");

            // The group number is searched for in the serialized data text. When it is found, the
            // data is read using that number as its key; otherwise the box reopens.
            if (_msg.data.ToJson().Contains(mServerData.mGroupNum.ToString()) == true)
            {
                Torvaria.ServerDataScheme.ServerInfo data = LitJson.JsonMapper.ToObject<Torvaria.ServerDataScheme.ServerInfo>(_msg.data[mServerData.mGroupNum.ToString()].ToJson());
                int nChannnel = GetChannel(data.channel, mChannel);

                mChannel = nChannnel;

                // The channel is added to the base port; for example, port "9000" and channel 2
                // give 9002, so requests go to the server's address on port 9002.
                int nPort = int.Parse(data.port) + nChannnel;

                Net.Config.ServerPath = "http://" + data.addr + ":" + nPort.ToString();

                // uuid is stored only when the data text contains user and the user text contains
                // uuid.
                if (_msg.data.ToJson().Contains("user") == true && _msg.data["user"].ToJson().Contains("uuid") == true)
                    References._GamerData.uuId = _msg.data["user"]["uuid"].ToString();
                
                Net.Response.SetCookie();
                NetworkProcessor.Inst.Request(new Net.Request.UserData.Join(References._GamerData.Id), OnResponseJoin);
            }
            else
            {
                mServerSelectBoxUI.Show(mServers, mServerData);
                return;
            }
           
        }
       
        /// <summary>
        /// Splits the list on '@', keeps each distinct value that parses as an int, and returns 1
        /// when none do. A saved channel still in the list is kept; otherwise one is picked at
        /// random. For example, "1@2@x@2" gives [1, 2], so a saved 3 yields 1 or 2.
        /// </summary>
        int GetChannel(string _Channels, int _SaveChannel)
        {
            string[] sChannels = _Channels.Split('@');
            List<int> channeList = new List<int>();

            for (int i = 0; i < sChannels.Length; i++)
            {
                int nChannel = 0;
                if (int.TryParse(sChannels[i], out nChannel))
                    if (channeList.Contains(nChannel) == false)
                        channeList.Add(nChannel);
            }

            if (channeList.Count <= 0)
                return 1;

            if (channeList.Contains(_SaveChannel) == false)
            {
                // Random.Range with int bounds excludes the upper bound, so this gives an index
                // from 0 to Count - 1.
                int nC = UnityEngine.Random.Range(1, channeList.Count + 1) - 1;

                if (nC >= channeList.Count)
                    nC = 0;

                return channeList[nC];
            }
            else
            {
                return _SaveChannel;
            }
        }

        /// <summary>
        /// A response without first reopens the box. With it, the server is added to the history
        /// before branching: a first-time user goes to the nickname screen, and a returning user
        /// goes straight to the user-info request.
        /// </summary>
        void OnResponseJoin(Msg.ResultRequestServer _msg)
        {
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
                return;

            if (_msg.data.ToJson().Contains("first") == true)
            {
                bool bIsFrist = false;
                bIsFrist = bool.Parse(_msg.data["first"].ToString());

                mNickNameUI.mServerSelectUI.SetSelectServerList(mServerData);

                if (bIsFrist == true)
                    mNickNameUI.Show(null);
                else
                    mNickNameUI.mServerSelectUI.SetUserInfo();
            }
            else
            {
                mServerSelectBoxUI.Show(mServers, mServerData);
                return;
            }
            
        }

        /// <summary>
        /// The activity indicator started here is stopped at the end of OnResponseUserInfo.
        /// </summary>
        public void SetUserInfo()
        {
            SceneManager.StartActivityIndicator();
            NetworkProcessor.Inst.Request(new Net.Request.User(), OnResponseUserInfo);
        }

        /// <summary>
        /// The last step of the login chain, reached from OnCompleteDownLoad. If the main party is
        /// empty, the first guardian whose characterType is 0 is placed in slot 0.
        /// </summary>
        public void OnResponseGuestLogin()
        {
            Party MainParty = References._GamerData.GetPartyObject(1);

            if (MainParty.IsHeroEmpty() == true)
            {
                foreach (Servant myHero in References._GamerData.guardians.mGuardianList)
                {
                    if (myHero.characterType == 0)
                    {
                        MainParty.SetValue(0, myHero.tableID);
                        break;
                    }
                }
            }

            References._GamerData.SetSettingParty();

            // The tutorial check runs before the server history and game data are written; a
            // status of 1 then points the next stage at the tutorial stage with party 0, and the
            // lobby loads last.
            int keep_status = LobbyTutorialChecker.Do();

            References.Inst.WriteServerData(mSelectServers, mLoginType, mLastServerData, mChannel);

            References._GamerData.ServerEnterInit();
            
            References.Inst.WriteData();

            if (keep_status == 1)
            {
                References._GamerData.selectPartyID = 0;
                References._GamerData.selectStageID = Define.Value.TutorialStageID;
            }

            References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Lobby);
        }

        /// <summary>
        /// Rebuilds the whole client state from the user response; the string table loads only if
        /// both data-table loads succeed. Guardian collection info is set before guardians are
        /// added, and the inventory is replaced with a new one before items are added.
        /// </summary>
        void OnResponseUserInfo(Msg.ResultRequestServer _msg)
        {
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
                return;
            
            if (GameDataRepository.Inst.LoadPrerequisites() && GameDataRepository.Inst.LoadOther())
            {
                StringTable.Inst.LoadAll();
            }

            int nNow = int.Parse(_msg.data["now"].ToString());
            References._GamerData.nowTime = double.Parse(_msg.data["now"].ToString());

            References._GamerData.SetMails(_msg);
            References._GamerData.SetGachas(_msg);
            References._GamerData.SetTimeEvent(_msg);
            References._GamerData.SetPackageEvent(_msg);

            var guardiansInfo = LitJson.JsonMapper.ToObject<Dictionary<string, Torvaria.ServerDataScheme.Servant>>(_msg.data["guardians"].ToJson());
            References._GamerData.guardians.SetGuardianCollectionInfos();
            References._GamerData.guardians.AddGuardian(guardiansInfo);

            LitJson.JsonData userInfo = _msg.data["user"];
            
            References._GamerData.mVip.SetInfo(_msg, true);
            References._GamerData.userNum = int.Parse(userInfo["user_no"].ToString());

            References._GamerData.userId = References.UTF8toKorean(userInfo["nick"].ToString());

            References._GamerData.SetRefreshCount(_msg);

            References._GamerData.Inven = new Inventory();
            References._GamerData.Inven.Items = new Dictionary<int, Inventory.Item>();
            References._GamerData.Inven.AddItem(_msg);

            // PvP points are taken only when the user has a positive league number, and superior
            // PvP points only when the user has a positive leagueup number.
            if (userInfo.Keys.Contains("league_no") == true && int.Parse(userInfo["league_no"].ToString()) > 0)
                References._GamerData.pvpPoint = int.Parse(userInfo["l_coin"].ToString());

            if (userInfo.Keys.Contains("leagueup_no") == true && int.Parse(userInfo["leagueup_no"].ToString()) > 0)
                References._GamerData.spvpPoint = int.Parse(userInfo["u_coin"].ToString());

            References._GamerData.SetLevel(_msg);

            References._GamerData.SetIconName(_msg);

            References._GamerData.loginTeamLevel = References._GamerData.teamLevel;

            References._GamerData.SetPayment(_msg);

            References._GamerData.IsConsecutivelyStage = false;

            References._GamerData.SetTimeFreeShop(_msg);

            // SetGuilds runs only when the user data has a guild_no key.
            if (userInfo.Keys.Contains("guild_no") == true)
            {
                SetGuilds(int.Parse(userInfo["guild_no"].ToString()), _msg);
            }

            // daily_ticket and daily_item must be present in the user data, while daily_gold and
            // e_shop are optional.
            References._GamerData.mTicketEnterTime.Set(LitJson.JsonMapper.ToObject<Torvaria.ServerDataScheme.EnterTime>(userInfo["daily_ticket"].ToJson()));
            References._GamerData.mRaidTicketEnterTime.Set(LitJson.JsonMapper.ToObject<Torvaria.ServerDataScheme.EnterTime>(userInfo["daily_item"].ToJson()));

            if (userInfo.Keys.Contains("daily_gold") == true)
                References._GamerData.mGoldEnterTime.Set(LitJson.JsonMapper.ToObject<Torvaria.ServerDataScheme.EnterTime>(userInfo["daily_gold"].ToJson()));

            if (userInfo.Keys.Contains("e_shop") == true)
                References._GamerData.mSpecialGoodsEvent.Set(LitJson.JsonMapper.ToObject<Torvaria.ServerDataScheme.EventShop>(userInfo["e_shop"].ToJson()));

            References._GamerData.SetContentsEnter(_msg);

            References._GamerData.StageData = new Stage();
            References._GamerData.StageData.SetStage(_msg);

            References._GamerData.StageData.SetStageSort();

            References._GamerData.SetStageCount(_msg);

            //원정비트 세팅
            if(userInfo.ToJson().Contains("hunt") == true)
                References._GamerData.SetExpeditionData(LitJson.JsonMapper.ToObject<Dictionary<string, Torvaria.ServerDataScheme.Hunt>>(userInfo["hunt"].ToJson()));

            // The guild's world boss count starts at the table's entry limit for world boss
            // content.
            AData contentsTableData = GameDataRepository.Inst.GetContentsInfoTableData((int)ContentsTable.ContentsType.WroldBoss);
            int nworldBossLimit = contentsTableData.GetValueInt(ContentsTableKey.enter_limit);
            References._GamerData.myGuild.mMyGuildRecord.mWroldBossCount = nworldBossLimit;

            References._GamerData.infiniteRecord = new InfiniteDungeonUI.Record(References._GamerData.userId);

            Dictionary<string, Torvaria.ServerDataScheme.Normal> quest = LitJson.JsonMapper.ToObject<Dictionary<string, Torvaria.ServerDataScheme.Normal>>(userInfo["quest"].ToJson());

            foreach (var pair in quest)
            {
                int achievementKey = int.Parse(pair.Value.quest_no);
                int achievementCount = pair.Value.count;
                // Each quest entry becomes a normal achievement keyed by its quest number.
                References._GamerData.normalAchievementList.Add(achievementKey, new Achievement(achievementKey, achievementCount, AchievementTable.AchievementRepeat.Normal));
            }

            References._GamerData.SetAttendInfo(_msg);
            References._GamerData.SetChatUserData(_msg);

            if (userInfo.Keys.Contains("month_pay") == true)
            {
                // Stored as time left, e_time minus the now value; for example, e_time 1000 and
                // now 400 give 600.
                References._GamerData.monthPayTime = int.Parse(userInfo["month_pay"]["e_time"].ToJson()) - nNow;
                References._GamerData.monthPayRewardTime = int.Parse(userInfo["month_pay"]["u_time"].ToJson());
            }

            // Keeps this response for OnResponseInfo, which merges it into event info and passes
            // it on to the XML update.
            p = _msg;

            References._GamerData.guardianTableIds = new List<int>();
            AHandle hCharacter = GameDataRepository.GetHandleCharacter();
             Hashtable sCharacterTable = GameDataRepository.Inst.GetCharacterTable();
            
            // Collects the id of every character row whose view value is non-zero.
            foreach (DictionaryEntry entry in sCharacterTable)
            {
                AData data = Inst.GetData(hCharacter, entry.Key as string);
                if (data.GetValueInt(CharacterTableKey.view) == 0)
                    continue;

                References._GamerData.guardianTableIds.Add(data.GetValueInt(CharacterTableKey.id));
            }

            var contentsData = GameDataRepository.Inst.GetContentsInfoTableData((int)ContentsTable.ContentsType.Quest);
            int quest_mon = contentsData.GetValueInt("open_level_1");

            contentsData = GameDataRepository.Inst.GetContentsInfoTableData((int)ContentsTable.ContentsType.PvP);
            int pvp = contentsData.GetValueInt("open_level_1");

            References._GamerData.SetPvPInfo(_msg);

            // Continues the chain with the daily achievement request.
            SetDAchievementList();

            SceneManager.StopActivityIndicator();
        }

        /// <summary>
        /// Holds the user-info response between OnResponseUserInfo and OnResponseInfo; it is null
        /// until user info arrives.
        /// </summary>
        object p;

        /// <summary>
        /// Reads the first parameter as the user-info response. A null first parameter falls back
        /// to SetEventInfo, and a null or empty array does nothing.
        /// </summary>
        static void OnCompleteCacheAll(object[] _params)
        {
            if (_params != null && _params.Length > 0)
            {
                if(_params[0] != null)
                {
                    References._GamerData.SetEventInfoJoin(_params[0] as Msg.ResultRequestServer);
                }
                else
                    References._GamerData.SetEventInfo();
            }
        }

        /// <summary>
        /// Ignores its parameters and finishes the login.
        /// </summary>
        void OnCompleteDownLoad(object[] _params)
        {
            OnResponseGuestLogin();
        }

        void RequestPvPSlot()
        {
            NetworkProcessor.Inst.Request(new Net.Request.League.Information(), OnResponseSetPvPSlot);
        }

        void OnResponseSetPvPSlot(Msg.ResultRequestServer _msg)
        {
        }

        void RequestSuperiorPvPSlot()
        {
            NetworkProcessor.Inst.Request(new Net.Request.LeagueUp.Information(), OnResponseSetSuperiorPvPSlot);
        }

        void OnResponseSetSuperiorPvPSlot(Msg.ResultRequestServer _msg)
        {
        }

        public void SetDAchievementList()
        {
            NetworkProcessor.Inst.Request(new Net.Request.Achievement.DailyList(), OnResponseDAchievementList);
        }

        /// <summary>
        /// Updates achievements from the user data, notifies the tutorial system, then requests
        /// event info.
        /// </summary>
        void OnResponseDAchievementList(Msg.ResultRequestServer _msg)
        {
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
                return;

            var dailyData = LitJson.JsonMapper.ToObject<Torvaria.ServerDataScheme.Dailys>(_msg.data["user"]["daily"].ToJson());
            References._GamerData.SetAchievement(_msg.data["user"]);
            References._GamerData.NotifyTutorialSystem();

            NetworkProcessor.Inst.Request(new Net.Request.Event.Info(), OnResponseInfo);
        }

        /// <summary>
        /// Event data is set first. It is then merged with the kept user-info response, or set
        /// without it when none was kept, and the XML update starts with that response as its
        /// parameter.
        /// </summary>
        void OnResponseInfo(Msg.ResultRequestServer _msg)
        {
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
                return;

            References._GamerData.mEventInfo.SetEvent(_msg);

            if (p != null)
            {
                References._GamerData.SetEventInfoJoin(p as Msg.ResultRequestServer);
            }
            else
                References._GamerData.SetEventInfo();

            EventXmls.UpdateAllXml(OnCompleteCacheAll, OnCompleteDownLoad, new object[] { p });
        }

        /// <summary>
        /// The guild is reset to 0 before anything else. A positive guild number loads guild info,
        /// shop points and an empty shop item list; otherwise only a guild_leave time is recorded,
        /// if present.
        /// </summary>
        void SetGuilds(int _GuildNum, Msg.ResultRequestServer _msg)
        {
            References._GamerData.SetGuild(0);

            if (_GuildNum > 0)
            {
                var guildInfo = LitJson.JsonMapper.ToObject<Dictionary<string, Torvaria.ServerDataScheme.Guild>>(_msg.data["guilds"].ToJson());
                References._GamerData.myGuild.SetGuild(guildInfo);
                
                References._GamerData.myGuild.MyGuildShopPoint = int.Parse(_msg.data["user"]["g_coin"].ToString());
                References._GamerData.mGuildShopItems = new List<ShopRandomUI.ShopItemData>();
            }
            else
            {
                if (_msg.data["user"].Keys.Contains("guild_leave") == true)
                {
                    References._GamerData.myGuild.SetGuildLeaveTime(int.Parse(_msg.data["user"]["guild_leave"].ToString()));
                }
            }
        }
    }
}
