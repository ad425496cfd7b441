/*
 * Runs the infinite dungeon lobby screen, showing the player's best floor and clear time,
 * remaining daily entries, the time until entries reset, and a reward list. Show() requests the
 * endless record only while GamerData.mServerEnter.EnterEndless is false. OnResponseGetInfo sets
 * that flag and stores the record in GamerData.infiniteRecord, so later opens reuse it.
 * OnShow(object) fills every widget from that shared record and starts a one-second countdown when
 * the reset time is still ahead. The nested UserRecord and Record classes hold per-user floor and
 * time data, and Quick_Sort orders UserRecords by them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
//using NetUtils;
using Torvaria.Msg;
using System;
using Torvaria.ServerDataScheme;
using static Torvaria.Net.Request.Endless;
using LitJson;

namespace Torvaria
{
    public class InfiniteDungeonUI : BaseSceneUI
    {

        public InfiniteRaidUI mInfiniteRaidUI;
        public UIReuseGrid mRewardGrid;
        public UIReuseScrollView mRewardScroll;
        public UISprite mMyIcon;
        public UILabel mMyName, mMyLevel, mMyFloor, mMyClearTime, mEnterCount, mReEnterTime, mTitle, mTitleMyInfo;
        public UILabel mNameLabel, mMyInfoLabel, mMyRecordLabel, mEnterCountLabel, mReEnterTimeLabel, mRewardLabel;
        public UILabel[] mBtnLabels;

        /// <summary>
        /// mCount is the number of entries left today; SetEnterCount computes it, and SetTime and
        /// OnClickSetParty read it. mEnterTime is the seconds left until the record's end time.
        /// </summary>
        int mCount, mEnterTime;
        bool IsEnter;
        /// <summary>
        /// Pairs a user's id and icon with a Record of floor and time.
        /// </summary>
        public class UserRecord
        {
            public string mID;
            public int mLevel;
            public int mUserNum;
            public string mIcon;
            public Record mRecord;

            public UserRecord()
            {
                mID = string.Empty;
                mIcon = string.Empty;
                mRecord = new Record(mID);
            }
            public UserRecord(string _Id, string _Icon)
            {
                mID = _Id;
                mIcon = _Icon;
                mRecord = new Record(_Id);
            }

            public UserRecord(string _Id, string _Icon, Record _Recrod)
            {
                mID = _Id;
                mIcon = _Icon;
                mRecord = _Recrod;
            }

            /// <summary>
            /// Copies the id and icon, then copies only floor and time into a new Record.
            /// </summary>
            public UserRecord(Torvaria.UserRecord _Data)
            {
                mID = _Data.mID;
                mIcon = _Data.mIcon;
                mRecord = new Record(mID);
                mRecord.SetRecord(_Data.mRecord);
            }

            public void SetRecord(Record _Record)
            {
                mRecord.SetRecord(_Record);
            }

            public void SetRecord(int _Floor, float _Time)
            {
                mRecord.SetRecord(_Floor, _Time);
            }
        }
        /// <summary>
        /// Endless-mode progress: entries used today, current and best floor, floor list, clear
        /// time in seconds, end time and raid flags.
        /// </summary>
        [System.Serializable]
        public class Record
        {
            private int mCount;
            private int mFloor;
            private int mMaxFloor;
            private float mTime;
            public int mEndTime;
            public List<int> mFloors;
            public bool IsRaid;
            public int mRaidPercent;

            /// <summary>
            /// Only floor and time are zeroed here; the other fields keep their defaults.
            /// </summary>
            public Record(string _UserID)
            {
                mFloor = 0;
                mTime = 0f;
            }
            /// <summary>
            /// Copies the server's data: entries used, current and max floor, floor list and end
            /// time. mTime is left unchanged.
            /// </summary>
            public void SetRecord(EndlessData _Data)
            {
                mCount = _Data.count;
                mFloor = _Data.step_no;
                mMaxFloor = _Data.step_max;
                mFloors = _Data.steps;
                mEndTime = _Data.e_time;
            }
            public void SetRecord(int _Floor, float _Time)
            {
                mFloor = _Floor;
                mTime = _Time;
            }

            /// <summary>
            /// Like the Torvaria.Record overload below, this copies only floor and time.
            /// </summary>
            public void SetRecord(Record _Record)
            {
                mFloor = _Record.floor;
                mTime = _Record.time;
            }
            public void SetRecord(Torvaria.Record _Record)
            {
                mFloor = _Record.mFloor;
                mTime = _Record.mTime;
            }
            public int floor
            {
                get { return mFloor; }
                set { mFloor = value; }
            }
            public int maxfloor
            {
                get { return mMaxFloor; }
                set { mMaxFloor = value; }
            }
            public float time
            {
                get { return mTime; }
                set { mTime = value; }
            }
            public int count
            {
                get { return mCount; }
                set { mCount = value; }
            }
            /// <summary>
            /// Formats mTime seconds as "mm : ss". For example, 125.4 gives minutes Floor(2.09) = 2
            /// and remainder 5.4, shown as "02 : 05".
            /// </summary>
            public string GetTime()
            {
                string Result = string.Empty;
                float a = mTime;
                float Time = Mathf.Floor(a / 60);
                float _Total = a % 60;
                Result = Time.ToString("00") + " : " + _Total.ToString("00");
                return Result;
            }
        }
        /// <summary>
        /// The server is asked only on the first open in a session; later opens go straight to the
        /// stored record.
        /// </summary>
        public void Show()
        {
            if (References._GamerData.mServerEnter.EnterEndless == false)
            {
                NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Endless.Info(), OnResponseGetInfo);
            }
            else
            {
                Show(null);
            }
        }
        public void OnResponseGetInfo(ResultRequestServer _msg)
        {
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
            {
                return;
            }
            // Setting the flag makes later Show() calls skip the request.
            References._GamerData.mServerEnter.EnterEndless = true;
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            EndlessData slm = JsonMapper.ToObject<EndlessData>(_msg.data["endless"].ToJson());
            References._GamerData.infiniteRecord.SetRecord(slm);
            // Once the end time has passed, the daily count goes back to 0, so every entry is
            // available again.
            if(References._GamerData.infiniteRecord.mEndTime <= References._GamerData.nowTime)
            {
                References._GamerData.infiniteRecord.count = 0;
            }
            Show(null);
        }

        /// <summary>
        /// SetEnterCount runs before SetTime because SetTime reads the mCount it computes.
        /// </summary>
        protected override void OnShow(object _param)
        {
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);
            SetReward();
            SetPanel();
            SetLabel();
            SetEnterCount();
            // Seconds left = end time - now, and the countdown starts only while that is positive.
            mEnterTime = References._GamerData.infiniteRecord.mEndTime - (int)References._GamerData.nowTime;
            SetTime(mEnterTime);
            if (mEnterTime > 0)
                StartCoroutine(onGachaTimer());
        }
        #region Record
        public void SetIcon()
        {
            mMyIcon.spriteName = References.GetIconName(References._GamerData.iconName);
        }

        private void SetPanel()
        {
            SetIcon();
            mMyName.text = References._GamerData.userId;
            mMyLevel.text = "Lv." + References._GamerData.teamLevel.ToString();
            mMyFloor.text = References._GamerData.infiniteRecord.maxfloor + " " + StringTable.Get("$$Floor");
            mMyClearTime.text = References._GamerData.infiniteRecord.GetTime();
        }
        private void SetLabel()
        {
            mTitleMyInfo.text = StringTable.Get("$$MyInfo");
            mTitle.text = StringTable.Get("$$InfiniteDungeon");
            mNameLabel.text = StringTable.Get("$$UDRewardLabel");
            mMyInfoLabel.text = StringTable.Get("$$My") + " " + StringTable.Get("$$Information");
            mMyRecordLabel.text = StringTable.Get("$$Best") + " " + StringTable.Get("$$Record");
            mEnterCountLabel.text = StringTable.Get("$$EnterCount");
            mReEnterTimeLabel.text = StringTable.Get("$$ReEnberCount");
            mBtnLabels[0].text = StringTable.Get("$$PartyMember");
            mBtnLabels[1].text = StringTable.Get("$$UDPass");
        }
        #endregion

        /// <summary>
        /// Adds reward rows for table ids 5, 10, 15 and so on, while GetUDTableData returns data;
        /// the first missing id ends the list. InitData runs only while the grid has no children.
        /// </summary>
        public void SetReward()
        {
            if (mRewardGrid.transform.childCount == 0)
            {
                mRewardGrid.InitData(null, null, string.Empty);
            }

            mRewardGrid.ClearItem(true);
            int i = 5;
            while(true)
            {
                Fensanix.ANewGDR.AData _userData = GameDataRepository.Inst.GetUDTableData(i);
                if (_userData == null)
                    break;
                mRewardGrid.AddItem(i, false);
                i += 5;
            }
          
            mRewardGrid.UpdateAllCellData();
            mRewardScroll.ResetPosition();
        }
        /// <summary>
        /// For example, a limit of 3 with 1 entry used gives mCount 2 and the text "2/3".
        /// </summary>
        public void SetEnterCount()
        {
            Fensanix.ANewGDR.AData _userData = GameDataRepository.Inst.GetContentsInfoTableData((int)Define.ID.InfiniteDungeon);
            int _EnterCount = _userData.GetValueInt(ContentsTableKey.enter_limit);
            mCount = _EnterCount - References._GamerData.infiniteRecord.count;
            mEnterCount.text = mCount.ToString() + "/" + _EnterCount.ToString();
        }
        private void Swap(ref UserRecord x, ref UserRecord y)
        {
            UserRecord temp = x;
            x = y;
            y = temp;
        }
        /// <summary>
        /// Sorts in place with the first element as pivot, using inclusive bounds (call with 0 and
        /// length - 1). A higher floor, or the same floor with a lower time, moves before the
        /// pivot, so the result runs floor descending, then time ascending.
        /// </summary>
        private void Quick_Sort(UserRecord[] arr, int left, int right)
        {
            if (right > left)
            {
                UserRecord pivot = arr[left];
                int s1 = left;
                for (int i = left + 1; i <= right; i++)
                {
                    if (arr[i].mRecord.floor > pivot.mRecord.floor)
                    {
                        s1++;
                        Swap(ref arr[i], ref arr[s1]);
                    }
                    else if (arr[i].mRecord.floor == pivot.mRecord.floor)
                    {
                        if (arr[i].mRecord.time < pivot.mRecord.time)
                        {
                            s1++;
                            Swap(ref arr[i], ref arr[s1]);
                        }
                    }
                }
                // Puts the pivot in its final slot s1, then sorts each side.
                Swap(ref arr[left], ref arr[s1]);
                Quick_Sort(arr, left, s1 - 1);
                Quick_Sort(arr, s1 + 1, right);
            }
        }

        /// <summary>
        /// Ticks once a second. When mEnterTime passes zero, SetTime switches to the entry-possible
        /// text.
        /// </summary>
        IEnumerator onGachaTimer()
        {
            while (true)
            {
                yield return new WaitForSeconds(1f);
                mEnterTime--;
                SetTime(mEnterTime);
            }
        }
        /// <summary>
        /// While entries remain, the entry-possible text shows whatever the time. Otherwise the
        /// countdown shows until it reaches zero, and IsEnter records which case applies.
        /// </summary>
        private void SetTime(int _Time)
        {
            if (mCount > 0)
            {
                mReEnterTime.text = StringTable.Get("$$EnterNoSpace") + " " + StringTable.Get("$$Possibility");
                mReEnterTimeLabel.text = string.Empty;
                IsEnter = true;
                return;
            }
            if (_Time <= 0)
            {
                mReEnterTime.text = StringTable.Get("$$EnterNoSpace") + " " + StringTable.Get("$$Possibility");
                mReEnterTimeLabel.text = string.Empty;
                IsEnter = true;
            }
            else
            {
                IsEnter = false;
                // For example, 3725 seconds gives 1 hour, 2 minutes and 5 seconds, shown as "(01 :
                // 02 : 05)".
                int _Time3 = _Time / 60 / 60;
                int _Total3 = _Time - (_Time3 * 60 * 60);
                int _Time4 = _Total3 / 60;
                _Total3 -= (_Time4 * 60);
                int _Time5 = _Total3;
                mReEnterTimeLabel.text = StringTable.Get("$$ReEnberCount");
                mReEnterTime.text = "(" + _Time3.ToString("00") + " : " + _Time4.ToString("00") + " : " + _Time5.ToString("00") + ")";
            }
        }

        /// <summary>
        /// Blocks entry when no entries remain, and marks the run as non-raid before opening the
        /// party screen.
        /// </summary>
        public void OnClickSetParty()
        {
            if (mCount <= 0)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NonCount"));
                return;
            }
            References._GamerData.infiniteRecord.IsRaid = false;
            References._GamerData.selectPartyID = (int)Define.ID.InfiniteDungeon;
            LobbySceneLogic.Inst.partyInfoUI.Show(null);
        }

        public void OnClickRaid()
        {
            mInfiniteRaidUI.Show(null);
        }

        public override void Hide()
        {
            base.Hide();
        }
        /// <summary>
        /// Closes the screen through Hide.
        /// </summary>
        public void Close()
        {
            Hide();
        }
    }
}
