//using Infomation;
using System;
using System.Collections.Generic;
using Torvaria.ServerDataScheme;

namespace Torvaria
{
    /// <summary>
    /// Event window bounds in the same integer time units passed to the IsOpen checks; both bounds
    /// are exclusive.
    /// </summary>
    public class EventTimeInfo
    {
        public int mEndTime;
        public int mBeginTime;
    }

    public class CrystalParchasePercentInfo
    {
        public EventTimeInfo mEventTimeInfo;
        /// <summary>
        /// Not created by the constructor, so it stays null until assigned.
        /// </summary>
        public List<int> mBonusCrystals;

        public CrystalParchasePercentInfo()
        {
            mEventTimeInfo      = new EventTimeInfo();
        }
        // 시약 구매 이벤트 인지?
        public bool IsOpen(int _NowTime)
        {
            // True only strictly inside the window: a time equal to mBeginTime or mEndTime counts
            // as closed.
            return _NowTime > mEventTimeInfo.mBeginTime && _NowTime < mEventTimeInfo.mEndTime;
        }
            
    }

    public class HotTimeEventReward
    {
        public float mGoldPercent;
        public float mExpPercent;

        public void SetReward(float _Gold, float _mExp)
        {
            mGoldPercent        = _Gold;
            mExpPercent         = _mExp;
        }
    }

    /// <summary>
    /// Weekday hot-time bonuses: rewards are keyed by day index, and the open hours come from
    /// SetTime as [startHour, endHour] pairs.
    /// </summary>
    public class HotTimeEvent
    {
        public EventTimeInfo                            mEventTimeInfo;
        Dictionary<int, HotTimeEventReward>             mReward;
        List<int[]>                                     mEndTime;

        public HotTimeEvent()
        {
            mEventTimeInfo                      = new EventTimeInfo(); 
            mReward                             = new Dictionary<int, HotTimeEventReward>();
            mEndTime                            = new List<int[]>();
        }
        
        public void SetEvent(HotTimeEventInfo _Info)
        {
            var vReward                         = new HotTimeEventReward();
            // Server values are percents turned into fractions, e.g. gold 50 becomes 0.5, and zero
            // or negative becomes 0. Dictionary.Add throws on a repeated no, and no must match a
            // GetDayIndex value for the reward to be found.
            vReward.SetReward(_Info.gold > 0 ? _Info.gold / 100.0f : 0, _Info.exp > 0 ? _Info.exp / 100.0f : 0);
            mReward.Add(_Info.no, vReward);
        }
        
        public void SetTime(List<int[]> _Time)
        {
            // Keeps the caller's list by reference instead of copying it.
            mEndTime                            = _Time;
        }
        
        public float GetGoldPercent(DateTime _NowTime)
        {
            // A weekday with no reward entry yields 0.0f.
            var vIndex                          = GetDayIndex(_NowTime.DayOfWeek);
            if (mReward.ContainsKey(vIndex))
            {
                return mReward[vIndex].mGoldPercent;
            }
            return 0.0f;
        }

        public float GetExpPercent(DateTime _NowTime)
        {
            var vIndex                          = GetDayIndex(_NowTime.DayOfWeek);
            if (mReward.ContainsKey(vIndex))
            {
                return mReward[vIndex].mExpPercent;
            }
            return 0.0f;
        }

        /// <summary>
        /// Maps Monday to 1 through Sunday to 7, unlike DayOfWeek, where Sunday is 0; the final 0
        /// is reached only for values outside the enum.
        /// </summary>
        public int GetDayIndex(DayOfWeek _DayOfWeek)
        {
            if (_DayOfWeek == DayOfWeek.Monday)
            {
                return 1;
            }
            else if (_DayOfWeek == DayOfWeek.Tuesday)
            {
                return 2;
            }
            else if (_DayOfWeek == DayOfWeek.Wednesday)
            {
                return 3;
            }
            else if (_DayOfWeek == DayOfWeek.Thursday)
            {
                return 4;
            }
            else if (_DayOfWeek == DayOfWeek.Friday)
            {
                return 5;
            }
            else if (_DayOfWeek == DayOfWeek.Saturday)
            {
                return 6;
            }
            else if (_DayOfWeek == DayOfWeek.Sunday)
            {
                return 7;
            }
            return 0;
        }

        public string GetTime(double _NowTime)
        {
            var vTime                           = GamerData.GetDateTime(_NowTime);
            // Returns the first pair whose hours contain the current hour, with the end hour
            // exclusive, e.g. [18, 20] at 19:30 gives "18:00 ~ 20:00". Null or short entries are
            // skipped, and no match gives "00:00 ~ 00:00".
            for (int i = 0; i < mEndTime.Count; ++i)
            {
                if(mEndTime[i] == null || mEndTime[i].Length < 2)   continue;

                if (mEndTime[i][0] <= vTime.Hour && mEndTime[i][1] > vTime.Hour)
                {
                    return mEndTime[i][0].ToString("00") + ":00 ~ " + mEndTime[i][1].ToString("00") + ":00";
                }
            }
            return "00:00 ~ 00:00";
        }

        public bool IsOpen(int _NowTime)
        {
            // Open only when the time is strictly inside the event dates and its hour falls in one
            // of the SetTime windows, using the same hour test as GetTime.
            if (_NowTime > mEventTimeInfo.mBeginTime && _NowTime < mEventTimeInfo.mEndTime)
            {
                var vTime                           = GamerData.GetDateTime(_NowTime);
                for (int i = 0; i < mEndTime.Count; ++i)
                {
                    if(mEndTime[i] == null || mEndTime[i].Length < 2)   continue;
                    if (mEndTime[i][0] <= vTime.Hour && mEndTime[i][1] > vTime.Hour)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

    }
}
