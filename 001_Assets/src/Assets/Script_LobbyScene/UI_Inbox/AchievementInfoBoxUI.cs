/*
 * Holds one achievement's progress and draws it as a reusable scroll-list cell with its name,
 * progress, up to three reward slots, and a complete or in-progress button. Achievement pairs a
 * table ID with a done count and a repeat kind, and takes its table row from the daily or normal
 * table depending on that kind. AchievementInfoBoxUI.UpdateData picks a path by repeat kind:
 * Normal and Daily read rewards and text from the table row, while Server and Access read from the
 * player's event info. Claiming sends a request chosen by the same kind. Each response handler
 * updates the shared player data, shows the rewards, and refreshes the lobby and the achievement
 * list through End.
 */
namespace Torvaria {
    using Torvaria.Net.Request.Achievement;
    using UnityEngine;
    using System;
    using System.Collections.Generic;
    using LitJson;
    using System.Linq;

    /// <summary>
    /// Progress record for one achievement. MaxCnt is filled from the table row once, at
    /// construction, so type must already be set before the lookup runs.
    /// </summary>
    [System.Serializable]
    public class Achievement {
        /// <summary>
        /// Row key in the daily or normal achievement table. For Server and Access kinds it is also
        /// the key into the event reward data and the suffix of the event string keys.
        /// </summary>
        public int         tableID  ;
        /// <summary>
        /// Progress count, compared with the row's achievement_value to decide completion.
        /// IsComplete overwrites it for some achievement types.
        /// </summary>
        public int         DoneCnt  ;
        /// <summary>
        /// Copy of achievement_value taken at construction. IsComplete and the cell read
        /// achievement_value from the table again instead of using this field.
        /// </summary>
        public int         MaxCnt   ;
        /// <summary>
        /// Repeat kind. It selects the table that GetAchievementTableData reads and the request
        /// that a claim sends.
        /// </summary>
        public AchievementTable.AchievementRepeat type     ;

        /// <summary>
        /// type is assigned before GetAchievementTableData is called because that lookup branches
        /// on it.
        /// </summary>
        public Achievement(int _tableID, int _count, AchievementTable.AchievementRepeat _type) {
            tableID = _tableID;
            DoneCnt = _count;
			type = _type;
            var td = GetAchievementTableData();
            MaxCnt = td.GetValueInt(AchievementTableKey.achievement_value);
        }

        /// <summary>
        /// Only the Daily kind reads the daily table. Every other kind, Server and Access included,
        /// looks up tableID in the normal table.
        /// </summary>
        public Fensanix.ANewGDR.AData GetAchievementTableData() {
            Fensanix.ANewGDR.AData td = null;
            if (type == AchievementTable.AchievementRepeat.Daily)
            {
                td = GameDataRepository.Inst.GetDailyAchievementTableData(tableID);
            }
            else
            {
                td = GameDataRepository.Inst.GetNormalAchievementTableData(tableID);
            }
            return td;
        }

        // 저장된 업적을 체크.
        public bool IsComplete() {
            // 데일리는 서버에서 체크해서 클리어를 내려보낸다.
            var td = GetAchievementTableData();
            // value is the target count. option comes from the same row and is a threshold whose
            // meaning depends on the achievement type: a rarity id for rarity-up, a team level for
            // team-level.
            var value = td.GetValueInt(AchievementTableKey.achievement_value);
            // This local type shadows the field, which is why the repeat kind is read below as
            // this.type.
            var type = td.GetValueInt(AchievementTableKey.achievement_type);
            var option = td.GetValueInt(AchievementTableKey.achievement_option);
            AchievementTable.AchievementType achieveType = (AchievementTable.AchievementType)type;

            // No recount is done for Daily, so DoneCnt keeps whatever it was constructed or last
            // set with.
            if (this.type == AchievementTable.AchievementRepeat.Daily) {
                // 서버에서 체크
            }
            else if (achieveType == AchievementTable.AchievementType.ACHIVEMENT_TYPE_CLEAR_STAGE)
            {
                // For the stage-clear type, any count above 1 reports not complete, whatever the
                // target is.
                if (DoneCnt > 1) return false;
            }
            else if (achieveType == AchievementTable.AchievementType.ACHIVEMENT_TYPE_MONSTER_RARITYUP)
            {
                // Recounts progress as the number of owned guardians whose rarityId is at least
                // option. For example, option 3 with guardians of rarity 2, 3 and 5 gives DoneCnt
                // 2.
                int Sum = 0;
                foreach (var i in References._GamerData.guardians.mGuardianList) {
                    if (i.rarityId >= option) {
                        Sum++;
                    }
                }
                DoneCnt = Sum;
            }
            else if (achieveType == AchievementTable.AchievementType.ACHIVEMENT_TYPE_GET_MONSTER)
            {
                // Progress becomes the total number of guardians owned.
                DoneCnt = References._GamerData.guardians.mGuardianList.Length;
            }
            else if (achieveType == AchievementTable.AchievementType.ACHIVEMENT_TYPE_TEAM_LEVEL)
            {
                 // DoneCnt is set to 1 once team level reaches option. It is not lowered here, so
                 // a level below option leaves the stored count as it was.
                 if (References._GamerData.teamLevel >= option) DoneCnt = 1;
            }

            // With value 10, DoneCnt 10 returns true and DoneCnt 9 returns false. For the
            // recounted types, DoneCnt has already been changed as a side effect by this point.
            if (DoneCnt >= value) return true;
            return false;
        }
    }

    /// <summary>
    /// One list cell. The public fields are the UI widgets. achievement, tdAchievement and mDatas
    /// hold the state that the button handlers use after the cell has been bound.
    /// </summary>
    public class AchievementInfoBoxUI : UIReuseScrollViewCell {
        public UILabel              LabelAchieveName        ;
        public UILabel              LabelAchieveDesc        ;
        public GameObject           mCompleteBtn            ;
        public GameObject           mNoCompleteBtn          ;
        public UIGrid               mRewardGrid             ;
        /// <summary>
        /// Reward slots. Table achievements use slots 0 and 1. Event rewards can fill up to three
        /// slots. Index 2 is accessed directly, so at least three slots are needed.
        /// </summary>
        public AttendRewardSlot[]   mItemReward             ;
        public UILabel              CompleteBtnLabel        ;
        public UILabel              NoCompleteBtnLabel      ;

        Achievement achievement = null;
        /// <summary>
        /// Table row cached by SetNomralAchievement. ShowReward and OnClickGoPlay read it, so they
        /// rely on that call having run for this cell.
        /// </summary>
        Fensanix.ANewGDR.AData tdAchievement;
        /// <summary>
        /// Event rewards stored when a Server or Access cell is bound. OnResponseReward shows them
        /// again after a successful claim.
        /// </summary>
        AttendUI.AttendRewardData[] mDatas;

        void Start () {

        }

        /// <summary>
        /// Button captions come from StringTable keys and are reapplied on every data update.
        /// </summary>
        void SetLabel()
        {
            CompleteBtnLabel.text = StringTable.Get("$$Completion");
            NoCompleteBtnLabel.text = StringTable.Get("$$Progress");
        }

        /// <summary>
        /// Called by the reusing scroll view each time this cell is bound to a new item. CellData
        /// must be an Achievement because the cast result is used without a null check.
        /// </summary>
        public override void UpdateData(object CellData, int index) {
            achievement = CellData as Achievement;

            // Every slot is reactivated first because the setters below hide unused ones, and a
            // reused cell may still have slots hidden from its previous item.
            for(int i = 0; i < mItemReward.Length; ++i){
                mItemReward[i].gameObject.SetActive(true);
            }

            if (achievement.type == AchievementTable.AchievementRepeat.Normal|| achievement.type == AchievementTable.AchievementRepeat.Daily)
            {
                SetNomralAchievement(achievement);
            }
            else if(achievement.type == AchievementTable.AchievementRepeat.Server){
                SetServerAchievement(achievement);               
            }
            else {
                // Any other kind, which covers Access, is drawn from the access event data.
                SetAccessAchievement(achievement);
            }
        }

        /// <summary>
        /// Fills a Normal or Daily cell from its table row. Rewards 1 and 2 go into slots 0 and 1.
        /// Progress is shown as done/target, and the complete button appears once DoneCnt reaches
        /// the target.
        /// </summary>
        public void SetNomralAchievement(Achievement _Achievement) 
        {
            achievement = _Achievement;
            tdAchievement = achievement.GetAchievementTableData();

            int _rewardType = tdAchievement.GetValueInt(AchievementTableKey.reward_type_1);
            int _rewardTypeId = tdAchievement.GetValueInt(AchievementTableKey.reward_type_1_id);
            int _rewardTypeValue = tdAchievement.GetValueInt(AchievementTableKey.reward_type_1_value);
            SetReward(0, _rewardType, _rewardTypeId, _rewardTypeValue);

            _rewardType = tdAchievement.GetValueInt(AchievementTableKey.reward_type_2);
            _rewardTypeId = tdAchievement.GetValueInt(AchievementTableKey.reward_type_2_id);
            _rewardTypeValue = tdAchievement.GetValueInt(AchievementTableKey.reward_type_2_value);
            SetReward(1, _rewardType, _rewardTypeId, _rewardTypeValue);

            var value = tdAchievement.GetValueInt(AchievementTableKey.achievement_value);
            // With DoneCnt 3 and value 5, "(3/5)" is appended to the description and the
            // in-progress button is shown.
            string Progress = string.Format("{0}/{1}", achievement.DoneCnt, value);
            if (achievement.DoneCnt >= value) 
            {
                mCompleteBtn.SetActive(true);
                mNoCompleteBtn.SetActive(false);
            } 
            else
            { 
                mCompleteBtn.SetActive(false);
                mNoCompleteBtn.SetActive(true);
            }
            // Normal rows get their text through GetNAchieveText. Daily, the only other kind that
            // reaches here, uses GetDAchieveText.
            if (achievement.type == AchievementTable.AchievementRepeat.Normal)
            {
                LabelAchieveName.text = StringTable.GetNAchieveText(achievement.tableID, AchievementTableKey.ACHIEVE_Name, tdAchievement);
                LabelAchieveDesc.text = StringTable.GetNAchieveText(achievement.tableID, AchievementTableKey.ACHIEVE_Desc, tdAchievement) + "(" + Progress + ")";
            }
            else
            {
                LabelAchieveName.text = StringTable.GetDAchieveText(achievement.tableID, AchievementTableKey.ACHIEVE_Name, tdAchievement);
                LabelAchieveDesc.text = StringTable.GetDAchieveText(achievement.tableID, AchievementTableKey.ACHIEVE_Desc, tdAchievement) + "(" + Progress + ")";
            }
            SetLabel();
            // Table achievements carry at most two rewards, so the third slot is hidden. The grid
            // is then laid out again because slot visibility changed.
            mItemReward[2].gameObject.SetActive(false);
            mRewardGrid.Reposition();
        }

        /// <summary>
        /// Converts one table reward into slot data and initialises slot _index with it. A value of
        /// 0 or less hides the slot and returns null, which lets ShowReward leave it out of the
        /// popup. Cash shows as Crystal, Ticket as Leaf, and both Item and Stone show as Item with
        /// their id. Currency types pass id 0.
        /// </summary>
        AttendUI.AttendRewardData SetReward(int _index, int _rewardType, int _rewardTypeId, int _rewardTypeValue)
        {
            if( _rewardTypeValue <= 0)
            {
                mItemReward[_index].gameObject.SetActive(false);
                return null;
            }

        	AchievementTable.RewardType type = (AchievementTable.RewardType)_rewardType;
         	AttendUI.AttendRewardData dt = new AttendUI.AttendRewardData();
			// A reward type with no case below still passes the unfilled dt to the slot.
			switch (type)
			{
				case AchievementTable.RewardType.Gold:
                    dt.SetData(AttendRewardSlot.RewardType.Gold, 0,_rewardTypeValue);
            		break;
            	case AchievementTable.RewardType.Cash:
                    dt.SetData(AttendRewardSlot.RewardType.Crystal, 0,_rewardTypeValue);
            		break;
            	case AchievementTable.RewardType.Ticket:
            		dt.SetData(AttendRewardSlot.RewardType.Leaf, 0,_rewardTypeValue);
            		break;
            	case AchievementTable.RewardType.Item:
                    dt.SetData(AttendRewardSlot.RewardType.Item, _rewardTypeId,_rewardTypeValue);
                    break;	
                case AchievementTable.RewardType.Stone:
                    dt.SetData(AttendRewardSlot.RewardType.Item, _rewardTypeId,_rewardTypeValue);
                    break; 			
            	case AchievementTable.RewardType.TeamExp:
                    dt.SetData(AttendRewardSlot.RewardType.TeamExp, 0,_rewardTypeValue);
            		break;
		    }
            mItemReward[_index].Init(dt);
            return dt;
        }

        /// <summary>
        /// Rebuilds both table reward slots and collects only the non-null results, so zero-value
        /// rewards are skipped. It then opens the lobby reward popup: the normal-achievement popup
        /// for Normal, or the generic popup with a title string for any other kind.
        /// </summary>
        public void ShowReward()
        {
            List<AttendUI.AttendRewardData> _list = new List<AttendUI.AttendRewardData>();

            int _rewardType = tdAchievement.GetValueInt(AchievementTableKey.reward_type_1);
            int _rewardTypeId = tdAchievement.GetValueInt(AchievementTableKey.reward_type_1_id);
            int _rewardTypeValue = tdAchievement.GetValueInt(AchievementTableKey.reward_type_1_value);
            var dt = SetReward(0, _rewardType, _rewardTypeId, _rewardTypeValue);
            if (dt != null)
            {
                _list.Add(dt);
            }

            _rewardType = tdAchievement.GetValueInt(AchievementTableKey.reward_type_2);
            _rewardTypeId = tdAchievement.GetValueInt(AchievementTableKey.reward_type_2_id);
            _rewardTypeValue = tdAchievement.GetValueInt(AchievementTableKey.reward_type_2_value);
            var dt1 = SetReward(1, _rewardType, _rewardTypeId, _rewardTypeValue);
            if (dt1 != null)
            {
                _list.Add(dt1);
            }

            if (achievement.type == AchievementTable.AchievementRepeat.Normal)
            {
                LobbySceneLogic.Inst.rewardInfoUI.ShowNoramlAchieve(_list.ToArray()) ;
            }
            else
                LobbySceneLogic.Inst.rewardInfoUI.Show(_list.ToArray(), StringTable.Get("$$AchievementReward"));
        }

        /// <summary>
        /// Sends the claim request for this cell's kind. Daily and Normal send the table ID as a
        /// string. Server and Access send the stored event version and ID. The answer arrives in
        /// the matching response handler.
        /// </summary>
        public void OnClickGetAchievement() 
        {
            if (achievement.type == AchievementTable.AchievementRepeat.Daily)
            {
                // 요구조건 달성했는지 서버에서 검사한다.
                NetworkProcessor.Inst.Request(
                    new Torvaria.Net.Request.Achievement.Daily(achievement.tableID.ToString()),
                    OnResponseGetDailyReward);
            }
            else if (achievement.type == AchievementTable.AchievementRepeat.Normal)
            {
                NetworkProcessor.Inst.Request(
                    new Torvaria.Net.Request.Achievement.Normal(achievement.tableID.ToString()),
                    OnResponseGetNormalReward);
            }
            else if (achievement.type == AchievementTable.AchievementRepeat.Server)
            {
                // Server and Access share OnResponseReward, which shows the mDatas built when the
                // cell was bound.
                NetworkProcessor.Inst.Request(
                    new Torvaria.Net.Request.Event.Server(References._GamerData.mServerOpenInfo.mVersion, References._GamerData.mServerOpenInfo.mID),
                    OnResponseReward);
            }
            else if (achievement.type == AchievementTable.AchievementRepeat.Access)
            {
                NetworkProcessor.Inst.Request(
                    new Torvaria.Net.Request.Event.Access(References._GamerData.mAccessInfo.mVersion, References._GamerData.mAccessInfo.mID),
                    OnResponseReward);
            }
        }

        /// <summary>
        /// Jumps to the screen where the achievement can be progressed. It does nothing for event
        /// kinds, for achievements already at their target, or for the guild dungeon daily when the
        /// player is not in a guild.
        /// </summary>
        public void OnClickGoPlay(){

            if (achievement.type == AchievementTable.AchievementRepeat.Server || achievement.type == AchievementTable.AchievementRepeat.Access) return ;

            var value = tdAchievement.GetValueInt(AchievementTableKey.achievement_value);
            if (achievement.DoneCnt >= value) return; // 클리어를 했다.
            if (achievement.type == AchievementTable.AchievementRepeat.Daily && !IsGoDaily()) return;
            
            // ViewStage returns false while a lobby tutorial is pending, and in that case no
            // screen is opened.
            if( LobbySceneLogic.Inst.achievementUpperObject.mAchievementListUI.ViewStage())
            {
                if (achievement.type == AchievementTable.AchievementRepeat.Normal)
                {
                    GoPlayNormal();
                }
                else
                {
                    GoPlayDaily();
                }
            }
        }

        /// <summary>
        /// Routes by achievement_type. Stage-clear opens the normal world with option as the
        /// selected stage. Rarity-up opens the guardian list. Random-box opens the gacha shop.
        /// Area-clear opens the normal world with no stage selected. Any other type opens nothing.
        /// </summary>
        void GoPlayNormal()
        {
            var type = tdAchievement.GetValueInt(AchievementTableKey.achievement_type);
            
            switch ((AchievementTable.AchievementType)type)
            {
                case AchievementTable.AchievementType.ACHIVEMENT_TYPE_CLEAR_STAGE:
                    var option = tdAchievement.GetValueInt(AchievementTableKey.achievement_option);
                    GoNormalWorld(option);
                    break;
                case AchievementTable.AchievementType.ACHIVEMENT_TYPE_MONSTER_RARITYUP:
                    GoGuardianlist();
                    break;
                case AchievementTable.AchievementType.ACHIVEMENT_TYPE_OPEN_RANDOMBOX:
                    LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.Show(ShopMainUI.ShopType.eShopType_Gacha);
                    break;
                case AchievementTable.AchievementType.ACHIVEMENT_TYPE_CLEAR_AREA:
                    GoNormalWorld();
                    break;
            }
        }

        /// <summary>
        /// The world screen reads StageSelectUI.stageMode and selectStageID, so both are set before
        /// ShowWorldUI is called. The overloads without a stage id pass 0.
        /// </summary>
        private void GoNormalWorld(int _StageId) {
            StageSelectUI.stageMode = StageSelectUI.StageMode.normal;
            References._GamerData.selectStageID = _StageId;
            LobbySceneLogic.Inst.bottomMenuUpperObject.ShowWorldUI();
        }
        private void GoNormalWorld() {
            StageSelectUI.stageMode = StageSelectUI.StageMode.normal;
            References._GamerData.selectStageID = 0;
            LobbySceneLogic.Inst.bottomMenuUpperObject.ShowWorldUI();
        }

        private void GoHardWorld() {
            StageSelectUI.stageMode = StageSelectUI.StageMode.hard;
            References._GamerData.selectStageID = 0;
            LobbySceneLogic.Inst.bottomMenuUpperObject.ShowWorldUI();
        }

        private void GoHellWorld(int _StageId) { 
            StageSelectUI.stageMode  = StageSelectUI.StageMode.hell;
            References._GamerData.selectStageID = _StageId;
            LobbySceneLogic.Inst.bottomMenuUpperObject.ShowWorldUI();
        }

        private void GoHellWorld() {
            StageSelectUI.stageMode  = StageSelectUI.StageMode.hell;
            References._GamerData.selectStageID = 0;
            LobbySceneLogic.Inst.bottomMenuUpperObject.ShowWorldUI();
        }

        /// <summary>
        /// Opens the guardian view on the Skill tab with no guardian passed in.
        /// </summary>
        private void GoGuardianlist()
        {
            LobbySceneLogic.Inst.servantUpperObject.ShowGuardianView(null, GuardianSelectUI.TabType.Skill, 0);
        }

        /// <summary>
        /// Daily achievements are routed by table ID rather than by achievement type. IDs not
        /// listed open nothing.
        /// </summary>
        void GoPlayDaily() {
            switch (achievement.tableID) {
            case 1:
                GoNormalWorld();
                break;
            case 2:
                LobbySceneLogic.Inst.contentUpperObject.mPvPUpperUI.Show(null) ;
                LobbySceneLogic.Inst.contentUpperObject.mPvPUpperUI.mNomralPvP.Show();
                break;
            case 3:
                GoGuardianlist();
                break;
            case 4:
                GoHardWorld();
                break;
            case 5:
                LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.Show(ShopMainUI.ShopType.eShopType_Gacha);
                break;
            case 6:
                LobbySceneLogic.Inst.topMenuUpperObject.ShowTopMenuGoldUI();
                break;
            case 7:
                LobbySceneLogic.Inst.topMenuUpperObject.BuyTicket();
                break;
            case 8:
                // The guild dungeon opens only when the guild number is positive, the same check
                // IsGoDaily makes before this point.
                if(References._GamerData.myGuild.mNum > 0 )
                    LobbySceneLogic.Inst.contentUpperObject.mGuildContentUI.ShowGuildDungeon();
                break;
            case 11:
                LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.Show(ShopMainUI.ShopType.eShopType_Gacha);
                break;
            case 16:
                LobbySceneLogic.Inst.contentUpperObject.mBonusEventUI.Show();
                LobbySceneLogic.Inst.contentUpperObject.mMissionUI.Show();
                break;
            case 21:
            case 22:
            case 23:
                GoHellWorld();
                break;
            }
        }

        /// <summary>
        /// Table ID 8 is the only one with an extra requirement: the player's guild number must be
        /// above 0.
        /// </summary>
        bool IsGoDaily() 
        {
            if (achievement.tableID == 8) // guildDungeon
            {
                if (References._GamerData.myGuild.mNum <= 0) return false;
            }

            return true;
        }

        /// <summary>
        /// Handles a Daily claim. If CheckErrorMsg reports an error, it stops there. Otherwise it
        /// reloads achievements and server time from the user object and checks for a level-up with
        /// the new level and ticket count. It then stores payment, exp, level and mail before
        /// showing rewards and refreshing through End.
        /// </summary>
        void OnResponseGetDailyReward(Torvaria.Msg.ResultRequestServer _msg) {
			
            if(!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
                    return;

			JsonData userJson = _msg.data["user"];
            // Achievements are set here from the raw user object, whereas the Normal handler maps
            // the quest dictionary first.
            References._GamerData.SetAchievement(_msg.data["user"]);
            References._GamerData.nowTime = Double.Parse(_msg.data["now"].ToString());

            JsonData userTicket = userJson["ticket"];
            int level =  int.Parse(userJson["level"].ToString());
            int countTicket = int.Parse(userTicket["count"].ToString());

            // When ShowLevelUpDescUI returns true, the daily list is rebuilt.
            if(References._GamerData.ShowLevelUpDescUI(level, countTicket, null)) {
                LobbySceneLogic.Inst.achievementUpperObject.mAchievementListUI.SetDailyAchievementList();
            }

            References._GamerData.SetPayment(_msg);
            References._GamerData.NowTimePass( double.Parse( _msg.data["now"].ToJson()));

            // teamLevel is written only after the level-up check, so that check runs while
            // teamLevel still holds the previous value.
            References._GamerData.teamExp   = int.Parse(userJson["exp"].ToString());
            References._GamerData.teamLevel = level;

            References._GamerData.SetMails(_msg);
            ShowReward();
            End();
        }

        /// <summary>
        /// Handles a Normal claim. It updates time, then passes user.quest, mapped to a dictionary
        /// of ServerDataScheme.Normal, together with this cell's table ID to SetAchievement. After
        /// that it updates payment and inventory, shows the rewards and refreshes.
        /// </summary>
        void OnResponseGetNormalReward(Torvaria.Msg.ResultRequestServer _msg){

            if(!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
                return;
            
			JsonData userJson = _msg.data["user"];

            References._GamerData.NowTimePass( double.Parse( _msg.data["now"].ToJson()));
            Dictionary<string, ServerDataScheme.Normal> qdata = JsonMapper.ToObject<Dictionary<string, ServerDataScheme.Normal>>(userJson["quest"].ToJson());
			References._GamerData.SetAchievement(qdata, achievement.tableID);
            References._GamerData.nowTime = Double.Parse(_msg.data["now"].ToString());
            References._GamerData.SetPayment(_msg);
            References._GamerData.Inven.AddItem(_msg);
            ShowReward();
            End();
        }

        /// <summary>
        /// Handles Server and Access claims. On failure, the only extra feedback is a system
        /// message when the server reports the reward was already taken. On success it updates
        /// time, inventory, payment and event info, then shows mDatas.
        /// </summary>
        void OnResponseReward(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                if (_msg.result == Define.ServerResult.ERR_FAILED_ALREADY_REWARD)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$AlreadyAttend"));
                }
                return;
            }

            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            References._GamerData.Inven.AddItem(_msg);
            References._GamerData.SetPayment(_msg);
            References._GamerData.SetEventInfo(_msg);
            LobbySceneLogic.Inst.rewardInfoUI.Show(mDatas, StringTable.Get("$$AchievementReward"));
            End();
        }

        /// <summary>
        /// Common tail of every successful claim. It refreshes player info, lobby notices and open
        /// content, then the achievement list.
        /// </summary>
        void End() {
            LobbySceneLogic.Inst.UpdatePlayerInfo();
            LobbySceneLogic.Inst.ShowNotyifyServent();
            LobbySceneLogic.Inst.ShowOpenContent();           
            LobbySceneLogic.Inst.achievementUpperObject.mAchievementListUI.Refresh();
        }

        /// <summary>
        /// Binds a server-open event entry. Text comes from "server_name_" and "server_desc_" plus
        /// tableID, and rewards come from mServerOpenInfo.mRewardDatas keyed by tableID. The
        /// complete button shows only while a reward is claimable and LastAttend equals this
        /// tableID, so at most one entry shows it at a time.
        /// </summary>
        void SetServerAchievement(Achievement _Achievement)
        {
            LabelAchieveName.text = StringTable.Get("server_name_" +_Achievement.tableID);
            LabelAchieveDesc.text = StringTable.Get("server_desc_" +_Achievement.tableID);
            this.achievement = _Achievement;

            if (References._GamerData.GetAttendReward(References._GamerData.mServerOpenInfo))
            {
                int lastId = References._GamerData.LastAttend(References._GamerData.mServerOpenInfo);
                bool isComplete = (lastId == _Achievement.tableID) ? true : false;
                mCompleteBtn.SetActive(isComplete);
                mNoCompleteBtn.SetActive(!isComplete);
            }
            else
            {
                mCompleteBtn.SetActive(false);
                mNoCompleteBtn.SetActive(true);
            }
            SetLabel();
            // mDatas is kept for OnResponseReward. The array setter fills at most three slots and
            // hides the rest.
            mDatas = References._GamerData.mServerOpenInfo.mRewardDatas[_Achievement.tableID].ToArray();
            SetReward(mDatas);
            mRewardGrid.Reposition();
        }

        /// <summary>
        /// Same steps as SetServerAchievement, but using mAccessInfo and the "contact_name_" and
        /// "contact_desc_" string keys.
        /// </summary>
        void SetAccessAchievement(Achievement _Achievement)
        {            
            LabelAchieveName.text = StringTable.Get("contact_name_" + _Achievement.tableID);
            LabelAchieveDesc.text = StringTable.Get("contact_desc_" + _Achievement.tableID);
            this.achievement = _Achievement;
            
            if (References._GamerData.GetAttendReward(References._GamerData.mAccessInfo))
            {
                int lastId = References._GamerData.LastAttend(References._GamerData.mAccessInfo);
                bool isComplete = (lastId == _Achievement.tableID) ? true : false;
                mCompleteBtn.SetActive(isComplete);
                mNoCompleteBtn.SetActive(!isComplete);
            }
            else
            {
                mCompleteBtn.SetActive(false);
                mNoCompleteBtn.SetActive(true);
            }
            
            SetLabel();
            mDatas = References._GamerData.mAccessInfo.mRewardDatas[_Achievement.tableID].ToArray();
            SetReward(mDatas);
            mRewardGrid.Reposition();
           
        }

        /// <summary>
        /// All three SetReward overloads fill up to three slots in order, then hide every slot from
        /// the data count onward. Two rewards fill slots 0 and 1 and hide slot 2. Five rewards fill
        /// slots 0 to 2.
        /// </summary>
        void SetReward(System.Xml.XmlNode _node)
        {
            var Datas = EventXmls.GetRewards(_node);
            for (int i = 0; i < Datas.Length; ++i)
            {
                if (i >= 3) break;
                mItemReward[i].Init(Datas[i]);
            }
            for (int i = Datas.Length; i < mItemReward.Length; ++i)
            {
                mItemReward[i].gameObject.SetActive(false);
            }
        }

        void SetReward(AttendUI.AttendRewardData[] _Datas)
        {           
            for (int i = 0; i < _Datas.Length; ++i)
            {
                if (i >= 3) break;
                mItemReward[i].Init(_Datas[i]);
            }
            for (int i = _Datas.Length; i < mItemReward.Length; ++i)
            {
                mItemReward[i].gameObject.SetActive(false);
            }
        }

        void SetReward(Fensanix.ABDR.TableData _Td)
        {            
            var Datas = GetReward(_Td);

            for (int i = 0; i < Datas.Length; ++i)
            {
                if (i >= 3) break;
                mItemReward[i].Init(Datas[i]);
            }
            for (int i = Datas.Length; i < mItemReward.Length; ++i)
            {
                mItemReward[i].gameObject.SetActive(false);
            }
        }

        AttendUI.AttendRewardData[] GetReward(Torvaria.Msg.ResultRequestServer _msg)
        {
            ServerDataScheme.EventData eventData = new ServerDataScheme.EventData();
            System.Xml.XmlNode node = null;
            if (_msg.data["user"].Keys.Contains("event_n_server"))
            {
                eventData = JsonMapper.ToObject<ServerDataScheme.EventData>(_msg.data["user"]["event_n_server"].ToJson());                
            }
            else if (_msg.data["user"].Keys.Contains("event_n_serial"))
            {
                eventData = JsonMapper.ToObject<ServerDataScheme.EventData>(_msg.data["user"]["event_n_serial"].ToJson());
            }
            return EventXmls.GetRewards(node);
        }

        /// <summary>
        /// Maps a server-open event table row to three fixed slots: gold, crystal, and an item with
        /// its count. Zero amounts are not filtered out here.
        /// </summary>
        AttendUI.AttendRewardData[] GetReward(Fensanix.ABDR.TableData _Td)
        {
            int gold = _Td.GetValueInt(ServerOpenEventTableKey.gold);
            int crystal = _Td.GetValueInt(ServerOpenEventTableKey.cash);
            int item = _Td.GetValueInt(ServerOpenEventTableKey.item);
            int itemCount = _Td.GetValueInt(ServerOpenEventTableKey.item_count);
            AttendUI.AttendRewardData[] Datas = new AttendUI.AttendRewardData[3];
            Datas[0] = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Gold, 0, gold);
            Datas[1] = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Crystal, 0, crystal);
            Datas[2] = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Item, item, itemCount);            
            return Datas;
        }
    }
}
