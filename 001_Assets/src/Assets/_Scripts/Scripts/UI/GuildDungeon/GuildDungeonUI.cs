/*
 * Lists the player's guild dungeons in the lobby and keeps the per-dungeon clear state that the
 * grid cells display. The public OnShow() refreshes local data and requests dungeon info from the
 * server. Its response stores the result in the gamer data and calls Show(null), which reaches
 * OnShow(object); that builds the grid and starts a one-second timer. Each GuilDungeonData keys
 * its stages by stage ID string to a GuilDungeonCollectionData. Each stage holds a list of
 * CollectionItem requirements and a single point requirement. Stage IsClearStage flags are folded
 * into the dungeon's mClearStage list and IsClear flag, and GetNetworkData serializes that state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Torvaria
{
    public class GuildDungeonUI : BaseSceneUI
    {
        /// <summary>
        /// State for one guild area. mClearStage holds the IDs of stages counted as cleared, and
        /// mGuilDungeonCollectionDatas maps each stage ID, as a string, to its collection progress.
        /// </summary>
        public class GuilDungeonData
        {
            public int mID;
            public int mMaxClearStage;
            public int mClearCount;
            public int mEnterTime;
            public int mEnterCount;
            public bool IsClear;
            public bool IsOpen;
            public bool IsEnter;
            public bool IsFrist;
            public List<int> mClearStage;
            public Dictionary<string, GuilDungeonCollectionData> mGuilDungeonCollectionDatas;

            /// <summary>
            /// Without an ID no stages are loaded, so the dictionary is empty and mMaxClearStage
            /// stays 0. SetClearStage then counts 0 cleared against 0 entries, and 0 &lt;= 0 leaves
            /// IsClear true.
            /// </summary>
            public GuilDungeonData()
            {
                mClearStage = new List<int>();

                IsOpen = false;
                IsClear = false;
                mClearCount = 0;

                // The remaining entry count starts at the enter_limit of contents info row 25.
                Fensanix.ANewGDR.AData table =
                    GameDataRepository.Inst.GetContentsInfoTableData(25);

                mEnterCount = table.GetValueInt(ContentsTableKey.enter_limit);
                mGuilDungeonCollectionDatas = new Dictionary<string, GuilDungeonCollectionData>();

                SetClearStage();
                IsEnter = true;
                IsFrist = true;
            }

            /// <summary>
            /// mMaxClearStage is the number of non-zero stage slots in this area's table. Stage
            /// slots 101, 102, 0, 0 give 2. SetGuildDungeonCollectionData then creates one stage
            /// entry per positive ID.
            /// </summary>
            public GuilDungeonData(int _ID)
            {
                mID = _ID;

                mClearStage = new List<int>();

                IsOpen = false;
                IsClear = false;
                IsEnter = true;
                mClearCount = 0;

                Fensanix.ANewGDR.AData table =
                    GameDataRepository.Inst.GetContentsInfoTableData(25);

                mEnterCount = table.GetValueInt(ContentsTableKey.enter_limit);
                mGuilDungeonCollectionDatas = new Dictionary<string, GuilDungeonCollectionData>();

                int maxCount = 0;
                for (int i = 0; i < GuildAreaTabelKey.Stage_Count; ++i)
                {
                    // Stage keys are Stage_ID, the array separator and a 1-based slot index.
                    int id = GetTable().GetValueInt(GuildAreaTabelKey.Stage_ID + Define.String.ArraySep + (i + 1).ToString());

                    if (id != 0)
                        ++maxCount;
                }

                mMaxClearStage = maxCount;
                IsFrist = true;

                SetGuildDungeonCollectionData();
            }

            public Fensanix.ANewGDR.AData GetTable()
            {
                return GameDataRepository.Inst.GetGuildAreaTableData(mID);
            }

            /// <summary>
            /// Records one stage as cleared, if its collection says so. The dictionary indexer
            /// throws KeyNotFoundException for a stage ID it lacks. IsClear can be set here but is
            /// never cleared here.
            /// </summary>
            public void SetClearStage(int _StageNum)
            {
                if (mGuilDungeonCollectionDatas[_StageNum.ToString()].IsClearStage)
                {
                    if (!mClearStage.Contains(_StageNum))
                        mClearStage.Add(_StageNum);

                    if (mClearStage.Count >= mMaxClearStage)
                        IsClear = true;
                }
            }

            /// <summary>
            /// Rebuilds mClearStage from every stage's IsClearStage: cleared stages are added once,
            /// and uncleared ones are removed. IsClear is then decided only after the loop, by
            /// cleared count against dictionary size, which replaces any value set inside it. For
            /// example, 3 stages with 2 cleared give false.
            /// </summary>
            public void SetClearStage()
            {
                int count = 0;

                count = 0;
                foreach (GuilDungeonCollectionData collectionData in mGuilDungeonCollectionDatas.Values)
                {
                    if (collectionData.IsClearStage)
                    {
                        if (!mClearStage.Contains(collectionData.mStageID))
                            mClearStage.Add(collectionData.mStageID);

                        if (mClearStage.Count >= mMaxClearStage)
                            IsClear = true;

                        ++count;
                    }
                    else
                    {
                        if (mClearStage.Contains(collectionData.mStageID))
                            mClearStage.Remove(collectionData.mStageID);
                    }
                }

                if (mGuilDungeonCollectionDatas.Count <= count)
                    IsClear = true;
                else
                    IsClear = false;
            }

            /// <summary>
            /// Both overloads subtract from the remaining entry count; the parameterless one
            /// subtracts 1.
            /// </summary>
            public void SetEnterCount(int _Count)
            {
                mEnterCount -= _Count;
            }

            public void SetEnterCount()
            {
                --mEnterCount;
            }

            /// <summary>
            /// Lowers the stage's own counter. Stage IDs missing from the dictionary are ignored.
            /// </summary>
            public void SetStageCount(string _StageID, int _Count)
            {
                if (mGuilDungeonCollectionDatas.ContainsKey(_StageID))
                    mGuilDungeonCollectionDatas[_StageID].mCount -= _Count;
            }

            public void SetStageCount(string _StageID)
            {
                if (mGuilDungeonCollectionDatas.ContainsKey(_StageID))
                    mGuilDungeonCollectionDatas[_StageID].mCount -= 1;
            }

            /// <summary>
            /// Counts non-zero stage slots, then checks only slots 1..maxCount against mClearStage.
            /// With 4 stages and 1 cleared, the result is 0.25.
            /// </summary>
            public float GetDungeonProgress()
            {
                int maxCount = 0;
                int clearCount = 0;
                for (int i = 0; i < GuildAreaTabelKey.Stage_Count; ++i)
                {
                    int id = GetTable().GetValueInt(GuildAreaTabelKey.Stage_ID + Define.String.ArraySep + (i + 1).ToString());

                    if (id != 0)
                        ++maxCount;
                }

                for (int i = 0; i < maxCount; ++i)
                {
                    int id = GetTable().GetValueInt(GuildAreaTabelKey.Stage_ID + Define.String.ArraySep + (i + 1).ToString());

                    if (mClearStage.Contains(id))
                        ++clearCount;
                }

                return (float)clearCount / (float)maxCount;
            }

            /// <summary>
            /// Returns "cleared/total" text, such as "1/4". The cleared figure is
            /// mClearStage.Count, not a table lookup.
            /// </summary>
            public string GetDungeonCount()
            {
                int maxCount = 0;
                for (int i = 0; i < GuildAreaTabelKey.Stage_Count; ++i)
                {
                    int id = GetTable().GetValueInt(GuildAreaTabelKey.Stage_ID + Define.String.ArraySep + (i + 1).ToString());

                    if (id != 0)
                        ++maxCount;
                }

                return mClearStage.Count.ToString() + "/" + maxCount.ToString();
            }

            /// <summary>
            /// Adds one entry per positive stage ID. Dictionary.Add throws on a repeated key, so a
            /// duplicate stage ID, or a second call on the same object, throws.
            /// </summary>
            public void SetGuildDungeonCollectionData()
            {
                Fensanix.ANewGDR.AData table =
                    GameDataRepository.Inst.GetGuildAreaTableData(mID);

                for (int i = 0; i < GuildAreaTabelKey.Stage_Count; ++i)
                {
                    int id = table.GetValueInt(GuildAreaTabelKey.Stage_ID + Define.String.ArraySep + (i + 1).ToString());

                    if (id <= 0)
                        continue;

                    GuilDungeonCollectionData GCD = new GuilDungeonCollectionData(id);

                    mGuilDungeonCollectionDatas.Add(id.ToString(), GCD);
                }
            }

            public void ResetDungeonCollectionData()
            {
                foreach (GuilDungeonCollectionData collection in mGuilDungeonCollectionDatas.Values)
                {
                    collection.Reset();
                }
            }

            public GuilDungeonCollectionData GetGuildDungeonCollectionData(int _ID)
            {
                return mGuilDungeonCollectionDatas[_ID.ToString()];
            }

            /// <summary>
            /// Starts a new run. The dungeon is opened, the completion counter goes up, the cleared
            /// list empties and every stage's counts return to zero, while the maximum counts are
            /// kept.
            /// </summary>
            public void Reset()
            {
                IsOpen = true;
                IsClear = false;

                ++mClearCount;
                mClearStage.Clear();
                ResetDungeonCollectionData();
            }

            /// <summary>
            /// Serializes as id, max stages, clear count, clear flag and open flag joined by
            /// ArraySep, then SlotSep, then the cleared stage IDs joined by SlotSep. Cleared stages
            /// 101 and 102 end as "…open" SlotSep "101" SlotSep "102", and an empty list ends with
            /// a single SlotSep.
            /// </summary>
            public string GetNetworkData()
            {
                string data = string.Empty;

                int open = BoolOfInt(IsOpen);
                int clear = BoolOfInt(IsClear);

                data = mID + Define.String.ArraySep +
                        mMaxClearStage.ToString() + Define.String.ArraySep +
                        mClearCount.ToString() + Define.String.ArraySep +
                        clear.ToString() + Define.String.ArraySep +
                        open.ToString();

                data += Define.String.SlotSep;

                int clearCount = 0;
                // The running counter finds the last element, so no separator follows it.
                foreach (var clear1 in mClearStage)
                {
                    ++clearCount;

                    if (clearCount == mClearStage.Count)
                        data += clear1.ToString();
                    else
                        data += clear1.ToString() + Define.String.SlotSep;
                }

                return data;
            }

            /// <summary>
            /// Stores the time and then ticks once at once, so the stored value is _Time - 1.
            /// </summary>
            public void SetTime(int _Time)
            {
                mEnterTime = _Time;
                SetTime();
            }

            /// <summary>
            /// One tick of the countdown. Entry is allowed once the value reaches 0 or below: 3
            /// becomes 2 and stays blocked, while 1 becomes 0 and opens.
            /// </summary>
            public void SetTime()
            {
                --mEnterTime;

                if (mEnterTime > 0)
                    IsEnter = false;
                else
                    IsEnter = true;
            }

            int BoolOfInt(bool _Bool)
            {
                if (_Bool == true)
                    return 1;
                else
                    return 0;
            }
        }

        /// <summary>
        /// One requirement: an item ID, the amount gathered and the amount needed.
        /// </summary>
        public class CollectionItem
        {
            public int mID;
            public int mCount;
            public int mMaxCount;

            public CollectionItem()
            {
                mID = 0;
                mCount = 0;
                mMaxCount = 0;
            }

            public CollectionItem(int _ID, int _Count, int _MaxCount)
            {
                mID = _ID;
                mCount = _Count;
                mMaxCount = _MaxCount;
            }
        }

        /// <summary>
        /// Progress of one stage. IsClearStage can be set from the item list through
        /// SetTableIdCount, or from the single point requirement mCollection through SetClearStage.
        /// </summary>
        public class GuilDungeonCollectionData
        {
            public int mStageID;
            public int mCount;

            public List<CollectionItem> mCollectionItems;
            public CollectionItem mCollection;

            public bool IsClearStage;

            public GuilDungeonCollectionData()
            {
                mStageID = 0;

                mCollectionItems = new List<CollectionItem>();
                mCollection = new CollectionItem();

                IsClearStage = false;
            }

            /// <summary>
            /// mCount starts at the same enter_limit as the dungeon. SetCollectionPoint leaves the
            /// item list empty and fills mCollection. If the stage table is missing, mCollection
            /// keeps its zeroed ID, count and maximum.
            /// </summary>
            public GuilDungeonCollectionData(int _ID)
            {
                mStageID = _ID;

                mCollection = new CollectionItem();

                Fensanix.ANewGDR.AData table =
                    GameDataRepository.Inst.GetContentsInfoTableData(25);

                mCount = table.GetValueInt(ContentsTableKey.enter_limit);

                SetCollectionPoint(_ID);

                IsClearStage = false;
            }

            /// <summary>
            /// Rebuilds the item list from the stage's Clear_Deliver slots, skipping IDs of 0 or
            /// below. Each item's needed amount comes from the slot's Value key, and gathered
            /// counts start at 0. The list is replaced before the table check, so a missing table
            /// leaves it empty.
            /// </summary>
            public void SetCollectionItem(int _StageID)
            {
                // CollectionItem의 List를 새로 생성
                mCollectionItems = new List<CollectionItem>();

                Fensanix.ANewGDR.AData table =
                    GameDataRepository.Inst.GetGuildStageTableData(_StageID);

                if (table == null)
                    return;

                for (int i = 0; i < GuildStageTabelKey.Clear_Deliver_Count; ++i)
                {
                    // table에 담겨져 있는 각각의 Clear_Deliver
                    int tableID =
                        table.GetValueInt(GuildStageTabelKey.Clear_Deliver + Define.String.ArraySep + (i + 1).ToString());

                    if (tableID <= 0)
                        continue;

                    // table에 담겨져 있는 각각의 Clear_Deliver의 value
                    int maxCount =
                        table.GetValueInt(
                            GuildStageTabelKey.Clear_Deliver +
                                Define.String.ArraySep + (i + 1).ToString() +
                                Define.String.ArraySep + GuildStageTabelKey.Value);

                    // CollectionItem 객체를 생성
                    CollectionItem CI =
                        new CollectionItem(tableID, 0, maxCount);

                    // List에 Collection Item을 add 해줌.
                    mCollectionItems.Add(CI);
                }
            }

            /// <summary>
            /// This also replaces mCollectionItems with an empty list. Calling it after
            /// SetCollectionItem discards the items just loaded.
            /// </summary>
            public void SetCollectionPoint(int _StageID)
            {
                // CollectionItem의 List를 새로 생성
                mCollectionItems = new List<CollectionItem>();

                Fensanix.ANewGDR.AData table =
                    GameDataRepository.Inst.GetGuildStageTableData(_StageID);

                if (table == null)
                    return;

                mCollection.mID = 8000001;
                mCollection.mCount = 0;
                mCollection.mMaxCount = table.GetValueInt(GuildStageTabelKey.Clear_Point);
            }

            /// <summary>
            /// Sets by list position, so an index outside the list throws.
            /// </summary>
            public void SetCount(int _Index, int _Count)
            {
                mCollectionItems[_Index].mCount = _Count;
            }

            /// <summary>
            /// Updates every item whose ID matches, then ANDs the "count &gt;= max" tests.
            /// IsClearStage is written on each pass, so after the loop it reflects all items. For
            /// items A 3/5 and B 2/2, setting A to 5 gives true. An empty list leaves IsClearStage
            /// unchanged.
            /// </summary>
            public void SetTableIdCount(int _TableID, int _Count)
            {
                bool allClear = true;
                foreach (CollectionItem CI in mCollectionItems)
                {
                    if (CI.mID == _TableID)
                        CI.mCount = _Count;

                    allClear &= CI.mCount >= CI.mMaxCount;
                    IsClearStage = allClear;
                }
            }

            /// <summary>
            /// Zeroes the gathered counts only; the needed amounts stay.
            /// </summary>
            public void Reset()
            {
                foreach (CollectionItem item in mCollectionItems)
                {
                    item.mCount = 0;
                }

                mCollection.mCount = 0;
                IsClearStage = false;
            }

            /// <summary>
            /// Clear by points alone. A count of 40 against a maximum of 50 gives false, and 50 or
            /// more gives true.
            /// </summary>
            public void SetClearStage()
            {
                if (mCollection.mCount >= mCollection.mMaxCount)
                    IsClearStage = true;
                else
                    IsClearStage = false;
            }
        }


        public UIReuseGrid mGuildDungeonGrid;
        public UIReuseScrollView mGuildDungeonScrollView;
        public UILabel mTitleLabel;

        public float mEnterTime;

        /// <summary>
        /// Entry point for opening the screen. Hide is passed as the top menu's close callback, and
        /// the rest of the flow continues in OnResponseGetGuildData.
        /// </summary>
        public void OnShow()
        {
            References._GamerData.SetGuildDungeonData();
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, base.Hide);

            NetworkProcessor.Inst.Request(
                new Net.Request.Guild.GuildDungeon.Info(
                    References._GamerData.myGuild.mNum), OnResponseGetGuildData);
        }

        /// <summary>
        /// Only the guild-not-joined result is handled specially: a message is shown, the stored
        /// guild number is reset to 0 and the top menus are hidden. Every failed result returns
        /// before any data is stored.
        /// </summary>
        public void OnResponseGetGuildData(Msg.ResultRequestServer _msg)
        {
            if(Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
            {
                if(_msg.result == Define.ServerResult.ERR_FAILED_GUILD_NOT_JOIN)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildError_AlreadyOut"));
                    References._GamerData.myGuild.mNum = 0;
                    LobbySceneLogic.Inst.topMenuUpperObject.AllHideUI();
                }
                return;
            }
                

            // Stores the server data first, so that Show(null) and then OnShow(object) build the
            // grid from it.
            References._GamerData.SetGuildDungeonData(_msg);
            Show(null);
        }

        /// <summary>
        /// Each call starts another onGachaTimer coroutine.
        /// </summary>
        protected override void OnShow(object _param)
        {
            SetPanel();
            SetLabel();

            StartCoroutine(onGachaTimer());
        }

        void Start()
        {
        }

        void SetPanel()
        {
            SetGuildDungeon(false);
        }

        void SetLabel()
        {
            mTitleLabel.text = StringTable.Get("$$Guild") + " " + StringTable.Get("$$Dungeon");
        }

        /// <summary>
        /// InitData runs only while the grid has no child cells. Each dungeon's clear state is
        /// recomputed with SetClearStage before it is added, so the cells show current flags.
        /// </summary>
        public void SetGuildDungeon(bool _Network)
        {
            if(mGuildDungeonGrid.transform.childCount == 0)
            {
                mGuildDungeonGrid.InitData(null, null, string.Empty);
            }

            mGuildDungeonGrid.ClearItem(false);

            foreach(GuilDungeonData data in References._GamerData.mGDDatas)
            {
                data.SetClearStage();
                mGuildDungeonGrid.AddItem(data, false);
            }
            mGuildDungeonGrid.UpdateAllCellData();
            mGuildDungeonGrid.ResetPosition();
        }

        /// <summary>
        /// Ticks the guild dungeon time once a second. Unity stops it when this object is
        /// deactivated or destroyed.
        /// </summary>
        IEnumerator onGachaTimer()
        {
            while (true)
            {
                yield return new WaitForSeconds(1);

                References._GamerData.SetGuildDungeonSetTime();
            }
        }

        public override void Hide()
        {
            base.Hide();
        }
    }
}
