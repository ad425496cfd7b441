/*
 * Drives a stage detail panel for two kinds of stage: normal stages, read from the stage table,
 * and guild dungeon stages, read from the guild stage table and the player's guild dungeon area
 * data. A Show overload records the stage id and type, and for guild stages also the area and
 * collection data. OnShow then rebuilds the panel: enemy icons, reward icons, and then either the
 * star, raid and hard-mode controls or the guild timer and point labels. Click handlers check
 * tickets, stars, entry counts and guild state, showing a message and stopping at each failed
 * check; otherwise they send a network request whose callback stores the returned stage data and
 * loads the stage's scene. Consecutive play is a flag on the shared gamer data that makes OnShow
 * start the next normal stage after a short delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

using Fensanix;
using static Fensanix.ANewGDR;
using LitJson;
using Torvaria.Net;

namespace Torvaria
{
    /// <summary>
    /// Panel shown from stage selection; it reads and writes shared state on References._GamerData,
    /// such as the selected stage, party, guild area and consecutive-play flag.
    /// </summary>
    public class StageInfoPanelUI:  BaseSceneUI
    {        
        //---------------프리팹-----------------------
        public RaidEndUI mRaidEndUI;
        public CleanUpInfoMsgUI mCleanUpInfoMsgUI;
        /// <summary>
        /// Star objects in display order; SetStar turns on the first StarCount of them, so the
        /// array needs at least as many entries as the highest star count.
        /// </summary>
        public GameObject[] mStars;

        //--------------정보---------------------
        public UILabel mStageName = null;      //스테이지이름
        public UILabel mStageDesc = null;   // 설명
        public UILabel mTicketCount = null;    //티켓 갯수
        public UILabel mRaidTicketCount = null;
        public UILabel mEnterCount = null;    //입장 횟수
        public UILabel mResetCashCount = null;    //리셋 비용
        public UILabel mResetCount = null;       // 리셋 갯수
        public UITexture mAreaBackImg = null;   //이미지

        //-------------보상 아이템----------------
        public GameObject mItem = null;
        public UIGrid mItemGrid = null;
        public UIScrollView mItemView = null;              // 아이템 가로 스크롤 뷰 

        //---------------적--------------

        public GameObject mEnemy = null;
        public UITable mEnemyGrid = null;
        

        //---------------소탕----------------
        public GameObject mRaidTicketImg = null;
        public GameObject SotangBtn1 = null;
        public GameObject SotangBtn2 = null;

        //---------------연속-----------------
        public GameObject mConsecutivelyBtn = null;

        //---------------리셋-----------------
        public GameObject mResetBtn = null;

        //---------------게임시작----------
        public GameObject mGameStartBtn = null;


        //------------------길드 정보--------------
        public UILabel mGuildReEnterTime = null;
        public UILabel mCollectionDesc = null;
        public GuildCollectionSlot mGuildCollectionSlot = null;          //길드 재화 이미지

        public GameObject mGeneralInfo = null;
        public GameObject mGuildInfo = null;
        public GameObject mActiveBtn = null;

        //-----------------라벨-----------------
        public UILabel mGetItemLabel =null ;
        public UILabel mLeafLabel = null;
        public UILabel mSotangLabel = null     ;
        public UILabel mStageInfoLabel = null  ;
        public UILabel mEnterCountLabel =null  ;
        public UILabel mEnemyInfoLabel = null  ;
        /// <summary>
        /// Button captions filled by SetLabel by fixed index 0 to 5, so the array needs at least
        /// six entries in that order.
        /// </summary>
        public UILabel[] mBtnLabels;
        public UILabel mRewardLabel = null  ;


        //--------------길드 라벨----------------
        public UILabel mGuildGold;
        public UILabel mGuildPoint;
        public UILabel mGuildShopPoint;

        public UILabel mMyGuildPoint;
        public UILabel mMyGuildPointLabel;
        

        public bool IsSubStage = false; 

        /// <summary>
        /// Reward icon pool; SetItem reuses existing entries before creating new ones, and Clear
        /// destroys and empties the pool.
        /// </summary>
        private List<GameObject> mItemIcons = new List<GameObject>();
        /// <summary>
        /// Enemy icon pool, reused and cleared the same way as the reward icons.
        /// </summary>
        private List<GameObject> mEnemyIcons = new List<GameObject>();

        /// <summary>
        /// Remaining hard-mode entries for this stage, reloaded from StageData each time a
        /// hard-mode check runs.
        /// </summary>
        private int  mStageEnterCount = 0;                         //어려움 스테이지를 클리어 했을 때 입장 가능 횟수

        private int  mStageId = 0;
        private GameObject mStageInfoGameObject = null;       // 스테이지 인포 게임 오브젝트
        /// <summary>
        /// Hard-mode clear record for this stage; set only when the panel refreshes in hard mode,
        /// and OnClickHardStageCountReset does nothing while it is null.
        /// </summary>
        private Stage.Clear mClearStage = null;                    //난이도 스테이지 

        private StageSelectUI.StageType mType;      //스테이지 종류
        /// <summary>
        /// Table row for the current stage; SetItem fills it from either the stage table or the
        /// guild stage table, depending on mType.
        /// </summary>
        private Fensanix.ANewGDR.AData CurStageTable = null;

        //---------------길드던전--------------
        GuildDungeonUI.GuilDungeonCollectionData mData;
        /// <summary>
        /// Guild dungeon area for the selected world; guild-only code reads it for entry state,
        /// timers and activation costs.
        /// </summary>
        GuildDungeonUI.GuilDungeonData mAreaData;
        /// <summary>
        /// Slot that opened this panel for a guild stage; it is re-initialised after a successful
        /// area activation.
        /// </summary>
        StageSlot mGuildStageSlot = null;

        /// <summary>
        /// Entry point for normal stages; stores the id and type that the panel-building code
        /// reached from OnShow reads.
        /// </summary>
        public void Show(int _StageId, StageSelectUI.StageType _Type)
        {
	       mStageId = _StageId;	
            mType = _Type;
            Show(null);
        }
        /// <summary>
        /// Entry point for guild stages. World ids are 1-based here: world 1 maps to mGDDatas[0].
        /// The world number and area id are written to the shared gamer data before showing,
        /// because the guild begin request and the slot refresh read them back from there.
        /// </summary>
        public void Show(int _StageId,int _WorldId, StageSelectUI.StageType _Type, StageSlot _Slot)
        {
            mStageId = _StageId;
            mType = _Type;
            mGuildStageSlot = _Slot;

            int WorldId = _WorldId;
            References._GamerData.worldNum = WorldId;

            mAreaData = References._GamerData.mGDDatas[WorldId - 1];
            mData = mAreaData.GetGuildDungeonCollectionData(mStageId);
            References._GamerData.selectGuildAreaID = mAreaData.mID;
            Show(null);
        }
        /// <summary>
        /// Opens the top menu with Hide as its close action, builds the panel, and then, if
        /// consecutive play is on and the player can still enter, starts the next normal stage
        /// after 1.2 seconds. IsNormalGame can itself clear the consecutive flag and go back when
        /// tickets or hard entries run out.
        /// </summary>
        protected override void OnShow(object _param)
        {
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);
            SetPenal();
            if (References._GamerData.IsConsecutivelyStage && IsNormalGame())
            {
                StartCoroutine(TimePlayMainGame(1.2f));
            }
        }
        /// <summary>
        /// Order matters: SetItem loads CurStageTable, and the normal branch reads need_enter_point
        /// from it right after. Enemy and item icons are built for both stage types before the
        /// type-specific controls.
        /// </summary>
        private void SetPenal()
        {
            SetEnemy();
            SetItem();
            mGameStartBtn.SetActive(true);
            if (mType == StageSelectUI.StageType.normal)
            {
                SetInfo(true);
                SetRefreshHardStageCount();
                // Displays the entry cost in tickets for one normal run.
                mTicketCount.text = CurStageTable.GetValueInt(StageTableKey.need_enter_point).ToString();
            }
            else
            {
                SetInfo(false);
                SetGuildInfo();
            }
            SetLabel();
        }

        /// <summary>
        /// Refreshes the guild side: entry counts and rewards, the re-entry countdown, a
        /// once-per-second timer that keeps the countdown current, and the start/activate buttons.
        /// </summary>
        private void SetGuildInfo()
        {
            SetRefreshGuildStageCount();
            SetTime();
            // The coroutine loops until stopped; StopConsecutively stops it through
            // StopAllCoroutines.
            StartCoroutine(onGachaTimer());
            SetBtn();

            mMyGuildPointLabel.text = StringTable.Get("$$Guild") + StringTable.Get("$$Point") + ":";
            mMyGuildPoint.text = References._GamerData.myGuild.mPoint.ToString();
        }

        /// <summary>
        /// Exactly one of the general and guild info groups is visible at a time.
        /// </summary>
        private void SetInfo(bool _IsGeneral)
        {
            mGeneralInfo.SetActive(_IsGeneral);
            mGuildInfo.SetActive(!_IsGeneral);
        }
        /// <summary>
        /// Contents info row 25 supplies the guild dungeon entry limit. The label shows remaining
        /// over limit: with limit 3 and one entry used it reads "2/3".
        /// </summary>
        public void SetRefreshGuildStageCount()
        {
            AData gcrd = GameDataRepository.Inst.GetContentsInfoTableData(25);
            int EnterCount = gcrd.GetValueInt(ContentsInfoTableKey.enter_limit);

            mEnterCount.text = (EnterCount - mAreaData.mEnterCount).ToString() + "/" + EnterCount.ToString();

            GuildDungeonUI.CollectionItem item = mData.mCollection;
            // Shows the collection item with its current and maximum counts.
            mGuildCollectionSlot.SetData(item.mID, item.mMaxCount, item.mCount, 0, false);

            AData data = GameDataRepository.Inst.GetItemTableData(item.mID);
            // Builds the item name, then a colored remaining amount, then the guild text. The
            // amount is clamped at zero: max 10 with count 12 shows 0, not -2.
            mCollectionDesc.text = string.Concat(
                StringTable.GetItemText(item.mID, ItemTableKey.name_str, data), " [409fff]",
                item.mMaxCount - item.mCount <=0 ? 0: item.mMaxCount - item.mCount,
                "[FFFFFF] ", StringTable.Get("$$GuildItemMent"));

            // Per-stage guild rewards, formatted with thousands separators, so 12000 shows as
            // 12,000.
            AData gsd = GameDataRepository.Inst.GetGuildStageTableData(mStageId);
            int gold = gsd.GetValueInt(GuildStageTabelKey.gold);
            int GuildPoint = gsd.GetValueInt(GuildStageTabelKey.Guild_Point);
            int ShopPoint = gsd.GetValueInt(GuildStageTabelKey.Shop_Point);

            mGuildPoint.text = String.Format("{0:N0}", GuildPoint);
            mGuildGold.text = String.Format("{0:N0}", gold);
            mGuildShopPoint.text = String.Format("{0:N0}",ShopPoint);
        }

        /// <summary>
        /// Refreshes the re-entry countdown every second; it has no exit condition of its own.
        /// </summary>
        private IEnumerator onGachaTimer()
        {

            while (true)
            {
                yield return new WaitForSeconds(1f);
                SetTime();
            }

        }
   

        /// <summary>
        /// When the area can be entered, the countdown text is blanked. Otherwise mEnterTime is
        /// treated as seconds and split into units: 3725 gives hour 1, leaving 125, which gives min
        /// 2 and sec 5, and the label ends in "(02 : 05)".
        /// </summary>
        private void SetTime()
        {
            if (mAreaData.IsEnter)
            {
                mGuildReEnterTime.text = string.Empty;
                StopCoroutine(onGachaTimer());
            }
            else
            {
                int time = mAreaData.mEnterTime;
                int hour = time / 60 / 60;
                time = time - (hour * 60 * 60);
                int min = time / 60;
                time = time - (min * 60);
                int sec = time;

                mGuildReEnterTime.text = StringTable.Get("$$GuildDungeonWait") + "("+ min.ToString("00") +" : " + sec.ToString("00") + ")";
            }
        }


        /// <summary>
        /// Rebuilds the normal-stage controls. All raid and consecutive buttons are hidden first,
        /// then turned on by rule. With no clear record, or in hell mode, all of them show.
        /// Otherwise the two Sotang buttons show below 3 stars and the consecutive button below 2
        /// stars, so a 2-star clear shows the Sotang buttons but hides the consecutive one.
        /// </summary>
        public void SetRefreshHardStageCount()
        {

            mResetBtn.SetActive(false);
            SotangBtn1.SetActive(false);
            SotangBtn2.SetActive(false);
            mConsecutivelyBtn.SetActive(false);

            Stage.Clear stageData = References._GamerData.StageData.GetStageInfo(mStageId);

            if (stageData == null)
            {
                SotangBtn1.SetActive(true);
                SotangBtn2.SetActive(true);
                mConsecutivelyBtn.SetActive(true);
            }
            else
            {
                if (StageSelectUI.stageMode == StageSelectUI.StageMode.hell)
                {
                    SotangBtn1.SetActive(true);
                    SotangBtn2.SetActive(true);
                    mConsecutivelyBtn.SetActive(true);
                }
                else
                {
                    SotangBtn1.SetActive( stageData.StarCount < 3);
                    SotangBtn2.SetActive(  stageData.StarCount < 3);
                    mConsecutivelyBtn.SetActive( stageData.StarCount < 2);
                }
            }

            SetStar(stageData);

            // Entries are unlimited unless hard mode replaces this text with a count below.
            mEnterCount.text = StringTable.Get("$$NeverLimit");
            if (StageSelectUI.stageMode == StageSelectUI.StageMode.hard)
            {
                // Hard mode shows remaining entries over the VIP maximum, such as "0/3", and
                // caches the clear record used by the reset handler.
                int MaxHardModeCount = References._GamerData.mVip.mResetCount.mHardMax; //최대 클리어 갯수
                mStageEnterCount = References._GamerData.StageData.GetHardStageCount( mStageId);
                mClearStage = References._GamerData.StageData.GetClearHardStage(mStageId);
                mEnterCount.text = mStageEnterCount + "/" + MaxHardModeCount;
                // Out of entries: the reset button appears only while the VIP hard-mode reset
                // allowance is above zero, and the raid and consecutive buttons are all turned on.
                if (mStageEnterCount <= 0)
                {
                    int resetcount = References._GamerData.mVip.mResetCount.mHardMode;
                    if (resetcount > 0)
                    {
                        int[] cash = RefillCostTable.GetRefillCostTableData(RefillCostTable.typeId.hardReset, mClearStage.RefreshCount);
                        mResetBtn.SetActive(true);
                    }
                    else
                    {
                        mResetBtn.SetActive(false);
                    }

                    SotangBtn1.SetActive(true);
                    SotangBtn2.SetActive(true);
                    mConsecutivelyBtn.SetActive(true);
                }
            }
        }
        /// <summary>
        /// Hides every star, then shows one per earned star; a null record leaves all stars hidden.
        /// </summary>
        private void SetStar(Stage.Clear _StageData)
        {
            for (int i = 0; i < mStars.Length; i++)
            {
                mStars[i].SetActive(false);
            }
            if (_StageData != null)
            {
                for (int i = 0; i < _StageData.StarCount; i++)
                {
                    mStars[i].SetActive(true);
                }
            }
        }
        /// <summary>
        /// Fills the static captions from the string table each time the panel is shown.
        /// </summary>
        private void SetLabel()
        {
            mGetItemLabel.text = StringTable.Get("$$Drop_Sample");
            mLeafLabel.text = StringTable.Get("$$EnterTicketNeeded");
            mSotangLabel.text = StringTable.Get("$$Raid");
            mEnterCountLabel.text = StringTable.Get("$$EnterCount");
            mEnemyInfoLabel.text =  StringTable.Get("$$StageMonsters");
            mBtnLabels[0].text = StringTable.Get("$$Raid")+" X1";
            mBtnLabels[1].text = StringTable.Get("$$Raid") + " X3";
            mBtnLabels[2].text = StringTable.Get("$$GameEnter");
            mBtnLabels[3].text = StringTable.Get("$$ResetCount");
            mBtnLabels[4].text = StringTable.Get("$$ConsecutiveBattle");
            mBtnLabels[5].text = StringTable.Get("$$Active");
            mRewardLabel.text = StringTable.Get("$$RewardList");
        }

        /// <summary>
        /// Hides the top menu.
        /// </summary>
        public void CloseUI()
        {
            LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
        }

        /// <summary>
        /// Icon pools are destroyed on hide. Clear empties both lists, so calling it again from
        /// Hide and from OnHide finds nothing left to destroy.
        /// </summary>
        protected override void OnHide()
        {
            Clear();
        }
        public override void Hide()
        {
            Clear();
            base.Hide();
        }

        /// <summary>
        /// Destroys both icon pools.
        /// </summary>
        private void Clear()
        {
            ClearIcon();
            ClearEmeny();
        }

        private void ClearIcon()
        {
            foreach (GameObject icon in mItemIcons)
            {
                Destroy(icon);
            }
            mItemIcons.Clear();

        }
        private void ClearEmeny()
        {
            foreach (GameObject icon in mEnemyIcons)
            {
                Destroy(icon);
            }
            mEnemyIcons.Clear();
        }
       
        /// <summary>
        /// Creates a reward icon under the grid, initialises it with the item table id, and adds it
        /// to the pool so it is reused or destroyed later.
        /// </summary>
        private void AddItemIcon(int _tableid, Transform _slot)
        {
            GameObject slotItem = Fensanix.Util.InstantiatePrefab(mItem, _slot);
            slotItem.SetActive(true);
            slotItem.GetComponent<ShopItemSlot>().InitData(_tableid, 0, false);
            mItemIcons.Add(slotItem);
        }

        /// <summary>
        /// Creates an enemy icon; non-boss icons are scaled to 0.8 so the boss stands out.
        /// </summary>
        private void AddEnemyIcon(int _tableid, Transform _slot, bool _boss)
        {
            GameObject enemy = Fensanix.Util.InstantiatePrefab(mEnemy, _slot);
            enemy.SetActive(true);
            enemy.GetComponent<ServantSlotUI>().InitToBoss(_tableid, _boss);
            if (!_boss)
            {
                enemy.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            }
            mEnemyIcons.Add(enemy);
        }

        /// <summary>
        /// Fills reward icons from numbered table columns such as drop_item_id_1, skipping ids of
        /// 0. Existing pool entries are reused in order and extra ones are created. Entries from
        /// RewardCount onward are then hidden: for ids [101, 0, 205] the count is 2, slots 0 and 1
        /// are filled, and any third pooled icon is hidden.
        /// </summary>
        private void SetItem()
        {
            // Re-enables pooled icons that an earlier show may have hidden, before they are
            // reassigned.
            for (int i = 0; i < mItemIcons.Count; i++)
            {
                mItemIcons[i].SetActive(true);
            }
            
            if (mType == StageSelectUI.StageType.normal)
            {
                CurStageTable = GameDataRepository.Inst.GetStageTableData(mStageId);

                mStageName.text = StringTable.GetStageText(mStageId, StageTableKey.statge_name_str, CurStageTable);
                mStageDesc.text = StringTable.GetStageText(mStageId, StageTableKey.stage_desc_str, CurStageTable);

                // The raid ticket display exists only for normal stages; the guild branch hides
                // it.
                SetCleanUpTicket();

                int RewardCount = 0;
                // First pass only counts non-zero ids, so the hide loop below knows where the
                // visible icons end.
                for (int i = 0; i < StageTableKey.count_drop_item; i++)
                {
                    int tableID = CurStageTable.GetValueInt(StageTableKey.drop_item_id + "_" + (i + 1).ToString());
                    if (tableID == 0)
                    {
                        continue;
                    }
                    RewardCount++;
                }

                int slot = 0;
                for (int i = 0; i < StageTableKey.count_drop_item; i++)
                {
                    int tableID = CurStageTable.GetValueInt(StageTableKey.drop_item_id + "_" + (i + 1).ToString());
                    if (tableID == 0)
                    {
                        continue;
                    }
                    if (slot + 1 > mItemIcons.Count)
                    {
                        AddItemIcon(tableID, mItemGrid.transform);
                    }
                    else
                    {
                        mItemIcons[slot].GetComponent<ShopItemSlot>().InitData(tableID, 0, false);
                    }
                    slot++;
                }
                for (int i = RewardCount; i < mItemIcons.Count; i++)
                {
                    mItemIcons[i].SetActive(false);
                }
            }
            else
            {
                // Guild stages use the guild table's Clear_item_id columns, with the same count,
                // fill and hide passes.
                CurStageTable = GameDataRepository.Inst.GetGuildStageTableData(mStageId);

                mStageName.text = StringTable.GetGuildStageText(mStageId, GuildStageTabelKey.name, CurStageTable);
                mStageDesc.text = StringTable.GetGuildStageText(mStageId, GuildStageTabelKey.stage_desc_str, CurStageTable);

                mRaidTicketImg.SetActive(false);

                int RewardCount = 0;
                for (int i = 0; i < GuildStageTabelKey.Clear_Item_Count; i++)
                {
                    int tableID = CurStageTable.GetValueInt(GuildStageTabelKey.Clear_item_id + "_" + (i + 1).ToString());
                    if (tableID == 0)
                    {
                        continue;
                    }
                    RewardCount++;
                }

                int slot = 0;
                for (int i = 0; i < GuildStageTabelKey.Clear_Item_Count; i++)
                {
                    int tableID = CurStageTable.GetValueInt(GuildStageTabelKey.Clear_item_id + "_" + (i + 1).ToString());
                    if (tableID == 0)
                    {
                        continue;
                    }
                    if (slot + 1 > mItemIcons.Count)
                    {
                        AddItemIcon(tableID, mItemGrid.transform);
                    }
                    else
                    {
                        mItemIcons[slot].GetComponent<ShopItemSlot>().InitData(tableID, 0, false);
                    }
                    slot++;
                }
                for (int i = RewardCount; i < mItemIcons.Count; i++)
                {
                    mItemIcons[i].SetActive(false);
                }
            }

                // Re-lays out the grid and scrolls the view back to its start after icons are
                // added or hidden.
                mItemGrid.Reposition();
            mItemView.ResetPosition();
        }

        /// <summary>
        /// Shows how many ItemTable.PassTicket items the player holds; a missing inventory entry
        /// counts as 0, shown as "x0".
        /// </summary>
        public void SetCleanUpTicket()
        {
            mRaidTicketImg.SetActive(true);
            Inventory.Item item = References._GamerData.Inven.InInven(ItemTable.PassTicket);
            int stackCount = item == null ? 0 : item.stackCount;
            mRaidTicketCount.text = "x" + stackCount.ToString();
        }

        /// <summary>
        /// Shows up to six monsters, taken from the end of the first icon list for this stage. The
        /// last entry is marked as the boss. With 8 entries, MonsterCount is 6 and i runs from 7
        /// down to 2, with index 7 as boss; with 3 entries, all three show.
        /// </summary>
        private void SetEnemy()
        {
            for (int i = 0; i < mEnemyIcons.Count; i++)
            {
                mEnemyIcons[i].SetActive(true);
            }

            int MonsterCount = 0;
            var monsters = SpawnInfo.GetMobTableIDsByIcon(mStageId)[0] as ArrayList;

            // Ends as the smaller of the list length and 6.
            for (int icount = 0; icount < monsters.Count; icount++)
            {
                MonsterCount++;
                if (MonsterCount >= 6)
                    break;
            }
            
            int Icount = 0;
            for (int i = monsters.Count - 1; i >= monsters.Count - MonsterCount; i--)
            {
                int id = (int)monsters[i];
                bool IsBoss = false;
                if (i == monsters.Count - 1) //보스 체크
                    IsBoss = true;

                // A 0 id is skipped without taking a pool slot, so Icount only advances for shown
                // enemies.
                if (id == 0)
                {
                    continue;
                }

                if (MonsterCount > mEnemyIcons.Count)
                {
                    AddEnemyIcon(id, mEnemyGrid.transform, IsBoss);
                }
                else
                {
                    mEnemyIcons[Icount].GetComponent<ServantSlotUI>().InitToBoss(id, IsBoss);
                }
                Icount++;
            }

            // Hides pooled enemy icons past the shown count.
            for (int i = MonsterCount; i < mEnemyIcons.Count; i++)
            {
                mEnemyIcons[i].SetActive(false);
            }
            mEnemyGrid.Reposition();
        }

        /// <summary>
        /// Callback for "not enough tickets" messages; opens the ticket purchase flow on the top
        /// menu.
        /// </summary>
        public void BuyTicket(params object[] _params)
        {
            LobbySceneLogic.Inst.topMenuUpperObject.BuyTicket();
        }

        /// <summary>
        /// Opens the raid info message with the player's CleanTicket count (0 if none), the stage
        /// id and the raid end panel.
        /// </summary>
        public void OnClickCleanUp()
        {

            AttendUI.AttendRewardData[] datas = new AttendUI.AttendRewardData[1];

            Inventory.Item item = References._GamerData.Inven.InInven(Define.Value.CleanTicket);
            int stackCount = item == null ? 0 : item.stackCount;

            datas[0] = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Item,Define.Value.CleanTicket, stackCount);
            mCleanUpInfoMsgUI.Show(datas, StringTable.Get("$$RaidQuestion"), mStageId, mRaidEndUI);
        }
        /// <summary>
        /// Raid once.
        /// </summary>
        public void OnClickCleanUpOne()
        {
            OnClickRaidGame(1, mStageId);
        }
        /// <summary>
        /// Raid three times.
        /// </summary>
        public void OnClickCleanUpThere()
        {
            OnClickRaidGame(3, mStageId);
        }
        /// <summary>
        /// Gives the reason raiding is unavailable, checked in order: hell mode is silent, then
        /// sub-stage, then missing clear or fewer than 3 stars, then no hard-mode entries left.
        /// </summary>
        public void OnClickNonCleanUp()
        {
            if (StageSelectUI.stageMode == StageSelectUI.StageMode.hell)
            {
                return;
            }
            if (References._GamerData.IsSubStage)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$No_Auto"));
                return;
            }
            Stage.Clear stage = References._GamerData.StageData.GetStageInfo(mStageId);
            if (stage == null)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$Need_3Star"));
                return;
            }
            if (stage.StarCount < 3)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$Need_3Star"));
                return;
            }
            if (StageSelectUI.stageMode == StageSelectUI.StageMode.hard)
            {

                mStageEnterCount = References._GamerData.StageData.GetHardStageCount(mStageId);
                if (mStageEnterCount <= 0)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$NonCount"));
                    return;
                }
            }
        }

        /// <summary>
        /// Checks raid preconditions in order and opens the raid end panel with the count only if
        /// all pass. Stages at or above Stage.hardModeIndex also need at least count entries left.
        /// Tickets must cover count times need_enter_point: with a cost of 6 and a count of 3, at
        /// least 18 are needed.
        /// </summary>
        private void OnClickRaidGame(int count, int _StageId)
        {

            Inventory.Item i = References._GamerData.Inven.InInven(Define.Value.CleanTicket);
            int stackCount = i == null ? 0 : i.stackCount;
            AData stageData = GameDataRepository.Inst.GetStageTableData(_StageId);

            Stage.Clear stage = References._GamerData.StageData.GetStageInfo(_StageId);

            if (_StageId >= Stage.hardModeIndex && stage != null && stage.Count < count)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NonCount"));
                return;
            }
            if (stage == null)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NoStageRaid"));
                return;
            }

            // Needs at least one CleanTicket per raid.
            if (stackCount <= 0 || stackCount < count)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NoRaidTicket"));
                return;
            }
            if (References._GamerData.ticket < count * stageData.GetValueInt(StageTableKey.need_enter_point))
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NoLeaf"), BuyTicket);
                return;
            }

            mRaidEndUI.Show(count);
        }

        /// <summary>
        /// Start button. Normal stages use party 1 after the ticket and hard-mode checks. Guild
        /// stages must not be cleared, must be enterable, and must have entries left against the
        /// row 25 limit before party 25 is used.
        /// </summary>
        public void OnClickPartySelect()
        {
            if (mType == StageSelectUI.StageType.normal)
            {
                if (!IsNormalGame())
                {
                    return;
                }
                PartySettingInfoUI.NonPartyPlay(1, NoramlStagePartySelect);
            }
            else
            {
                if (mData.IsClearStage)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildDunGeonClear"));
                    return;
                }

                if (!mAreaData.IsEnter)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildDungeonOterEnter"));
                    return;
                }

                AData gcrd = GameDataRepository.Inst.GetContentsInfoTableData(25);
                int EnterCount = gcrd.GetValueInt(ContentsInfoTableKey.enter_limit);
                if (EnterCount - References._GamerData.mGDCount.count <= 0)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$NonCount"));
                    return;
                }
                PartySettingInfoUI.NonPartyPlay(25, GuildStagePartySelect);
            }
        }

        /// <summary>
        /// Returns whether a normal stage can start, showing a message on each failure. Running out
        /// of tickets or hard entries also ends consecutive play, hides the top menu if consecutive
        /// play was on, and calls SetBack. A missing table row just returns false.
        /// </summary>
        public bool IsNormalGame()
        {
            AData STGData = GameDataRepository.Inst.GetStageTableData(mStageId);

            if (STGData == null)
            {
                return false;
            }

            int requestTicket = STGData.GetValueInt(StageTableKey.need_enter_point);

            if (References._GamerData.ticket < requestTicket)
            {
                LobbySceneLogic.Inst.sysMsgUI.Show(StringTable.Get("$$NoLeaf"), BuyTicket);
                if (References._GamerData.IsConsecutivelyStage)
                {
                    LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
                }
                References._GamerData.IsConsecutivelyStage = false;
                LobbySceneLogic.Inst.SetBack();
                return false;
            }

            if (StageSelectUI.stageMode == StageSelectUI.StageMode.hard)
            {

                // A hard stage id minus Stage.hardModeIndex gives its normal counterpart, which
                // must have a clear record first.
                Stage.Clear preStageData = References._GamerData.StageData.GetStageInfo(mStageId - Stage.hardModeIndex);
                if (preStageData == null)  //이전 스테이지가 클리어 됐는지 체크
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$ClearNormalStage"));
                    return false;
                }

                int EnterCount = References._GamerData.StageData.GetHardStageCount(mStageId);
                if (EnterCount <= 0)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$NonCount"));
                    if (References._GamerData.IsConsecutivelyStage)
                    {
                        LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
                    }
                    References._GamerData.IsConsecutivelyStage = false;
                    LobbySceneLogic.Inst.SetBack();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Rechecks entry, records party 1 and the stage as the shared selection, then sends the
        /// begin request. It is used both by the party prompt and by consecutive play.
        /// </summary>
        public void NoramlStagePartySelect()
        {
            if (!IsNormalGame())
            {
                return;
            }
            References._GamerData.selectPartyID = 1;
            References._GamerData.selectStageID = mStageId;
            RequestNormalBegin();
        }

        /// <summary>
        /// Sends the non-zero table ids from the selected party with the begin request.
        /// </summary>
        private void RequestNormalBegin()
        {

            List<int> items = new List<int>();
            foreach (int ci in References._GamerData.GetPartyTableIDs(References._GamerData.selectPartyID))
            {
                if (ci != 0)
                {
                    items.Add(ci);
                }
            }
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Stage.Begin(mStageId, items),
            OnResponseNormalBegin);
        }

        /// <summary>
        /// Begin request for a guild stage, built from the guild number, selected area and selected
        /// stage stored in the shared gamer data.
        /// </summary>
        private void RequestGuildBegin()
        {
            NetworkProcessor.Inst.Request(new Net.Request.Guild.GuildDungeon.begin(References._GamerData.myGuild.mNum, References._GamerData.selectGuildAreaID, References._GamerData.selectStageID),
            OnResponseGuildBegin);
        }

        /// <summary>
        /// On error, a player already inside reopens the dungeon UI and hides this panel; leaving
        /// the guild resets the guild number to 0 and hides all top UI. On success it reads the
        /// first stage entry of the selected area for the uuid, drop items and guild points,
        /// updates the entry count when the server sends it, then loads the scene.
        /// </summary>
        private void OnResponseGuildBegin(Msg.ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                if (_msg.result == Define.ServerResult.ERR_FAILED_GUILD_PLAYER_EXIST)
                {
                    LobbySceneLogic.Inst.contentUpperObject.mGuildContentUI.mGuildDungeonUI.OnShow();
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildDungeonOterEnter"));
                    Hide();
                }
                if (_msg.result == Define.ServerResult.ERR_FAILED_GUILD_NOT_JOIN)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildError_AlreadyOut"));
                    References._GamerData.myGuild.mNum = 0;
                    LobbySceneLogic.Inst.topMenuUpperObject.AllHideUI();
                }
                return;
            }
            int AreaID = References._GamerData.selectGuildAreaID;
            References._GamerData.selectGuildStageuuID = _msg.data["guilds"]["dungeons"][AreaID.ToString()]["stage"][0]["uuid"].ToString();

            List<int> items = JsonMapper.ToObject<List<int>>(
                _msg.data["guilds"]["dungeons"][AreaID.ToString()]["stage"][0]["items"].ToJson());

            References._GamerData.StageData.BeginStage.GuildPoint = int.Parse(_msg.data["guilds"]["dungeons"][AreaID.ToString()]["stage"][0]["g_point"].ToJson());

            References._GamerData.StageData.BeginStage.SetDropItems(items.ToArray());

            if (_msg.data["guilds"].Keys.Contains("joins_dungeon"))
            {
                References._GamerData.mGDCount = JsonMapper.ToObject<ServerDataScheme.GuildDungeonDataCount>(_msg.data["guilds"]["joins_dungeon"].ToJson());
            }

            StartGuildDungeon();
        }

        /// <summary>
        /// Loads the scene named by the guild stage row's SceneFile value.
        /// </summary>
        private void StartGuildDungeon()
        {
            AData data = GameDataRepository.Inst.GetGuildStageTableData(References._GamerData.selectStageID);
            Fensanix.Util.CheckCondition(data != null);
            string LevelName = data.GetValue(StageTableKey.SceneFile);
            References.Inst.sceneMgr.LoadLevel(LevelName);
        }

        /// <summary>
        /// Handles a successful normal begin: syncs server time and the hot-time flag, stores
        /// ticket count and update time, stores the stage id, drops and uuid, records the stage as
        /// started, then loads its scene.
        /// </summary>
        private void OnResponseNormalBegin(Msg.ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }

            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            References._GamerData.hotTimeEvent = References._GamerData.mEventInfo.mHotTimeEvent.IsOpen((int)References._GamerData.nowTime);

            JsonData user = _msg.data["user"];
            //온라인 티켓
            JsonData tiket = user["ticket"];
            References._GamerData.GetTicket = int.Parse(tiket["count"].ToString());
            References._GamerData.ticketUTime = double.Parse(tiket["u_time"].ToString());
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            int StageDataCount = 0;

            // Picks the last stage entry that carries "items"; if none does, index 0 is used.
            for (int i = 0; i < user["stage"].Keys.Count; i++)
            {
                if (user["stage"][i].Keys.Contains("items"))
                {
                    StageDataCount = i;
                }
            }

            List<int> items = JsonMapper.ToObject<List<int>>(user["stage"][StageDataCount]["items"].ToJson());
            string uuid = user["stage"][StageDataCount]["uuid"].ToString();
           


            References._GamerData.StageData.BeginStage.StageID = mStageId;
            
            References._GamerData.StageData.BeginStage.SetDropItems(items.ToArray());

            // Strips any surrounding double-quote characters from the uuid.
            References._GamerData.StageData.BeginStage.uuID = uuid.Trim(new char[]{'"'});

            References.Inst.storageData.startStages.Add(mStageId);

            AData data = GameDataRepository.Inst.GetStageTableData(mStageId);
            Fensanix.Util.CheckCondition(data != null);
            string LevelName = data.GetValue(StageTableKey.SceneFile);
            References.Inst.sceneMgr.LoadLevel(LevelName);
        }
        
        /// <summary>
        /// Checks entry, then asks for confirmation; Yes turns on consecutive play and starts the
        /// stage, No does nothing.
        /// </summary>
        public void OnClickConsecutivelyEnter()
        {
            if (!IsNormalGame())
            {
                return;
            }
            References.Inst.sysMsgUI.SetFuncYes(OnConsecutivelyEnter);
            References.Inst.sysMsgUI.SetFuncNo(Cancel);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$AutoContinueText"), false);
        }

        /// <summary>
        /// Gives the reason consecutive play is unavailable, with the same order of checks as
        /// OnClickNonCleanUp but requiring 2 stars instead of 3.
        /// </summary>
        public void OnClickNonConsecutivelyEnter()
        {
            if (StageSelectUI.stageMode == StageSelectUI.StageMode.hell)
            {
                return;
            }
            if (References._GamerData.IsSubStage)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$No_Auto"));
                return;
            }

            Stage.Clear stage = References._GamerData.StageData.GetStageInfo(mStageId);
            if (stage == null)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$Need_2Star"));
                return;
            }
            if (stage.StarCount < 2)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$Need_2Star"));
                return;
            }
            if (StageSelectUI.stageMode == StageSelectUI.StageMode.hard)
            {
                mStageEnterCount = References._GamerData.StageData.GetHardStageCount(mStageId);

                if (mStageEnterCount <= 0)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$NonCount"));
                    return;
                }
            }
        }

        /// <summary>
        /// Sets the flag before starting, so the next time the panel is shown it starts again by
        /// itself.
        /// </summary>
        private void OnConsecutivelyEnter(params object[] _params)
        {
            References._GamerData.IsConsecutivelyStage = true;            
            NoramlStagePartySelect();
        }
        private void Cancel(params object[] _params)
        { }

        /// <summary>
        /// Delay before an automatic start during consecutive play.
        /// </summary>
        private IEnumerator TimePlayMainGame(float _Time)
        {
            yield return new WaitForSeconds(_Time);
            NoramlStagePartySelect();
        }

        /// <summary>
        /// Stops every coroutine on this panel, including a pending automatic start and the guild
        /// timer, clears the flag, and shows a message whose callback can resume consecutive play.
        /// </summary>
        public void StopConsecutively()
        {
            StopAllCoroutines();
            References._GamerData.IsConsecutivelyStage = false;
            References.Inst.sysMsgUI.Show(StringTable.Get("$$AutoBackBtn"), OnConsecutivelyEnter);
            


        }

        /// <summary>
        /// A cleared area shows only the activate button; otherwise an open area shows the start
        /// button and a closed one shows the activate button.
        /// </summary>
        private void SetBtn()
        {
            if (mAreaData.IsClear)
            {
                mActiveBtn.SetActive(true);
                mGameStartBtn.SetActive(false);
            }
            else
            {
                mActiveBtn.SetActive(!mAreaData.IsOpen);
                mGameStartBtn.SetActive(mAreaData.IsOpen);
            }
        }
        /// <summary>
        /// Only the guild master may activate. The cost column is Open_Point on the first
        /// activation and Reopen_Point after that, and it is shown as a guild point cost before
        /// confirming.
        /// </summary>
        public void OnClickActive()
        {
            if (!References._GamerData.myGuild.IsMaster)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildDungeonActive"));
                return;
            }

            string key = GuildAreaTabelKey.Reopen_Point;
            if(mAreaData.IsFrist)
                key = GuildAreaTabelKey.Open_Point;

            int count  = mAreaData.GetTable().GetValueInt(key);

            AttendUI.AttendRewardData[] needItems = new AttendUI.AttendRewardData[1];
            needItems[0] = new AttendUI.AttendRewardData(
                AttendRewardSlot.RewardType.GuildPoint
                , 0
                , count);


            LobbySceneLogic.Inst.mNeedItemMsgUI.Show(needItems, string.Empty, StringTable.Get("$$ActiveConfirmation"), OnActiveDungeon);
        }
        /// <summary>
        /// Rechecks the cost against the guild's current points before sending the activation
        /// request.
        /// </summary>
        public void OnActiveDungeon()
        {
            string key = GuildAreaTabelKey.Reopen_Point;
            if (mAreaData.IsFrist)
                key = GuildAreaTabelKey.Open_Point;
            
            if (mAreaData.GetTable().GetValueInt(key) > References._GamerData.myGuild.mPoint)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NoGuildPoint"));
                return;
            }

            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Guild.Admin.Menu.Area(References._GamerData.myGuild.mNum, mAreaData.mID),
                            OnResponseGetGuildData);
        }
        /// <summary>
        /// After activation, stores the area data, refreshes the slot, deducts the cost locally,
        /// then replaces the point total with the server's value when the response includes one.
        /// Guild info and this panel are refreshed last.
        /// </summary>
        public void OnResponseGetGuildData(Msg.ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                if (_msg.result == Define.ServerResult.ERR_FAILED_GUILD_PLAYER_EXIST)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildDungeonOterEnter"));
                }
                return;
            }
            References._GamerData.SetGuildDungeonData(mAreaData.mID, _msg);
            mGuildStageSlot.InitGuild(mStageId, References._GamerData.worldNum);

            string key = GuildAreaTabelKey.Reopen_Point;
            if (mAreaData.IsFrist)
                key = GuildAreaTabelKey.Open_Point;
            int count = mAreaData.GetTable().GetValueInt(key);

            References._GamerData.myGuild.mPoint -= count;
            if (_msg.data["guilds"].Keys.Contains("point"))
            {
                References._GamerData.myGuild.mPoint = int.Parse(_msg.data["guilds"]["point"].ToString());
            }

            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildInfoUI.Refersh();

            SetGuildInfo();
        }

        private void YesActive(params object[] _params)
        {
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Guild.Admin.Menu.Area(References._GamerData.myGuild.mNum, mAreaData.mID),
                OnResponseGetGuildData);
        }

        private void Cancle(params object[] _params)
        {
        }

        /// <summary>
        /// Party 25 matches the contents info row used for the guild entry limit; the stage is
        /// stored as the shared selection that RequestGuildBegin reads.
        /// </summary>
        public void GuildStagePartySelect()
        {
            References._GamerData.selectPartyID = 25;
            References._GamerData.selectStageID = mStageId;
            RequestGuildBegin();
        }
        /// <summary>
        /// Hard-mode reset. The crystal cost comes from the refill table by how many resets this
        /// stage has had. It stops if the crystal check fails or the reset count has reached the
        /// VIP maximum, with a message such as "(2/2)". Otherwise it asks for confirmation, showing
        /// the cost and the count.
        /// </summary>
        public void OnClickHardStageCountReset()
        {
            if (mClearStage == null)
            { return; }
            int[] cash = null;
            cash = RefillCostTable.GetRefillCostTableData(RefillCostTable.typeId.hardReset, mClearStage.RefreshCount);
            if (!LobbySceneLogic.Inst.CheckCrystalShow(cash[0]))
            { return; }
            int MaxCount = References._GamerData.mVip.mResetCount.mHardMode;
            if (mClearStage.RefreshCount >= MaxCount)
            {
                LobbySceneLogic.Inst.ShowCheckCountMsg(StringTable.Get("$$NoReset") + " (" + mClearStage.RefreshCount.ToString() + "/" + MaxCount.ToString() + ")");
                return;
            }

            References.Inst.sysMsgUI.SetFuncYes(SetResetCount);
            References.Inst.sysMsgUI.SetFuncNo(Cancel);
            string msg = "(" + mClearStage.RefreshCount + "/" + MaxCount.ToString() + ")";
            References.Inst.sysMsgUI.Show( StringTable.Get("$$ResetStage") + " \n(" + cash[0].ToString() + " " + StringTable.Get("$$Crystal_Use") + ") " + msg, false);
        }

        /// <summary>
        /// Confirmed reset; sends the stage reset request.
        /// </summary>
        private void SetResetCount(params object[] _params)
        {
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Stage.New(mStageId),
            OnResetCountResponse);
        }
        /// <summary>
        /// Applies the payment and new stage counts, updates player info, rebuilds the hard-mode
        /// controls, then plays the coin and fill sounds.
        /// </summary>
        private void OnResetCountResponse(Msg.ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }
            References._GamerData.SetPayment(_msg);
            References._GamerData.SetStageCount(_msg);
            LobbySceneLogic.Inst.UpdatePlayerInfo();
            SetRefreshHardStageCount();

            ReferencesSound.Inst.Play(GUIACType.snd_Coin);
            ReferencesSound.Inst.Play(GUIACType.snd_Fill);

        }
    }
}
