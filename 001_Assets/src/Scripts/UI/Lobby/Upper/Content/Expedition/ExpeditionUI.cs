/*
 * Builds the lobby's expedition list and defines ExpeditionData, the per-row model that
 * ExpeditionSlot and the select window also read. SetExpedition clears the grid and adds one row
 * per running hunt from the gamer data, refreshing each row's remaining time and disabling its
 * guardians in the party window. It then adds a row for each client-side expedition id that is not
 * already running. Finally it counts running hunts and busy guardians for the header labels.
 * ExpeditionData loads its table row on first use and reads its name, level, gold and drop list
 * from it.
 */
using UnityEngine;
using System.Collections.Generic;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    public class ExpeditionUI : BaseSceneUI
    {
        /// <summary>
        /// There are two ways to build one: from a table id for an idle expedition, or from server
        /// hunt data for a running one.
        /// </summary>
        public class ExpeditionData
        {
            public int mTableId;
            public AData mTd;
            public bool IsHunting;
            public bool IsComplete;
            public List<int> mGuadrians;

            /// <summary>
            /// Server time at which the hunt ends; mRTime is this value minus the current server
            /// time, in seconds.
            /// </summary>
            public int mEndTime;
            public int mRTime;

            /// <summary>
            /// Duration in seconds derived from time_no. It stays 0 for idle expeditions and for
            /// any time_no other than 1, 4 or 10.
            /// </summary>
            public int mTotalTime;
            public int mTotalTimeInfo;  //NOTE: 1 : 1시간, 4 : 4시간,  10 : 10시간

            public ExpeditionData(int _TableId)
            {
                mTableId = _TableId;
                IsHunting = false;
                IsComplete = false;
                mGuadrians = new List<int>();
                // The idle constructor loads the table row straight away.
                mTd = GameDataRepository.Inst.GetExpedtionData(mTableId);
            }

            /// <summary>
            /// This constructor does not load mTd; each getter below loads it on first use.
            /// </summary>
            public ExpeditionData(Torvaria.ServerDataScheme.Hunt _Data)
            {
                mTableId = int.Parse(_Data.hunt_no);
                IsHunting = true;
                mEndTime = _Data.e_time;
                SetRemainTime((int)References._GamerData.nowTime);
                // Only a negative remainder counts as complete here; a remainder of exactly 0
                // becomes complete when the slot's SetBar runs.
                if (mRTime < 0)
                    IsComplete = true;
                else
                    IsComplete = false;
                mGuadrians = _Data.guardians;
                mTotalTimeInfo = _Data.time_no;

                // For example, time_no 4 gives 14400 seconds (4 × 3600).
                if (_Data.time_no == 1)
                    mTotalTime = 3600;
                else if (_Data.time_no == 4)
                    mTotalTime = 14400;
                else if (_Data.time_no == 10)
                    mTotalTime = 36000;
            }

            public void SetRemainTime(int _NowTime)
            {
                mRTime = mEndTime - _NowTime;
            }

            public string GetName()
            {
                // Loads the table row if it is still missing, which is always the case for data
                // built from a hunt.
                if (mTd == null)
                    mTd = GameDataRepository.Inst.GetExpedtionData(mTableId);

                var name = StringTable.GetExpeditionText(mTableId, ExpeditionTableKey.name, mTd);

                return name;
            }

            public string GetDesc()
            {
                if (mTd == null)
                    mTd = GameDataRepository.Inst.GetExpedtionData(mTableId);

                var desc = StringTable.GetExpeditionText(mTableId, ExpeditionTableKey.desc, mTd);

                return desc;
            }

            public int GetLevel()
            {
                if (mTd == null)
                    mTd = GameDataRepository.Inst.GetExpedtionData(mTableId);

                int level = mTd.GetValueInt(ExpeditionTableKey.lv);
                return level;
            }

            public int GetNeedPower()
            {
                if (mTd == null)
                    mTd = GameDataRepository.Inst.GetExpedtionData(mTableId);

                int power = mTd.GetValueInt(ExpeditionTableKey.need_power);
                return power;
            }

            public int GetGold()
            {
                if (mTd == null)
                    mTd = GameDataRepository.Inst.GetExpedtionData(mTableId);

                int gold = mTd.GetValueInt(ExpeditionTableKey.gold);
                return gold;
            }

            public Inventory.Item[] GetDrop()
            {
                if (mTd == null)
                    mTd = GameDataRepository.Inst.GetExpedtionData(mTableId);

                List<Inventory.Item> items = new List<Inventory.Item>();

                // Reads count_item_id drop entries. Each column name is the drop key, an
                // underscore, the 1-based entry number, an underscore, and the id or num key.
                // Empty entries are still returned, and callers hide any slot whose tableID is 0
                // or less.
                for (int i = 0; i < ExpeditionTableKey.count_item_id; i++)
                {
                    Inventory.Item item = new Inventory.Item();
                    item.tableID = mTd.GetValueInt(ExpeditionTableKey.drop + "_" + (i + 1).ToString() + "_" + ExpeditionTableKey.id);
                    item.stackCount = mTd.GetValueInt(ExpeditionTableKey.drop + "_" + (i + 1).ToString() + "_" + ExpeditionTableKey.num);
                    items.Add(item);
                }

                return items.ToArray();
            }


        }


        public ExpeditionPartyUI mExpeditionPartyUI;
        public UIReuseGrid mExpeditionGrid;

        public UILabel mTitle;

        public UISprite mMyIcon;

        public UILabel mTitleMyInfo;

        public UILabel mCount;

        public UILabel mGuardianCount;

        public UILabel mDesc;

        void Start()
        {
            SetLabel();
        }

        public void SetLabel()
        {
            mTitle.text = StringTable.Get(StringTable.eText.Expedition);
            mTitleMyInfo.text = StringTable.Get(StringTable.eText.MyInfo);
            mDesc.text = StringTable.Get(StringTable.eText.ExpeditionDesc);
        }

        public void Show()
        {
            Show(null);
        }

        protected override void OnShow(object _param)
        {
            // Rebuilds the client expedition list from the running hunts before drawing, so
            // SetExpedition's second loop sees current ids.
            References._GamerData.mExpeditionClientData.SetExpediton(References._GamerData.mExpeditions);
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);
            SetExpedition();
            SetIcon();
            
        }

        public void Refresh()
        {
            SetExpedition();
        }
        public void SetIcon()
        {
            mMyIcon.spriteName = References.GetIconName(References._GamerData.iconName);

        }

        public override void Hide()
        {
            base.Hide();
        }

        public void SetExpedition()
        {
            // The grid is initialised only while it has no children, which is on first use.
            if (mExpeditionGrid.transform.childCount == 0)
            {
                mExpeditionGrid.InitData(null, null, string.Empty);
            }
            mExpeditionGrid.ClearItem(true);
            // Clears all disabled-guardian marks so that the loop below can re-mark only the
            // guardians still out on a hunt.
            mExpeditionPartyUI.ResetDisableGuardian();
            int huntingCount = 0;
            int mGuardianCount = 0;
            foreach (var exData in References._GamerData.mExpeditions.Values)
            {
                // Refreshes each hunt's remaining seconds from the stored server time before its
                // row is added.
                exData.SetRemainTime((int)References._GamerData.nowTime);
                mExpeditionPartyUI.SetDisableGuardian(exData.mGuadrians);
                mExpeditionGrid.AddItem(exData);
                mGuardianCount += exData.mGuadrians.Count;
                huntingCount++;
            }

            // Ids that are already running were added by the first loop and are skipped here. Each
            // expedition therefore appears once, with running ones first.
            foreach (var expeditonID in References._GamerData.mExpeditionClientData.mExpeditions.Values)
            {
                ExpeditionData ad = null;

                if (References._GamerData.mExpeditions.ContainsKey(expeditonID))
                    continue;
                else
                {
                    ad = new ExpeditionData(expeditonID);
                    mExpeditionGrid.AddItem(ad);
                }
            }
            
            
            
            mExpeditionGrid.UpdateAllCellData();
            mExpeditionGrid.ResetPosition();
            // huntingCount includes every entry in mExpeditions, including completed hunts that
            // have not yet been ended.
            SetCount(huntingCount, mGuardianCount);
        }

        public void SetCount(int _Count, int _GuardianCount)
        {
            // Shows busy guardians against the size of the player's guardian list, and running
            // hunts against max_count.
            mGuardianCount.text = StringTable.Get(StringTable.eText.GuardianCount) + ": " + _GuardianCount.ToString()+"/"+References._GamerData.guardians.mGuardianList.Length.ToString();
            mCount.text =  StringTable.Get(StringTable.eText.ExpeditionCount) + ": " + _Count.ToString()+"/"+ExpeditionTableKey.max_count.ToString();
        }

    }
}
