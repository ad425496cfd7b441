/*
 * Builds the guild screen's member-applicant cells, its active-point reward list and its
 * attendance panels. GuildActivePointUI reads every row of the active-point table into
 * GuildActivePointReward objects, sorts them by id, and gives each row for which
 * IsGetActivePointActiveReward returns true to a pooled GuildActivePointSlot. That slot lays out
 * the reward icons and sends the claim request. GuildAttendUI builds a personal day row from the
 * guild attend table and a member-count bar from the member attend table, placing partition marks
 * and reward slots along mBar by position. Each claim path updates inventory, payment and guild
 * state from the reply, shows the reward popup and redraws its panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using Fensanix;
using LitJson;
using Torvaria.Msg;
using Torvaria.Net.Request;
using static Torvaria.Net.Response;
using Torvaria.Net;

namespace Torvaria
{




    /// <summary>
    /// A reusable scroll-view cell that shows one Member. The grid calls UpdateData with the row's
    /// data object.
    /// </summary>
    public class ApplyMemberSlot : UIReuseScrollViewCell
    {
        public UISprite mIcon;
        public UILabel mName;
        public UILabel mLevel;
        public UILabel mAccessTime;

        #region label

        public UILabel mAccessTimeLabel;
        public UILabel[] mBtnLabels;

        #endregion

        Member mMember;

        public override void UpdateData(object CellData, int index)
        {
            // The cast yields null for anything that is not a Member, and SetData dereferences it,
            // so the grid must hold only Member objects.
            mMember = CellData as Member;
            SetData();
        }

        public void SetData()
        {
            SetLabel();
            mName.text = References._GamerData.GetShorter(mMember.mID);
            mIcon.spriteName = References.GetIconName(mMember.mIcon);
            mLevel.text = "Lv." + mMember.mLevel.ToString();
            mAccessTime.text = References.GetAccessTime(mMember.mLastmodified);
        }

        public void SetLabel()
        {
            mAccessTimeLabel.text = StringTable.Get("$$Final") + StringTable.Get("$$Access") + StringTable.Get("$$Hour");
            // Only index 0 is written, so mBtnLabels needs at least one element.
            mBtnLabels[0].text = StringTable.Get("$$Delegation");
        }

        public void Refresh()
        {
            // Does nothing until UpdateData has assigned a member.
            if (mMember == null)
                return;

            SetData();
        }
    }


    /// <summary>
    /// One row of the active-point reward list. It keeps a pool of reward icons in mItemIcons and
    /// reuses them across Init calls.
    /// </summary>
    public class GuildActivePointSlot : MonoBehaviour
    {
        public UIGrid mItemGrid;

        public GameObject mReward;

        public UILabel mNeedPoint;
        public UILabel mPoint;
        public GameObject mGetBtn;
        public GameObject mNormalBtn;

        public UILabel mGetBtnLabel;
        public UILabel mNormalBtnLabel;


        /// <summary>
        /// The number of icons filled during the current Init; icons at or past this index are
        /// hidden.
        /// </summary>
        int mCount;
        bool IsGet;
        GuildActivePointReward mRewardInfo;
        ServerDataScheme.GuildActivePoint mActivePoint;

        List<GameObject> mItemIcons = new List<GameObject>();

        /// <summary>
        /// The rewards in display order, passed to the reward popup after a successful claim.
        /// </summary>
        List<AttendUI.AttendRewardData> mDatas;

        void AddIcon(AttendUI.AttendRewardData _Data)
        {
            // New icons are created under the grid and kept in the pool for later Init calls.
            var item = Util.InstantiatePrefab(mReward, mItemGrid.transform);
            item.GetComponent<AttendRewardSlot>().Init(_Data);
            item.SetActive(true);
            mItemIcons.Add(item);
        }

        public void Init(GuildActivePointReward _Reward, ServerDataScheme.GuildActivePoint _GuildActivePoint)
        {
            mDatas = new List<AttendUI.AttendRewardData>();

            mActivePoint = _GuildActivePoint;
            mRewardInfo = _Reward;
            mCount = 0;
            IsGet = false;

            // All pooled icons are reactivated first. SetReward and SetItem then refill them from
            // index 0, and the loop below hides the unused tail. Example: with five pooled icons
            // and a reward of gold plus two items, mCount ends at 3 and icons 3 and 4 are hidden.
            for (int i = 0; i < mItemIcons.Count; ++i)
            {
                mItemIcons[i].SetActive(true);
            }

            SetReward(_Reward);
            SetItem(_Reward);
            mItemGrid.Reposition();

            for (int i = mCount; i < mItemIcons.Count; ++i)
            {
                mItemIcons[i].SetActive(false);
            }

            mNeedPoint.text = StringTable.Get("$$Guild") + StringTable.Get("$$ActivePoint") + " " + _Reward.mValue;
            // Shows the guild's current points over the threshold, for example 120/300.
            mPoint.text = mActivePoint.point + "/" + _Reward.mValue;

            mGetBtnLabel.text = StringTable.Get("$$Get");
            mNormalBtnLabel.text = StringTable.Get("$$Progress");
            

            // The claim button appears once the guild's points reach the threshold; until then the
            // progress button shows.
            SetBtn(mActivePoint.point, _Reward.mValue);
        }

        public void SetBtn(int _Value , int _NeedValue)
        {
            // Equal counts as reached, so 300 of 300 shows the claim button.
            SetBtn(_Value >= _NeedValue);
        }


        public void SetBtn(bool _Get)
        {
            mGetBtn.SetActive(_Get);
            mNormalBtn.SetActive(!_Get);

        }


        /// <summary>
        /// Fills icons in a fixed order (shop point, then gold, then crystal) and skips zero
        /// amounts. Each reward reuses the icon at mCount, or creates a new one when mCount + 1
        /// exceeds the pool size.
        /// </summary>
        void SetReward(GuildActivePointReward _Package)
        {

            if (_Package.mPoint > 0)
            {
                var Reward = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.GuildShopPoint, 0, _Package.mPoint);
                if (mCount + 1 > mItemIcons.Count)
                {
                    AddIcon(Reward);
                }
                else
                {
                    mItemIcons[mCount].GetComponent<AttendRewardSlot>().Init(Reward);
                }
                ++mCount;

                mDatas.Add(Reward);
            }

            if (_Package.mGold > 0)
            {

                var Reward = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Gold, 0, _Package.mGold);
                if (mCount + 1 > mItemIcons.Count)
                {
                    AddIcon(Reward);
                }
                else
                {
                    mItemIcons[mCount].GetComponent<AttendRewardSlot>().Init(Reward);
                }
                ++mCount;

                mDatas.Add(Reward);
            } 
            
            if (_Package.mCrystal > 0)
            {
                var Reward = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Crystal, 0, _Package.mCrystal);
                if (mCount + 1 > mItemIcons.Count)
                {
                    AddIcon(Reward);
                }
                else
                {
                    mItemIcons[mCount].GetComponent<AttendRewardSlot>().Init(Reward);
                }
                ++mCount;

                mDatas.Add(Reward);
            }
        }

        void SetItem(GuildActivePointReward _Package)
        {
            // Entries with tableID 0 or below are empty item columns from the table; they are
            // skipped and take no icon.
            foreach (var item in _Package.mItems)
            {
                if (item.tableID <= 0)
                    continue;

                var Reward = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Item, item.tableID, item.stackCount);
                if (mCount + 1 > mItemIcons.Count)
                {
                    AddIcon(Reward);
                }
                else
                {
                    mItemIcons[mCount].GetComponent<AttendRewardSlot>().Init(Reward);
                }

                if (item.tableID > 0)
                    ++mCount;
                mDatas.Add(Reward);
            }
        }

        public void OnClickReward()
        {
            // 획득 가능 체크
            if (References._GamerData.myGuild.IsGetActivePointActiveReward(mRewardInfo.mId) == false)
                return;

            // Nothing is sent unless the guild data reports this reward id as obtainable when the
            // button is clicked.
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Guild.ActivePoint.Get(mRewardInfo.mId), OnResponseReward);
        }


        void OnResponseReward(ResultRequestServer _msg)
        {

            if (Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
            {
                // CheckErrorMsg sees every failure first; only the already-rewarded code gets its
                // own message here.
                if (_msg.result == Define.ServerResult.ERR_FAILED_ALREADY_REWARD)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$AlreadyAttend"));
                }
                return;
            }

            // 현재 시간 체크
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            // 아이템 정보
            References._GamerData.Inven.AddItem(_msg);
            References._GamerData.SetPayment(_msg);

            // Marks the reward as taken, then rebuilds the whole list through the lobby's guild
            // UI, so this slot may be hidden or given a different reward.
            References._GamerData.myGuild.SetActivePointActiveReward(mRewardInfo.mId);
            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.mGuildActivePointUI.SetPanel();

            LobbySceneLogic.Inst.UpdatePlayerInfo();

            LobbySceneLogic.Inst.rewardInfoUI.Show(mDatas.ToArray(), StringTable.Get("$$GetRewardDesc"));
        }
    }

    /// <summary>
    /// A plain reward record filled from one of three tables: SetReward for active-point rows,
    /// SetAttend for personal day rows and SetMemberAttend for member-count rows. Fields a setter
    /// does not touch keep their defaults; for example, mDay stays 0 after SetMemberAttend and
    /// mAttend stays 0 after SetAttend.
    /// </summary>
    public class GuildActivePointReward
    {
        public int mId;

        /// <summary>
        /// The point threshold, read from the table's min column.
        /// </summary>
        public int mValue;
        public int mGold;
        public int mCrystal;
        public int mPoint;

        public Inventory.Item[] mItems;

        public int mDay;
        public int mAttend;

        public GuildActivePointReward()
        {

        }

        public void SetReward(int _Id)
        {
            mId = _Id;
        }

        public void SetReward(ANewGDR.AData _RewardTd)
        {

            mValue = _RewardTd.GetValueInt(GuildActivePointRewardKey.min);
            mId = _RewardTd.GetValueInt(GuildActivePointRewardKey.id);

            mCrystal = _RewardTd.GetValueInt(GuildActivePointRewardKey.cash);
            mGold = _RewardTd.GetValueInt(GuildActivePointRewardKey.gold);
            mPoint = _RewardTd.GetValueInt(GuildActivePointRewardKey.point);


            // Item column names are built by appending 1 through item_count to the two key
            // prefixes. With item_count 3, the keys read are prefix+"1", prefix+"2" and
            // prefix+"3".
            mItems = new Inventory.Item[GuildActivePointRewardKey.item_count];

            for (int i = 0; i < GuildActivePointRewardKey.item_count; ++i)
            {
                mItems[i] = new Inventory.Item();
                mItems[i].tableID = _RewardTd.GetValueInt(GuildActivePointRewardKey.item_0 + (i + 1).ToString());
                mItems[i].stackCount = _RewardTd.GetValueInt(GuildActivePointRewardKey.itemcount_0 + (i + 1).ToString());
            }
        }

        public void SetAttend(ANewGDR.AData _RewardTd)
        {
            mId = _RewardTd.GetValueInt(GuildAttendKey.id);
            mDay = _RewardTd.GetValueInt(GuildAttendKey.day);


            mCrystal = _RewardTd.GetValueInt(GuildAttendKey.cash);
            mGold = _RewardTd.GetValueInt(GuildAttendKey.gold);


            // Attend rows carry a single item, always in slot 0, which is where GetReward looks.
            mItems = new Inventory.Item[1];

            mItems[0] = new Inventory.Item();
            mItems[0].tableID = _RewardTd.GetValueInt(GuildAttendKey.item);
            mItems[0].stackCount = _RewardTd.GetValueInt(GuildAttendKey.item_count);
        }

        public void SetMemberAttend(ANewGDR.AData _RewardTd)
        {
            mId = _RewardTd.GetValueInt(GuildAttendKey.id);
            mAttend = _RewardTd.GetValueInt(GuildAttendKey.attend);


            mCrystal = _RewardTd.GetValueInt(GuildAttendKey.cash);
            mGold = _RewardTd.GetValueInt(GuildAttendKey.gold);


            mItems = new Inventory.Item[1];

            mItems[0] = new Inventory.Item();
            mItems[0].tableID = _RewardTd.GetValueInt(GuildAttendKey.item);
            mItems[0].stackCount = _RewardTd.GetValueInt(GuildAttendKey.item_count);
        }

        /// <summary>
        /// Returns one reward, chosen by priority: gold, then crystal, then item 0. A row with gold
        /// 100 and crystal 50 yields only the gold. Returns null when all three are empty. It reads
        /// mItems[0], so one of the AData setters must have run first.
        /// </summary>
        public AttendUI.AttendRewardData GetReward()
        {
            AttendUI.AttendRewardData Reward = null;

            if (mGold > 0)
            {
                Reward = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Gold, 0, mGold);
            }
            else if (mCrystal > 0)
            {
                Reward = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Crystal, 0, mCrystal);
            }
            else if (mItems[0].tableID > 0)
            {
                Reward = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Item, mItems[0].tableID, mItems[0].stackCount);
            }

            return Reward;
        }
    }


    public class GuildActivePointUI : BaseSceneUI
    {

        public UIGrid mRewardGrid;
        public UIScrollView mRewardScrollView;
        public GameObject mRewardObj;
        public UILabel mDesc;

        /// <summary>
        /// Pooled slots. SetPanel reuses them in order and hides the rest.
        /// </summary>
        List<GuildActivePointSlot> mSlots = new List<GuildActivePointSlot>();

        void AddRewardSlot(GuildActivePointReward _Reward , ServerDataScheme.GuildActivePoint _GuildActivePoint)
        {
            var obj = Util.InstantiatePrefab(mRewardObj, mRewardGrid.transform);
            obj.GetComponent<GuildActivePointSlot>().Init(_Reward , _GuildActivePoint);
            obj.SetActive(true);
            mSlots.Add(obj.GetComponent<GuildActivePointSlot>());

        }


        protected override void OnShow(object _param)
        {
            SetPanel();

            mDesc.text = StringTable.Get("$$GuildActivePointMsg");

            mRewardScrollView.ResetPosition();
        }

        public void SetPanel()
        {
            int nCount = 0;

            ANewGDR.AHandle activeTdHandle = GameDataRepository.Inst.GetGuildActivePointTableHanle();
            Hashtable activeTdTable = GameDataRepository.Inst.GetGuildActivePointTableData();

            for (int i = 0; i < mSlots.Count; ++i)
            {
                mSlots[i].gameObject.SetActive(true);
            }

            List<GuildActivePointReward> Datas = new List<GuildActivePointReward>();

            foreach (DictionaryEntry obj in activeTdTable)
            {
                ANewGDR.AData rewardTd = ANewGDR.Inst.GetData(activeTdHandle, (string)obj.Key);

                GuildActivePointReward info = new GuildActivePointReward();
                info.SetReward(rewardTd);
                Datas.Add(info);
            }

            // Rows come from a Hashtable with no defined order, so they are sorted by id before
            // the slots are filled.
            Datas.Sort(new sortOnReward());

            mRewardGrid.Reposition();
            mRewardScrollView.ResetPosition();


            foreach (var Reward in Datas)
            {

                // Rows the guild data does not report as obtainable get no slot, so nCount counts
                // only the rows shown.
                if(References._GamerData.myGuild.IsGetActivePointActiveReward(Reward.mId) == false)
                {
                    continue;
                }

                // When the pool runs out a new slot is created; otherwise the slot at nCount is
                // reinitialised with this row.
                if (nCount + 1 > mSlots.Count)
                {
                    AddRewardSlot(Reward, References._GamerData.myGuild.mMyGuildActivePoint);
                }
                else
                {
                    mSlots[nCount].Init(Reward, References._GamerData.myGuild.mMyGuildActivePoint);
                }

                ++nCount;
            }

            // 숨김 처리
            for (int i = nCount; i < mSlots.Count; ++i)
            {
                mSlots[i].gameObject.SetActive(false);
            }

            mRewardGrid.Reposition();
        }

        /// <summary>
        /// Destroys every slot object and empties the pool, so the next SetPanel creates all slots
        /// anew.
        /// </summary>
        public void Clear()
        {
            foreach (Transform item in mRewardGrid.transform)
            {
                Destroy(item.gameObject);
            }

            mSlots.Clear();
        }
        public override void Hide()
        {
            base.Hide();
        }

        #region sort
        public class sortOnReward : IComparer<GuildActivePointReward>
        {
            /// <summary>
            /// Orders by ascending mId; equal ids compare as equal.
            /// </summary>
            public int Compare(GuildActivePointReward a, GuildActivePointReward b)
            {
                if (a.mId > b.mId)
                    return 1;

                if (a.mId < b.mId)
                    return -1;

                return 0;
            }
        }

        #endregion
    }



    public class GuildAttendUI : BaseSceneUI
    {
        public UILabel mDesc;

        #region Personal
        public AttendRewardSlot[] mPersonalSlots;
        public GameObject mPersonalLockBtn;
        #endregion Personal

        #region MemberAttend

        public GameObject mAttendSlot;
        public GameObject mPartition;

        public Transform mSlotParent;
        public Transform mPartitionParent;

        public GameObject mMemberLockBtn;

        public UILabel mMemberAttendCount;

        public UISprite mBar;

        public UIProgressBar mMemberCountProgress;

        #endregion


        /// <summary>
        /// Member-count reward rows sorted by mAttend. They are built in SetPersonalPanel and read
        /// by SetMemberPanel, so OnShow calls those two in that order.
        /// </summary>
        List<GuildActivePointReward> mAttendCounts;

        /// <summary>
        /// The personal reward for the next day (attended days + 1). It is shown in the popup after
        /// a successful personal claim.
        /// </summary>
        AttendUI.AttendRewardData mReward;
        /// <summary>
        /// The member reward for the highest mAttend threshold the guild's attend count has
        /// reached, set in SetMemberPanel.
        /// </summary>
        AttendUI.AttendRewardData mMemberReward;

        /// <summary>
        /// The local x where the member bar starts; partitions and reward slots are offset from
        /// here. OnShow resets it.
        /// </summary>
        private float mPartitionPos = -319;


       
        void Start()
        {
        }

        void AddRewardSlot(AttendUI.AttendRewardData _Data ,int _Attend , float _Pos)
        {
            var obj = Util.InstantiatePrefab(mAttendSlot, mSlotParent);

            AttendRewardSlot slot = obj.GetComponent<AttendRewardSlot>();

            slot.InitGuildAttned(_Data, _Attend);

            // Reward slots sit at a fixed local y of -110; partitions sit at -174.
            obj.transform.localPosition = new Vector3(_Pos, -110, 0);
            obj.SetActive(true);
        }

        void AddPartition(float _Pos)
        {
            var obj = Util.InstantiatePrefab(mPartition, mPartitionParent);

            obj.transform.localPosition = new Vector3(_Pos, -174, 0);
            obj.SetActive(true);
        }


        protected override void OnShow(object _param)
        {
            mAttendCounts = new List<GuildActivePointReward>();

            mDesc.text = StringTable.Get("$$GuildRollMsg");
            mPartitionPos = -319;

            SetPersonalPanel();
            SetMemberPanel();
        }

        public void SetPersonalPanel()
        {
            List<GuildActivePointReward> datas = new List<GuildActivePointReward>();

            ANewGDR.AHandle resultTdHandle = GameDataRepository.Inst.GetGuildAttendTableHanle();
            Hashtable resultTdTable = GameDataRepository.Inst.GetGuildAttendTableData();

            // Days attended so far. A day row counts as reached when its day is at or below this
            // value.
            int day = References._GamerData.myGuild.GetAttendCount();

            foreach (DictionaryEntry obj in resultTdTable)
            {
                ANewGDR.AData resultTd = ANewGDR.Inst.GetData(resultTdHandle, (string)obj.Key);

                // Rows with day 0 or below are skipped, as member rows with attend 0 or below are
                // skipped further down.
                if (resultTd.GetValueInt(GuildAttendKey.day) <= 0)
                    continue;

                GuildActivePointReward Data = new GuildActivePointReward();
                Data.SetAttend(resultTd);
                datas.Add(Data);

                int tableId = resultTd.GetValueInt(GuildAttendKey.day);

                // Example: with 2 days attended, the row for day 3 supplies mReward.
                if (tableId == (day + 1))
                {
                    mReward = Data.GetReward();
                }

            }

            ANewGDR.AHandle memberTdHandle = GameDataRepository.Inst.GetGuildMemberAttendTableHanle();
            Hashtable memberTdTable = GameDataRepository.Inst.GetGuildMemberAttendTableData();

            mAttendCounts.Clear();

            foreach (DictionaryEntry obj in memberTdTable)
            {
                ANewGDR.AData memberTd = ANewGDR.Inst.GetData(memberTdHandle, (string)obj.Key);

                if (memberTd.GetValueInt(GuildAttendKey.attend) <= 0)
                    continue;

                GuildActivePointReward Data = new GuildActivePointReward();
                Data.SetMemberAttend(memberTd);
                mAttendCounts.Add(Data);


            }

            // Sorting by day makes slot i show the ith day.
            datas.Sort(new sortOnReward());

            int nCount = 0;
            // Each personal slot takes the next sorted row, so the table needs at least as many
            // positive-day rows as mPersonalSlots has entries.
            foreach (var slot in mPersonalSlots)
            {
                // The last argument is true for days already reached, that is, day numbers at or
                // below the attended count.
                slot.InitGuildAttned(datas[nCount].GetReward(), datas[nCount].mDay, false, (datas[nCount].mDay <= day));
                ++nCount;
            }

            mAttendCounts.Sort(new sortOnReward());
            // The personal lock button is active when IsAttend returns true for the current server
            // time.
            mPersonalLockBtn.SetActive(References._GamerData.myGuild.IsAttend(References._GamerData.nowTime));
        }



        public void SetMemberPanel()
        {
            // Old partitions and slots are destroyed first, because this method runs again after
            // each member claim.
            Clear();

            // Width per member step. With a 600-wide bar and 30 max members, each step is 20, so
            // member i sits at mPartitionPos + 20 * i.
            float bar = (float)mBar.width / References._GamerData.myGuild.mMaxMemberCount;

            int nCount = 0;
            bool IsCheck = false;

            for (int i = 1; i <= References._GamerData.myGuild.mMaxMemberCount; ++i)
            {
                // A partition goes after every step except the last, which is the end of the bar.
                if (i < References._GamerData.myGuild.mMaxMemberCount)
                {
                    AddPartition(mPartitionPos + (bar * i));
                }

                // Because mAttendCounts is sorted by mAttend, one index walks it in step with i. A
                // row whose mAttend repeats an earlier value is never matched, and the rows after
                // it are not reached either.
                if (nCount < mAttendCounts.Count && mAttendCounts[nCount].mAttend == i)
                {
                    if (mAttendCounts[nCount].GetReward() != null)
                    {
                        AddRewardSlot(mAttendCounts[nCount].GetReward(), mAttendCounts[nCount].mAttend, mPartitionPos + (bar * i));
                    }

                    // Later matching rows overwrite mMemberReward, so it ends on the highest
                    // threshold the current count has reached. IsCheck records that at least one
                    // threshold was reached.
                    if (mAttendCounts[nCount].mAttend <= References._GamerData.myGuild.mGuildPerAttendCount)
                    {
                        mMemberReward = mAttendCounts[nCount].GetReward();
                        IsCheck = true;
                    }

                    ++nCount;
                }
            }

            mMemberAttendCount.text = References._GamerData.myGuild.mGuildPerAttendCount.ToString();
            // Progress is the attend count over max members; for example, 12 of 30 gives 0.4.
            mMemberCountProgress.value = (float)References._GamerData.myGuild.mGuildPerAttendCount/(float)References._GamerData.myGuild.mMaxMemberCount;
             
            // The member lock is active when no threshold has been reached or IsMemberAttend is
            // already set.
            mMemberLockBtn.SetActive(!IsCheck || References._GamerData.myGuild.IsMemberAttend);

        }

        public void Clear()
        {
            foreach (Transform item in mSlotParent)
            {
                Destroy(item.gameObject);
            }

            foreach (Transform item in mPartitionParent)
            {
                Destroy(item.gameObject);
            }
        }

        public void OnClickPersonalAttend()
        {
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Guild.Attend.Personal(), OnResponseGetPersonalReward);
        }

        public void OnClickMemberAttend()
        {
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Guild.Attend.Member(), OnResponseGetMemberReward);
        }



        void OnResponseGetPersonalReward(ResultRequestServer _msg)
        {

            if (Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
            {
                if (_msg.result == Define.ServerResult.ERR_FAILED_ALREADY_REWARD)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$AlreadyAttend"));
                }
                return;
            }

            // 현재 시간 체크
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            // 아이템 넣기
            Dictionary<string, ServerDataScheme.NItem> Items = JsonMapper.ToObject<Dictionary<string, ServerDataScheme.NItem>>(_msg.data["items"].ToJson());
            foreach (var Item in Items)
            {
                References._GamerData.Inven.AddItem(Item.Value);
            }

            // 재화
            References._GamerData.SetPayment(_msg);

            // Uses mReward as computed before this claim. SetPersonalPanel below recomputes it
            // afterwards.
            AttendUI.AttendRewardData[] Reward = new AttendUI.AttendRewardData[] { mReward };

            // The guild's attend state is updated from the reply before SetPersonalPanel reads the
            // attend count again.
            References._GamerData.myGuild.SetAttend(_msg);
            // 얻은 보상 정보 보여주기
            LobbySceneLogic.Inst.rewardInfoUI.Show(Reward, StringTable.Get("$$GetRewardDesc"));

            SetPersonalPanel();
            LobbySceneLogic.Inst.UpdatePlayerInfo();
        }

        void OnResponseGetMemberReward(ResultRequestServer _msg)
        {
            if (Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
            {
                if (_msg.result == Define.ServerResult.ERR_FAILED_ALREADY_REWARD)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$AlreadyAttend"));
                }
                return;
            }

            // 현재 시간 체크
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            // 아이템 넣기
            Dictionary<string, ServerDataScheme.NItem> Items = JsonMapper.ToObject<Dictionary<string, ServerDataScheme.NItem>>(_msg.data["items"].ToJson());
            foreach (var Item in Items)
            {
                References._GamerData.Inven.AddItem(Item.Value);
            }

            // 재화
            References._GamerData.SetPayment(_msg);

            References._GamerData.myGuild.SetMemberAttend(_msg);

            // mMemberReward still holds the value from the last SetMemberPanel; SetMemberPanel
            // below recomputes it.
            AttendUI.AttendRewardData[] Reward = new AttendUI.AttendRewardData[] { mMemberReward };

            // 얻은 보상 정보 보여주기
            LobbySceneLogic.Inst.rewardInfoUI.Show(Reward, StringTable.Get("$$GetRewardDesc"));
            SetMemberPanel();
            LobbySceneLogic.Inst.UpdatePlayerInfo();
        }

        public override void Hide()
        {
            // Destroys the generated member-bar objects so a later OnShow starts from an empty
            // bar.
            Clear();
            base.Hide();
        }
        #region Sort
        public class sortOnReward : IComparer<GuildActivePointReward>
        {
            /// <summary>
            /// Orders by mDay, then by mAttend. Personal rows have mAttend 0 and member rows have
            /// mDay 0, so each list in practice sorts on its own field.
            /// </summary>
            public int Compare(GuildActivePointReward a, GuildActivePointReward b)
            {
                if (a.mDay > b.mDay)
                    return 1;

                if (a.mDay < b.mDay)
                    return -1;

                if (a.mAttend > b.mAttend)
                    return 1;

                if (a.mAttend < b.mAttend)
                    return -1;

                return 0;
            }
        }
        #endregion
    }
}
