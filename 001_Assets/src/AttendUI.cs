/*
 * Shows this month's attendance rewards as one pooled slot per day. OnShow picks the month from
 * server time and rebuilds the slots when the month changes, then calls Refresh. Refresh reads the
 * month table's sorted day ids and the player's last attended day, and fills each slot through
 * FromTable and GetSlot. Slots beyond the day count are hidden, not destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fensanix;

namespace Torvaria
{
    //출석부.. 이번 달 출석 보상(Datas/Table_RollBook_MM)을 날짜별 AttendRewardSlot 로 보여준다.
    //오늘 칸(GamerData.LastAttend)을 누르면 AttendRewardSlot 이 보상을 요청하고 Refresh 를 부른다.
    public class AttendUI : BaseSceneUI
    {
        //보상 한 개 (아이템이면 mItemId 와 개수, 재화면 종류와 양)
        public class AttendRewardData
        {
            public AttendRewardSlot.RewardType mType;
            public int mItemId;
            public int mCount;
            /// <summary>
            /// FromTable sets this to 1 for item rewards and 0 for crystal or gold. The
            /// three-argument constructor also passes 0.
            /// </summary>
            public int mMaxCount;

            public AttendRewardData()
            {
            }

            public AttendRewardData(AttendRewardSlot.RewardType _Type, int _ItemId, int _Count)
                : this(_Type, _ItemId, _Count, 0)
            {
            }

            public AttendRewardData(AttendRewardSlot.RewardType _Type, int _ItemId, int _Count, int _MaxCount)
            {
                mType = _Type;
                mItemId = _ItemId;
                mCount = _Count;
                mMaxCount = _MaxCount;
            }

            /// <summary>
            /// Leaves mMaxCount as it was.
            /// </summary>
            public void SetData(AttendRewardSlot.RewardType _Type, int _ItemId, int _Count)
            {
                mType = _Type;
                mItemId = _ItemId;
                mCount = _Count;
            }

            //출석 테이블(item, item_count, cash, gold) 한 줄의 보상
            public static AttendRewardData FromTable(ANewGDR.AData _Td)
            {
                // Fields are checked in order: item, then cash, then gold. For example, item 0 and
                // cash 50 gives a Crystal reward of 50, whatever gold holds.
                int item = _Td.GetValueInt(AttendTableKey.item);
                if (item > 0)
                {
                    return new AttendRewardData(AttendRewardSlot.RewardType.Item, item, _Td.GetValueInt(AttendTableKey.item_count), 1);
                }

                int cash = _Td.GetValueInt(AttendTableKey.cash);
                if (cash > 0)
                {
                    return new AttendRewardData(AttendRewardSlot.RewardType.Crystal, 0, cash, 0);
                }

                // Gold is the fallback and is returned even when the gold column is 0.
                return new AttendRewardData(AttendRewardSlot.RewardType.Gold, 0, _Td.GetValueInt(AttendTableKey.gold), 0);
            }
        }

        public UILabel      mTitle;
        public UILabel      mDesc;
        public UIGrid       mSlotGrid;
        public GameObject   mAttendSlot;

        /// <summary>
        /// A pool that only grows. Clear is the only place slots are destroyed.
        /// </summary>
        private List<AttendRewardSlot> mSlots = new List<AttendRewardSlot>();
        /// <summary>
        /// Stays 0 until the first OnShow, and Refresh does nothing while it is 0.
        /// </summary>
        private int mMonth;
        private bool mIsAuto;

        //이번 달 (서버 시간 기준)
        public static int GetMonth()
        {
            double now = (References._GamerData != null) ? Convert.ToDouble(References._GamerData.nowTime) : 0;
            // nowTime is treated as seconds since the Unix epoch, then shifted to device local
            // time. With no GamerData the time is 0, so the month may come out as 1 or 12
            // depending on the time zone.
            DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(now).ToLocalTime();
            return date.Month;
        }

        //_IsAuto : 로비에 들어와서 저절로 띄운 경우 (true) / 메뉴에서 연 경우 (false)
        protected override void OnShow(object _param)
        {
            // True only when the parameter is a boxed true. Null or any other type counts as a
            // menu open.
            mIsAuto = (_param is bool) && (bool)_param;
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.Button1);

            int month = GetMonth();
            // On a month change the old month's slots are destroyed, so the new table's days get
            // fresh slots.
            if (mMonth != month)
            {
                Clear();
                mMonth = month;
            }

            if (mTitle != null)
            {
                mTitle.text = month.ToString() + StringTable.Get("$$Month") + " " + StringTable.Get("$$Attend");
            }
            if (mDesc != null)
            {
                mDesc.text = StringTable.Get("$$AttendDesc");
            }

            Refresh();
        }

        public bool IsAuto
        {
            get { return mIsAuto; }
        }

        //출석 상태(체크)를 다시 그린다.
        public void Refresh()
        {
            if (References._GamerData == null || mMonth == 0)
            {
                return;
            }

            List<int> days = GetDays(mMonth);

            int lastAttend = References._GamerData.LastAttend(References._GamerData.mAttendInfo);
            // canReward tells whether the lastAttend day is still waiting to be claimed today.
            bool canReward = References._GamerData.GetAttendReward(References._GamerData.mAttendInfo);

            for (int i = 0; i < days.Count; ++i)
            {
                ANewGDR.AData td = GameDataRepository.Inst.GetAttendData(mMonth, days[i]);
                if (td == null)
                {
                    continue;
                }

                AttendRewardSlot slot = GetSlot(i);
                if (slot == null)
                {
                    // GetSlot returns null only when no slot prefab is set. The loop stops there,
                    // because no further slots can be made.
                    break;
                }

                int day = days[i];
                // With lastAttend 5 and canReward true, days 1 to 4 are checked and day 5 is
                // today. With canReward false, days 1 to 5 are checked and no day is today.
                bool isAttend = day < lastAttend || (day == lastAttend && !canReward);
                bool isToday = (day == lastAttend && canReward);

                slot.InitAttend(AttendRewardData.FromTable(td), day, isAttend, false, false);

                if (slot.mSelect != null)
                {
                    slot.mSelect.SetActive(isToday);
                }
            }

            // Hides leftover slots when this month has fewer days than the pool holds.
            for (int i = days.Count; i < mSlots.Count; ++i)
            {
                mSlots[i].gameObject.SetActive(false);
            }

            if (mSlotGrid != null)
            {
                mSlotGrid.Reposition();
            }
        }

        //달 테이블의 날짜(id)들
        List<int> GetDays(int _Month)
        {
            List<int> days = new List<int>();
            // The table handle is looked up with the month minus one.
            Hashtable table = ANewGDR.Inst.GetTable(GameDataRepository.GetHandleAttend(_Month - 1));
            if (table == null)
            {
                return days;
            }

            foreach (DictionaryEntry obj in table)
            {
                int id;
                // Keys that are not numbers, or are not positive, are left out. Hashtable order is
                // undefined, so the list is sorted to keep the days in ascending order.
                if (int.TryParse(obj.Key.ToString(), out id) && id > 0)
                {
                    days.Add(id);
                }
            }
            days.Sort();
            return days;
        }

        AttendRewardSlot GetSlot(int _Index)
        {
            // Creates slots lazily until the index exists. They are parented to the grid when
            // there is one, otherwise to the window.
            while (mSlots.Count <= _Index)
            {
                if (mAttendSlot == null)
                {
                    return null;
                }

                Transform parent = (mSlotGrid != null) ? mSlotGrid.transform : window.transform;
                GameObject obj = Util.InstantiatePrefab(mAttendSlot, parent);
                obj.SetActive(true);
                mSlots.Add(obj.GetComponent<AttendRewardSlot>());
            }

            mSlots[_Index].gameObject.SetActive(true);
            return mSlots[_Index];
        }

        void Clear()
        {
            foreach (AttendRewardSlot slot in mSlots)
            {
                if (slot != null)
                {
                    Destroy(slot.gameObject);
                }
            }
            mSlots.Clear();
        }

        public override void Hide()
        {
            // The close sound plays before the base class hides the window.
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.UIClose);
            base.Hide();
        }
    }
}
