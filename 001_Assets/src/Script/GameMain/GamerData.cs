/*
 * Holds the logged-in player's state in one object that server-reply handlers fill and screens
 * read. Reply readers take the "user" object from ResultRequestServer.data and read it through
 * Has, Int and Double, which turn missing or unparsable values into 0. Most setters change a field
 * only when its key is present, so a partial reply leaves the other fields alone. Time is kept as
 * server seconds since the Unix epoch in nowTime: NowTimePass sets it from a reply, and TimePass
 * rolls the daily reset, the hot-time flag and ticket and skill point recharge. Day, hour and
 * weekday checks convert those seconds to the device's local time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Fensanix;
using Torvaria.Msg;

namespace Torvaria
{
    /// <summary>
    /// 로그인한 플레이어의 데이터.
    /// 서버 응답(LitJson JsonData)을 받은 곳에서 Set... 으로 채우고, 화면들이 읽는다.
    /// 시간은 서버 시각(1970-01-01 UTC 부터의 초)이다.
    /// </summary>
    public partial class GamerData
    {
        #region Types
        /// 플레이 중인 스테이지의 종류
        public enum StageType
        {
            Normal,
            Hard,
            Hell,
            Daily,
            Training,
            Bonus,
            Bounty,
            EpicStage,
            Infinite,
            PvP,
            SuperiorPvP,
            GuildDungeon,
            WorldBoss,
        }

        /// 스테이지가 끝나고 돌아갈 곳
        public enum StageEndType
        {
            Lobby,
            Stage,
            NextStage,
            World,
            GuardianList,
            GuardianEquip,
            Gacha,
            EventShop,
        }

        /// 출석/접속/서버 오픈 이벤트: 받은 날들과 보상
        public class AttendInfo
        {
            /// <summary>
            /// IsOpen treats an id of zero or below as no event, so a never-filled AttendInfo is
            /// always closed.
            /// </summary>
            public int mID;
            public int mVersion;
            /// 이벤트 기간 (서버 초)
            public int mBeginTime;
            public int mEndTime;
            /// 다음 보상을 받을 수 있는 시각
            public int mETime;
            public DateTime mEndDate;
            /// 아직 한 번도 받지 않았는지
            public bool IsFrist = true;
            /// 보상을 받은 날(번호)들
            public List<int> mAttends = new List<int>();
            /// 날(번호) -> 보상들
            public Dictionary<int, List<AttendUI.AttendRewardData>> mRewardDatas = new Dictionary<int, List<AttendUI.AttendRewardData>>();

            /// <summary>
            /// A begin or end time of 0 leaves that side unbounded, and the end is exclusive.
            /// Example: with mBeginTime 1000 and mEndTime 2000, now 999 is closed, 1000 is open and
            /// 2000 is closed again.
            /// </summary>
            public bool IsOpen(int _nowTime)
            {
                if (mID <= 0) return false;
                if (mBeginTime > 0 && _nowTime < mBeginTime) return false;
                if (mEndTime > 0 && _nowTime >= mEndTime) return false;
                return true;
            }
        }

        /// 하루 세 번 무료로 들어가는 콘텐츠의 입장 기록
        public class EnterInfo
        {
            public int mId;
            public int mEndTime;
            public bool IsFristEnter;
            public bool IsSecondEnter;
            public bool IsThirdEnter;

            /// <summary>
            /// Any positive server value marks that entry as used; zero or less marks it free. The
            /// id and end time are left as they were.
            /// </summary>
            public void Set(ServerDataScheme.EnterTime _time)
            {
                IsFristEnter = _time.first > 0;
                IsSecondEnter = _time.second > 0;
                IsThirdEnter = _time.third > 0;
            }

            /// 이벤트 상점 (user.e_shop: no, e_time, first, second, third)
            public void Set<T>(T _shop)
            {
                if (_shop == null) return;
                // Round-trips the value through JSON so any object with these field names can be
                // read with the same key helpers. A value that does not serialize to a JSON object
                // leaves every field unchanged.
                JsonData d = JsonMapper.ToObject(JsonMapper.ToJson(_shop));
                if (!d.IsObject) return;
                // Prefers "no" and falls back to "shop_no"; when neither key exists the id becomes
                // 0.
                mId = Has(d, "no") ? Int(d, "no") : Int(d, "shop_no");
                mEndTime = Int(d, "e_time");
                IsFristEnter = Int(d, "first") > 0;
                IsSecondEnter = Int(d, "second") > 0;
                IsThirdEnter = Int(d, "third") > 0;
            }
        }

        /// 서버에 들어온 뒤 처음 들어간 콘텐츠 (false: 아직 안 들어가 처음 열 때 서버에서 받는다)
        public class ServerEnter
        {
            public bool EnterEndless = false;
            public bool OpenEndless = false;
            public bool EnterAchievement = false;
            public bool EnterMission = false;
            /// <summary>
            /// The only flag that starts true; Init must restore the same defaults as these
            /// initializers.
            /// </summary>
            public bool SpecialGoodsEvent = true;

            /// <summary>
            /// Resets every flag to its initial value, so a new server entry behaves like a freshly
            /// made object.
            /// </summary>
            public void Init()
            {
                EnterEndless = false;
                OpenEndless = false;
                EnterAchievement = false;
                EnterMission = false;
                SpecialGoodsEvent = true;
            }
        }

        /// 오늘 충전(리셋)한 횟수들
        public class RefreshCount
        {
            public class WMode
            {
                public bool reward;
            }

            public int mTicket;
            public int mSPoint;
            public int mMissionCount;
            public int mShopRefesh;
            public int mPvPShopRefresh;
            public int mSPvPShopRefresh;
            public int mGuildShopRefresh;
            public int mVipShopRefresh;
            public int mSoulStoneShopRefresh;
            public int mPvPCountRefresh;
            public int mSPvPCountRefresh;
            public WMode mWMode = new WMode();
        }

        /// 새로 생긴 것 알림 (패키지, VIP 상품, 월정액)
        public class NewData
        {
            public Hashtable IsPackageEvents = new Hashtable();   // 이벤트 번호(int) -> 새로 생겼나(bool)
            public int mPackageEventId;
            public bool IsVipOnce;
            public bool IsVipWeek;
            public int mVipWeekETime;
            public bool IsMonthPay;
            public int mMonthPayTime;
        }

        /// 하루 횟수 제한이 있는 일들 (친구 삭제...)
        public class RefreshInfo
        {
            public class CountInfo
            {
                public int mCount;
                public int mResetTime;
            }

            public CountInfo mFriendKickInfo = new CountInfo();

            /// 날이 바뀌었으면 횟수를 지운다
            public void SetRefresh(double _nowTime)
            {
                // mResetTime starts at 0, so the first call always clears the count and sets the
                // next local midnight. Later calls clear it only once that midnight has passed.
                if (_nowTime >= mFriendKickInfo.mResetTime)
                {
                    mFriendKickInfo.mCount = 0;
                    mFriendKickInfo.mResetTime = NextDayTime(_nowTime);
                }
            }
        }

        /// 보너스 스테이지의 입장 횟수
        public class BonusStageEnterInfo
        {
            public Dictionary<int, BonusStageCount> mCounts = new Dictionary<int, BonusStageCount>();

            /// <summary>
            /// Creates a zeroed entry the first time a contents id is asked for, so the result is
            /// never null.
            /// </summary>
            public BonusStageCount GetCount(int _contentsID, int _nowTime)
            {
                BonusStageCount count;
                if (!mCounts.TryGetValue(_contentsID, out count))
                {
                    count = new BonusStageCount();
                    count.contentsID = _contentsID;
                    mCounts.Add(_contentsID, count);
                }

                // Once the reset time has passed the count refills to max and the reset time drops
                // to 0, so the refill happens only once. Example: max 3, count 0, resetTime 5000,
                // now 5000 gives count 3 and resetTime 0.
                if (count.resetTime > 0 && _nowTime >= count.resetTime)
                {
                    count.count = count.max;
                    count.resetTime = 0;
                }
                return count;
            }
        }

        /// 원정: 보낼 수 있는 원정들
        public class ExpeditionClientData
        {
            /// 순서 -> 원정 테이블 번호
            public Dictionary<int, int> mExpeditions = new Dictionary<int, int>();

            /// <summary>
            /// Rebuilds the order map from the expedition table, numbering ids from 0 in ascending
            /// order. Example: table rows 3, 1, 7 give 0→1, 1→3, 2→7. A missing table leaves the
            /// map empty.
            /// </summary>
            public void SetExpediton(Dictionary<int, ExpeditionUI.ExpeditionData> _hunting)
            {
                mExpeditions.Clear();

                Hashtable table = GameDataRepository.Inst.GetExpedtionData();
                if (table == null) return;

                int index = 0;
                foreach (int id in SortedIds(table))
                {
                    mExpeditions.Add(index++, id);
                }
            }
        }

        /// 채팅: 오늘 보낸 수
        public class ChatUserData
        {
            public int count;
            public int e_time;
        }

        /// PvP(리그) 입장 정보
        public class PvPInfo
        {
            public int count;
            public int n_time;
            public int e_time;
            public int t_rank;
        }
        #endregion

        #region Account
        public string Id = string.Empty;
        public string uuId = string.Empty;
        public string userId = string.Empty;
        public int userNum;
        public string iconName = string.Empty;
        public string chatting_ip = string.Empty;
        /// 빌드 종류 (google, onestore)
        public string buildType = "google";
        public string notice = string.Empty;
        public bool IsTutorial = false;
        #endregion

        #region Level and currencies
        /// <summary>
        /// GetTicketMax looks up this level in the team level table, so it decides the ticket cap.
        /// </summary>
        public int teamLevel = 1;
        public int teamExp;
        /// 로그인했을 때의 레벨 (레벨업 알림용)
        public int loginTeamLevel = 1;
        /// 레벨 업 창을 마지막으로 보여 준 레벨
        public int levelUpTeamLevel;

        /// <summary>
        /// SetPayment fills these, and TimePass calls SetResetCount on gold and crystal on every
        /// tick.
        /// </summary>
        public PaymentInfo mGold = new PaymentInfo();
        public PaymentInfo mCrystal = new PaymentInfo();
        public PaymentInfo mSkillPoint = new PaymentInfo();
        public PaymentInfo mLeaf = new PaymentInfo();
        /// 화면에서 쓰기 전에 따로 셈하는 골드
        public int tempGold;

        public int pvpPoint;
        public int spvpPoint;

        /// 행동력(티켓): 지금 값, 서버가 마지막으로 센 시각, 다음 충전까지 남은 시간
        public int ticket;
        /// <summary>
        /// The server second at which the ticket count was last exact. SetUTime moves it forward
        /// only by whole recharge cycles, so progress inside the current cycle is kept.
        /// </summary>
        public double ticketUTime;
        /// <summary>
        /// Seconds left until the next ticket, or 0 once full. It is recomputed only while recharge
        /// runs.
        /// </summary>
        public double ticketRTime;

        /// 스킬 포인트
        public int skillPoint;
        /// <summary>
        /// Starts at SkillPointMax (10) and caps skill point recharge in SetUTime.
        /// </summary>
        public int skillPointMax = SkillPointMax;
        /// <summary>
        /// Same role as ticketUTime, for skill points.
        /// </summary>
        public double skillPointUTime;
        public double skillPointRTime;

        public VipInfo mVip = new VipInfo();

        /// 월정액: 남은 시간, 마지막으로 보상 받은 시각
        public int monthPayTime;
        public int monthPayRewardTime;

        public RefreshCount mRefreshCount = new RefreshCount();
        public RefreshInfo mRefreshInfo = new RefreshInfo();
        #endregion

        #region Guardians, parties, items
        public Guardians guardians = new Guardians();
        /// 도감에 보이는 캐릭터들
        public List<int> guardianTableIds = new List<int>();
        public Inventory Inven = new Inventory();

        /// 파티 번호(콘텐츠 번호) -> 팀들
        Dictionary<int, List<Party>> parties = new Dictionary<int, List<Party>>();
        /// 파티 번호 -> 고른 팀
        Dictionary<int, int> partyIndexes = new Dictionary<int, int>();

        /// <summary>
        /// Starts at 1, the campaign party number.
        /// </summary>
        public int selectPartyID = 1;
        #endregion

        #region Stages
        public Stage StageData = new Stage();
        public int selectStageID;
        public StageType stageType = StageType.Normal;
        public StageEndType mStageEndType = StageEndType.Lobby;
        /// 연속 진행 중인지
        public bool IsConsecutivelyStage = false;
        public bool IsSubStage = false;
        public bool IsWorld = false;
        public bool IsFriendFight = false;
        /// 콘텐츠 슬롯 (보너스/훈련 스테이지)
        public int contentSlot;
        public int worldNum;
        public int selectGuildAreaID;
        public string selectGuildStageuuID = string.Empty;

        public EnterInfo mTicketEnterTime = new EnterInfo();
        public EnterInfo mRaidTicketEnterTime = new EnterInfo();
        public EnterInfo mGoldEnterTime = new EnterInfo();
        public EnterInfo mSpecialGoodsEvent = new EnterInfo();
        public ServerEnter mServerEnter = new ServerEnter();
        public BonusStageEnterInfo mBonusStageEnterInfo = new BonusStageEnterInfo();
        /// 콘텐츠 번호 -> 오늘 들어간 횟수
        public Dictionary<int, int> mContentsEnter = new Dictionary<int, int>();

        /// <summary>
        /// Built with an empty string until infinite dungeon data arrives.
        /// </summary>
        public InfiniteDungeonUI.Record infiniteRecord = new InfiniteDungeonUI.Record(string.Empty);

        public Dictionary<int, ExpeditionUI.ExpeditionData> mExpeditions = new Dictionary<int, ExpeditionUI.ExpeditionData>();
        public ExpeditionClientData mExpeditionClientData = new ExpeditionClientData();

        public List<MissionUI.MissionData> mMissionDatas = new List<MissionUI.MissionData>();
        public MissionUI.MissionData mSelectMission;
        /// <summary>
        /// Party numbers whose mission is done. SetMissionData empties it with each new mission
        /// set, and SetClaerMission adds each number only once.
        /// </summary>
        List<int> clearMissions = new List<int>();
        #endregion

        #region PvP
        public PvPUI.Match matchPlayer = new PvPUI.Match();   // a friend battle fills its party (FriendInfoSlot) before any league match is picked
        /// <summary>
        /// Starts null, unlike matchPlayer, until a superior league match is picked.
        /// </summary>
        public SuperiorPvPUI.Match SuperiorMatchPlayer;
        /// 상위 리그에 올린 내 팀
        public SuperiorPvPUI.Match PvPUserData = new SuperiorPvPUI.Match();
        public PvPInfo mPvPInfo = new PvPInfo();
        public PvPInfo mSuperiorPvPInfo = new PvPInfo();
        public List<PvPUI.Match> mPvPRankers;
        public List<SuperiorPvPUI.Match> mSuperiorPvPRankers;
        public int MyRanking;
        /// 방어 팀이 바뀌어 서버에 알려야 하는지
        public bool IsPvPUpdate = false;
        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        int[] pvpPowers = new int[0];
        #endregion

        #region Guild and friends
        /// <summary>
        /// Guild number 0 stands for no guild. SetGuild rebuilds it the same way, with userId, when
        /// the player leaves.
        /// </summary>
        public Guild myGuild = new Guild(0, string.Empty);
        public List<GuildDungeonUI.GuilDungeonData> mGDDatas = new List<GuildDungeonUI.GuilDungeonData>();
        public ServerDataScheme.GuildDungeonDataCount mGDCount;
        public List<ShopRandomUI.ShopItemData> mGuildShopItems = new List<ShopRandomUI.ShopItemData>();
        /// <summary>
        /// GetWorldDummyMember hands these out as a new array.
        /// </summary>
        public List<Member> dummyMember = new List<Member>();
        public List<FriendData> myFriends = new List<FriendData>();
        public ChatUserData mChatUserData = new ChatUserData();
        #endregion

        #region Achievements
        /// <summary>
        /// Keyed by quest number from the server. SetNormalAchievement updates an existing entry's
        /// count or adds a new one.
        /// </summary>
        public Dictionary<int, Achievement> normalAchievementList = new Dictionary<int, Achievement>();
        /// <summary>
        /// Keyed by daily number. An entry whose reward the server reports as taken is removed
        /// instead of updated.
        /// </summary>
        public Dictionary<int, Achievement> dailyAchievementList = new Dictionary<int, Achievement>();
        #endregion

        #region Events and mails
        public ServerEventInfo mEventInfo = new ServerEventInfo();
        /// <summary>
        /// Filled by SetAttendInfo from user.attend; mAccessInfo and mServerOpenInfo come from
        /// event_n_serial and event_n_server.
        /// </summary>
        public AttendInfo mAttendInfo = new AttendInfo();
        public AttendInfo mAccessInfo = new AttendInfo();
        public AttendInfo mServerOpenInfo = new AttendInfo();
        public EventPackageInfos mPackageEventInfo = new EventPackageInfos();
        /// 이벤트 번호 -> 보상 받은 번호들
        public Dictionary<int, List<int>> mPackgeEvents = new Dictionary<int, List<int>>();
        /// <summary>
        /// Event number to rewarded numbers, filled by SetCrystalEvents and checked with
        /// IsGetEventReward.
        /// </summary>
        public Dictionary<int, List<int>> mCrystalUseEvents = new Dictionary<int, List<int>>();
        public Dictionary<int, List<int>> mCrystalBuyEvents = new Dictionary<int, List<int>>();
        public NewData mNewData = new NewData();
        /// <summary>
        /// Recomputed from the hot-time event's open window by TimePass and by SetEventInfo().
        /// </summary>
        public bool hotTimeEvent = false;

        /// <summary>
        /// Keyed by the server's mail key. SetMails replaces the whole set.
        /// </summary>
        public Dictionary<string, Mail> mMails = new Dictionary<string, Mail>();
        public Dictionary<string, Mail> mEventMails = new Dictionary<string, Mail>();
        /// 뽑기권: 테이블 번호 -> 개수
        public Dictionary<int, int> mGachaTickets = new Dictionary<int, int>();

        /// <summary>
        /// Queue of notices: SetAnnounceList appends and GetAnnounce takes from the front.
        /// </summary>
        public List<string> mAnnounceList = new List<string>();
        #endregion

        #region Shop
        /// <summary>
        /// Seconds remaining, not an absolute time: SetTimeFreeShop stores the server time minus
        /// now.
        /// </summary>
        public int shopGoldTime;
        public int shopGoldCount;
        public int shopGoldRestTime;
        public int shopCashTime;
        public int shopCashCount;
        public int shopBounce;
        public int shopRandomTime;
        public bool IsOpenChanceShop = false;
        public bool IsBuyChanceShop = false;
        /// 다음 날이 시작하는 시각
        public int resetTime;
        #endregion

        public GamerData()
        {
            InitPartyList();
        }

        #region Time
        /// 서버의 지금 시각 (초)
        public double nowTime;
        /// 서버가 알려 준 지금 시각
        public void NowTimePass(double _now)
        {
            // A reset time that is 0 or already reached moves to the next local midnight; a future
            // one is kept.
            nowTime = _now;

            if (resetTime <= 0 || resetTime <= (int)_now)
            {
                resetTime = NextDayTime(_now);
            }
        }

        /// 시간이 흐른 뒤의 점검 (로비 시계가 1 초마다 nowTime 을 올린 다음 부른다):
        /// 하루가 바뀌었는지, 핫타임이 열렸는지, VIP 충전 횟수가 만료됐는지
        public void TimePass()
        {
            // Whole seconds are enough for the day and event checks below.
            int now = (int)nowTime;

            // When the local day has rolled over, the next midnight becomes the new reset time.
            if (resetTime <= now)
            {
                resetTime = NextDayTime(nowTime);
            }

            if (mEventInfo != null && mEventInfo.mHotTimeEvent != null)
            {
                hotTimeEvent = mEventInfo.mHotTimeEvent.IsOpen(now);
            }

            mGold.SetResetCount(now);
            mCrystal.SetResetCount(now);
            // Recharge runs on every tick, so tickets and skill points rise on screen without a
            // server reply.
            SetUTime();
        }

        public DateTime GetDateTime()
        {
            return GetDateTime(nowTime);
        }

        /// 서버 시각(초)을 기기의 시각으로
        public static DateTime GetDateTime(double _time)
        {
            // Builds the UTC instant from seconds since the epoch and shifts it to the device's
            // zone, so every day, hour and weekday check follows the device clock. Example: 3600
            // is one hour after the epoch, shown in local time.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(_time).ToLocalTime();
        }

        public static DateTime GetDateTime(int _time)
        {
            // Widens to double and uses the same conversion.
            return GetDateTime((double)_time);
        }

        /// 다음 날이 시작하는 시각 (서버 초)
        public static int NextDayTime(double _now)
        {
            // Takes the local date of _now and adds one day to reach the next local midnight, then
            // converts that back to UTC seconds. Example: in a UTC+9 zone, _now 0 is 09:00 local,
            // so the result is 54000, fifteen hours later.
            DateTime now = GetDateTime(_now);
            DateTime next = now.Date.AddDays(1);
            return (int)(next.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        /// 파일 이름에 쓰는 날짜 (yyyyMMdd)
        public string GetStrTime()
        {
            // Uses the local date, so the string changes at local midnight.
            return GetDateTime().ToString("yyyyMMdd");
        }

        /// 지금이 _hour:_minute 을 지났는지
        public bool IsNowTime(int _hour, int _minute)
        {
            DateTime now = GetDateTime();
            // True from _hour:_minute to the end of the local day. Example: at 13:05, (13, 0) is
            // true and (13, 10) is false; at 12:59, (13, 0) is false.
            return now.Hour > _hour || (now.Hour == _hour && now.Minute >= _minute);
        }

        public bool IsDayOfWeek(DayOfWeek _day)
        {
            // Compares in local time, like the other checks.
            return GetDateTime().DayOfWeek == _day;
        }

        /// 콘텐츠의 여는 요일("0101010": 일요일부터 한 글자씩, 1 이 여는 날; 모두 0 이면 날마다)이 오늘인지
        public bool CompareDaily(string _openDate)
        {
            // A null or empty string, or one with no '1', opens the content every day.
            if (string.IsNullOrEmpty(_openDate)) return true;
            if (_openDate.IndexOf('1') < 0) return true;

            // DayOfWeek numbers Sunday as 0, so index 0 is Sunday. A string shorter than today's
            // index counts as closed. Example: "0100000" opens only on Monday (index 1).
            int day = (int)GetDateTime().DayOfWeek;
            if (day >= _openDate.Length) return false;
            return _openDate[day] == '1';
        }

        /// 서버가 센 때부터 흐른 시간만큼 행동력과 스킬 포인트를 채운다
        public void SetUTime()
        {
            // A ticket max of 0, for example when the level row is missing, stops ticket recharge
            // below.
            int ticketMax = GetTicketMax();
            // Falls back to 1 when References is missing or the rate is not positive, so the cycle
            // never divides by zero. A rate of 2 halves the 300-second cycle to 150.
            float rate = (References.Inst != null && References.Inst.rechargingRate > 0f) ? References.Inst.rechargingRate : 1f;
            double ticketCycle = TicketRechargeTime / rate;

            // Nothing changes when the tickets are full, when no count time has arrived
            // (ticketUTime 0) or when the cycle is 0; ticketRTime then keeps its last value.
            if (ticket < ticketMax && ticketUTime > 0 && ticketCycle > 0)
            {
                // Example: ticket 5 of 20, ticketUTime 1000, nowTime 1470, cycle 300 gives gained
                // 1, ticket 6, ticketUTime 1300 and ticketRTime 1300 + 300 - 1470 = 130.
                int gained = (int)((nowTime - ticketUTime) / ticketCycle);
                if (gained > 0)
                {
                    // Gains beyond the max are dropped, while ticketUTime still advances by every
                    // gained cycle.
                    ticket = Mathf.Min(ticketMax, ticket + gained);
                    // Advances by whole cycles instead of jumping to nowTime, so the unfinished
                    // part of the current cycle is kept.
                    ticketUTime += gained * ticketCycle;
                }
                // 0 once full; otherwise the seconds left in the current cycle.
                ticketRTime = ticket < ticketMax ? ticketUTime + ticketCycle - nowTime : 0;
            }

            // Skill points use a fixed 600-second cycle that the recharge rate does not scale.
            double spCycle = SkillPointRechargeTime;
            if (skillPoint < skillPointMax && skillPointUTime > 0 && spCycle > 0)
            {
                // Example: skillPoint 8, skillPointUTime 1000, nowTime 2300 gives gained 2,
                // skillPoint 10 and skillPointUTime 2200; being full, skillPointRTime becomes 0.
                int gained = (int)((nowTime - skillPointUTime) / spCycle);
                if (gained > 0)
                {
                    skillPoint = Mathf.Min(skillPointMax, skillPoint + gained);
                    skillPointUTime += gained * spCycle;
                }
                skillPointRTime = skillPoint < skillPointMax ? skillPointUTime + spCycle - nowTime : 0;
            }
        }
        #endregion

        #region Ticket and skill point
        /// 스킬 포인트 최대치와 행동력, 스킬 포인트가 하나 차는 시간 (초)
        public const int SkillPointMax = 10;
        /// <summary>
        /// Base ticket cycle in seconds, divided by References.Inst.rechargingRate in SetUTime.
        /// </summary>
        public const double TicketRechargeTime = 300;
        public const double SkillPointRechargeTime = 600;

        /// 서버가 준 행동력
        public int GetTicket
        {
            // Plain access to ticket. Reading it does not run recharge; SetUTime must have run for
            // the value to be current.
            get { return ticket; }
            set { ticket = value; }
        }

        /// 서버가 준 스킬 포인트
        public int GetskillPoint
        {
            get { return skillPoint; }
            set { skillPoint = value; }
        }

        /// 레벨의 최대 행동력
        public int GetTicketMax()
        {
            // Returns 0 when the repository or the row for teamLevel is missing.
            if (GameDataRepository.Inst == null) return 0;
            ANewGDR.AData td = GameDataRepository.Inst.GetTeamLevelTableData(teamLevel);
            if (td == null) return 0;
            return td.GetValueInt(TeamLevelTableKey.max_ticket);
        }
        #endregion

        #region Server replies
        static JsonData User(ResultRequestServer _msg)
        {
            // Gives null unless data is a JSON object with a "user" key, so each setter that
            // starts here does nothing for other replies.
            if (_msg == null || _msg.data == null) return null;
            if (!_msg.data.IsObject || !_msg.data.Keys.Contains("user")) return null;
            return _msg.data["user"];
        }

        static bool Has(JsonData _data, string _key)
        {
            // A key that is present but holds JSON null counts as missing.
            return _data != null && _data.IsObject && _data.Keys.Contains(_key) && _data[_key] != null;
        }

        static int Int(JsonData _data, string _key)
        {
            if (!Has(_data, _key)) return 0;
            int v;
            // Parses the value's text, so both JSON numbers and numeric strings such as "12" read.
            // A missing key, or text such as "1.5" that does not parse, gives 0.
            int.TryParse(_data[_key].ToString(), out v);
            return v;
        }

        static double Double(JsonData _data, string _key)
        {
            if (!Has(_data, _key)) return 0;
            double v;
            // Invariant culture makes "12.5" parse the same on every device locale; failure gives
            // 0.
            double.TryParse(_data[_key].ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v);
            return v;
        }

        /// 응답의 user 에 든 재화(골드, 크리스탈, 행동력, 스킬 포인트, 리그 코인)를 반영한다
        public void SetPayment(ResultRequestServer _msg)
        {
            // The reply's "now" is applied first, so the recharge run for tickets below measures
            // against the reply's time.
            if (_msg != null && _msg.data != null && Has(_msg.data, "now"))
            {
                NowTimePass(Double(_msg.data, "now"));
            }

            JsonData user = User(_msg);
            if (user == null) return;

            if (Has(user, "gold"))
            {
                JsonData gold = user["gold"];
                if (gold.IsObject)
                {
                    // The object form carries the full payment data; the vip sub-object supplies
                    // the refill count and its end time.
                    mGold.SetPayment(JsonMapper.ToObject<ServerDataScheme.Payment>(gold.ToJson()));
                    // Without a vip object Int receives null and returns 0 for both values.
                    mGold.SetResetCount(Int(Has(gold, "vip") ? gold["vip"] : null, "v_count"), Int(Has(gold, "vip") ? gold["vip"] : null, "e_time"), (int)nowTime);
                }
                else
                {
                    // The plain-number form sets only the amount.
                    mGold.SetPayment(int.Parse(gold.ToString()));
                }
            }

            if (Has(user, "jewel"))
            {
                JsonData jewel = user["jewel"];
                if (jewel.IsObject)
                {
                    // The object form sets the amount and then only the event parts that are
                    // present.
                    mCrystal.mValue = Int(jewel, "count");
                    // The use count is stored negated: a server count of 30 becomes mUseCount -30.
                    if (Has(jewel, "n_use")) { mCrystal.mUseCount = -Int(jewel["n_use"], "count"); mCrystal.mUseEventNo = Int(jewel["n_use"], "event_no"); }
                    if (Has(jewel, "n_buy")) { mCrystal.mBuyCount = Int(jewel["n_buy"], "count"); mCrystal.mBuyEventNo = Int(jewel["n_buy"], "event_no"); }
                    if (Has(jewel, "first")) mCrystal.mDoudleEvent = JsonMapper.ToObject<List<int>>(jewel["first"].ToJson());
                }
                else
                {
                    mCrystal.SetPayment(int.Parse(jewel.ToString()));
                }
            }

            if (Has(user, "ticket"))
            {
                JsonData t = user["ticket"];
                if (t.IsObject)
                {
                    // Count and count time are set together before SetUTime, so recharge starts
                    // from the server's exact count.
                    ticket = Int(t, "count");
                    ticketUTime = Double(t, "u_time");
                    SetUTime();
                    // The VIP refill count for tickets rides along in the same object.
                    if (Has(t, "vip")) mRefreshCount.mTicket = Int(t["vip"], "v_count");
                }
                else
                {
                    ticket = int.Parse(t.ToString());
                }
            }

            if (Has(user, "spoint"))
            {
                JsonData sp = user["spoint"];
                if (sp.IsObject)
                {
                    // Accepts both "count" and "current", and "u_time" or "utime", for the same
                    // values. No recharge runs here; the next TimePass catches up.
                    skillPoint = Has(sp, "count") ? Int(sp, "count") : Int(sp, "current");
                    skillPointUTime = Has(sp, "u_time") ? Double(sp, "u_time") : Double(sp, "utime");
                    if (Has(sp, "vip")) mRefreshCount.mSPoint = Int(sp["vip"], "v_count");
                }
                else
                {
                    skillPoint = int.Parse(sp.ToString());
                }
            }

            // Leaf arrives either as an object with a count or as a plain number on user.
            if (Has(user, "leaf")) mLeaf.mValue = Has(user["leaf"], "count") ? Int(user["leaf"], "count") : Int(user, "leaf");
            if (Has(user, "l_coin")) pvpPoint = Int(user, "l_coin");
            if (Has(user, "u_coin")) spvpPoint = Int(user, "u_coin");
            if (Has(user, "g_coin")) myGuild.MyGuildShopPoint = Int(user, "g_coin");

            // tempGold is reset to the real gold after every payment update, discarding any
            // separate tally.
            tempGold = mGold.mValue;
        }

        /// 레벨과 경험치
        public void SetLevel(ResultRequestServer _msg)
        {
            JsonData user = User(_msg);
            if (user == null) return;

            // "level" wins over "lv" when both are present.
            if (Has(user, "level")) teamLevel = Int(user, "level");
            else if (Has(user, "lv")) teamLevel = Int(user, "lv");
            if (Has(user, "exp")) teamExp = Int(user, "exp");
        }

        public void SetIconName(ResultRequestServer _msg)
        {
            JsonData user = User(_msg);
            if (user == null) return;

            if (Has(user, "icon")) iconName = user["icon"].ToString();
        }

        public void SetIconName(string _iconName)
        {
            // Null becomes an empty string, so iconName is never null.
            iconName = _iconName ?? string.Empty;
        }

        /// 오늘 충전한 횟수들
        public void SetRefreshCount(ResultRequestServer _msg)
        {
            JsonData user = User(_msg);
            if (user == null) return;

            // Counters may sit under user.refresh or directly on user; the same keys are read
            // either way.
            JsonData refresh = Has(user, "refresh") ? user["refresh"] : user;
            // Ticket and skill point counts are read only from a nested vip object, never from a
            // plain value.
            if (Has(refresh, "ticket") && refresh["ticket"].IsObject && Has(refresh["ticket"], "vip")) mRefreshCount.mTicket = Int(refresh["ticket"]["vip"], "v_count");
            if (Has(refresh, "spoint") && refresh["spoint"].IsObject && Has(refresh["spoint"], "vip")) mRefreshCount.mSPoint = Int(refresh["spoint"]["vip"], "v_count");
            if (Has(refresh, "shop")) mRefreshCount.mShopRefesh = Int(refresh, "shop");
            if (Has(refresh, "l_shop")) mRefreshCount.mPvPShopRefresh = Int(refresh, "l_shop");
            if (Has(refresh, "u_shop")) mRefreshCount.mSPvPShopRefresh = Int(refresh, "u_shop");
            if (Has(refresh, "g_shop")) mRefreshCount.mGuildShopRefresh = Int(refresh, "g_shop");
            if (Has(refresh, "v_shop")) mRefreshCount.mVipShopRefresh = Int(refresh, "v_shop");
            if (Has(refresh, "s_shop")) mRefreshCount.mSoulStoneShopRefresh = Int(refresh, "s_shop");
            if (Has(refresh, "league")) mRefreshCount.mPvPCountRefresh = Int(refresh, "league");
            if (Has(refresh, "leagueup")) mRefreshCount.mSPvPCountRefresh = Int(refresh, "leagueup");
            if (Has(refresh, "mission")) mRefreshCount.mMissionCount = Int(refresh, "mission");
            // 친구 목록 (오늘 보낸 행동력, 받을 선물)
            if (Has(_msg.data, "friends")) SetFriends(_msg, ref myFriends, "friends", false);
        }

        /// 업적 횟수 (user.quest, user.daily)
        public void SetAchievement(JsonData _user)
        {
            // Takes the user object directly, not a whole reply.
            if (_user == null || !_user.IsObject) return;

            if (Has(_user, "quest") && _user["quest"].IsObject)
            {
                // Entries are keyed by string, but each is filed under its own quest_no, not the
                // outer key.
                Dictionary<string, ServerDataScheme.Normal> quest = JsonMapper.ToObject<Dictionary<string, ServerDataScheme.Normal>>(_user["quest"].ToJson());
                foreach (KeyValuePair<string, ServerDataScheme.Normal> pair in quest)
                {
                    SetNormalAchievement(pair.Value);
                }
            }

            // Daily entries are read only when the daily object has a "dailys" list.
            if (Has(_user, "daily") && _user["daily"].IsObject && Has(_user["daily"], "dailys"))
            {
                ServerDataScheme.Dailys dailys = JsonMapper.ToObject<ServerDataScheme.Dailys>(_user["daily"].ToJson());
                if (dailys != null && dailys.dailys != null)
                {
                    foreach (ServerDataScheme.Daily d in dailys.dailys)
                    {
                        int id;
                        // Entries whose number is not numeric are skipped.
                        if (!int.TryParse(d.daily_no, out id)) continue;
                        Achievement a;
                        if (d.reward) dailyAchievementList.Remove(id);     // 오늘 보상을 받은 업적
                        else if (dailyAchievementList.TryGetValue(id, out a)) a.DoneCnt = d.count;
                        else dailyAchievementList.Add(id, new Achievement(id, d.count, AchievementTable.AchievementRepeat.Daily));
                    }
                }
            }
        }

        /// 보상을 받은 업적 (_tableID): 목록에서 빠지고, 서버가 준 업적들 (이어서 열린 것) 의 횟수로 맞춘다
        public void SetAchievement(Dictionary<string, ServerDataScheme.Normal> _quest, int _tableID)
        {
            // A null reply leaves the list untouched, including the claimed entry.
            if (_quest == null) return;
            // Removal runs before the merge, so if the reply still lists _tableID it comes back
            // with the reply's count.
            normalAchievementList.Remove(_tableID);
            foreach (KeyValuePair<string, ServerDataScheme.Normal> pair in _quest)
            {
                SetNormalAchievement(pair.Value);
            }
        }

        void SetNormalAchievement(ServerDataScheme.Normal _n)
        {
            if (_n == null) return;
            int id;
            // Entries with a non-numeric quest_no are skipped.
            if (!int.TryParse(_n.quest_no, out id)) return;

            Achievement a;
            // An existing entry keeps its object and gets the new count; a new number is added as
            // a normal achievement.
            if (normalAchievementList.TryGetValue(id, out a)) a.DoneCnt = _n.count;
            else normalAchievementList.Add(id, new Achievement(id, _n.count, AchievementTable.AchievementRepeat.Normal));
        }

        /// 리그 입장 정보 (user.league, user.leagueup)
        public void SetPvPInfo(ResultRequestServer _msg)
        {
            JsonData user = User(_msg);
            if (user == null) return;

            // Each league object replaces the stored info wholesale, so fields missing from the
            // reply become 0.
            if (Has(user, "league") && user["league"].IsObject) mPvPInfo = ReadPvPInfo(user["league"]);
            if (Has(user, "leagueup") && user["leagueup"].IsObject) mSuperiorPvPInfo = ReadPvPInfo(user["leagueup"]);
            if (Has(user, "l_coin")) pvpPoint = Int(user, "l_coin");
            if (Has(user, "u_coin")) spvpPoint = Int(user, "u_coin");
        }

        static PvPInfo ReadPvPInfo(JsonData _data)
        {
            PvPInfo info = new PvPInfo();
            info.count = Int(_data, "count");
            info.n_time = Int(_data, "n_time");
            info.e_time = Int(_data, "e_time");
            info.t_rank = Int(_data, "t_rank");
            return info;
        }

        /// 스테이지별 오늘 들어간 횟수 (user.stage_count)
        public void SetStageCount(ResultRequestServer _msg)
        {
            JsonData user = User(_msg);
            if (user == null || StageData == null) return;
            if (!Has(user, "stage_count") || !user["stage_count"].IsObject) return;

            // Keys are stage numbers as strings; non-numeric keys are skipped.
            Dictionary<string, ServerDataScheme.StageCount> counts = JsonMapper.ToObject<Dictionary<string, ServerDataScheme.StageCount>>(user["stage_count"].ToJson());
            foreach (KeyValuePair<string, ServerDataScheme.StageCount> pair in counts)
            {
                int stageID;
                if (!int.TryParse(pair.Key, out stageID)) continue;
                // Both the day's count and its VIP count go to the stage data.
                StageData.SetHardStageCount(stageID, pair.Value.count, pair.Value.v_count);
            }
        }

        /// 콘텐츠별 오늘 들어간 횟수 (user.contents)
        public void SetContentsEnter(ResultRequestServer _msg)
        {
            JsonData user = User(_msg);
            if (user == null) return;
            if (Has(user, "contents")) SetContents(user["contents"]);
        }

        /// <summary>
        /// Each key is a contents number, and its value is either a plain count or an object with
        /// count, e_time and v_count.
        /// </summary>
        public void SetContents(JsonData _contents)
        {
            if (_contents == null || !_contents.IsObject) return;

            foreach (string key in _contents.Keys)
            {
                int id;
                if (!int.TryParse(key, out id)) continue;

                JsonData c = _contents[key];
                // Example: {"9": 2} and {"9": {"count": 2}} both store a count of 2 for contents
                // 9.
                int count = c.IsObject ? Int(c, "count") : Int(_contents, key);
                // Overwrites any earlier count for that contents.
                mContentsEnter[id] = count;

                // GetCount may refill the entry first, but the server's count then overwrites it.
                BonusStageCount b = mBonusStageEnterInfo.GetCount(id, (int)nowTime);
                b.count = count;
                // Without e_time the previous reset time stays.
                if (c.IsObject && Has(c, "e_time")) b.resetTime = Int(c, "e_time");
                if (c.IsObject && Has(c, "v_count")) b.v_count = Int(c, "v_count");
            }
        }

        /// 출석 이벤트의 내 진행 (user.attend, user.event_n_serial: 접속 이벤트, user.event_n_server: 서버 오픈 이벤트)
        public void SetAttendInfo(ResultRequestServer _msg)
        {
            JsonData user = User(_msg);
            if (user == null) return;

            ReadAttend(user, "attend", mAttendInfo);
            ReadAttend(user, "event_n_serial", mAccessInfo);
            ReadAttend(user, "event_n_server", mServerOpenInfo);
        }

        /// { version, event_id, count, days: [받은 날들], n_time: 다음 보상 시각 }
        void ReadAttend(JsonData _user, string _key, AttendInfo _info)
        {
            if (!Has(_user, _key) || !_user[_key].IsObject) return;

            JsonData d = _user[_key];
            // Accepts "event_id" or "id"; 0 means the reply names no event.
            int id = Has(d, "event_id") ? Int(d, "event_id") : Int(d, "id");
            // A different event id clears the stored days so the old event's days do not carry
            // over.
            if (id > 0 && _info.mID > 0 && id != _info.mID)
            {
                _info.mAttends.Clear();
            }
            if (id > 0) _info.mID = id;
            if (Has(d, "version")) _info.mVersion = Int(d, "version");
            if (Has(d, "s_time")) _info.mBeginTime = Int(d, "s_time");
            // The end date is kept in step with the end time.
            if (Has(d, "e_time")) { _info.mEndTime = Int(d, "e_time"); _info.mEndDate = GetDateTime(_info.mEndTime); }
            if (Has(d, "n_time")) _info.mETime = Int(d, "n_time");

            if (Has(d, "days") && d["days"].IsArray)
            {
                // A "days" list replaces the stored days outright.
                _info.mAttends = JsonMapper.ToObject<List<int>>(d["days"].ToJson());
            }
            else if (Has(d, "count"))
            {
                // 받은 날 수만 오면 1 일부터 count 일까지 받은 것
                _info.mAttends.Clear();
                // Example: count 3 gives days [1, 2, 3].
                int count = Int(d, "count");
                for (int i = 1; i <= count; i++) _info.mAttends.Add(i);
            }
            // IsFrist is true only when no day has been received.
            _info.IsFrist = _info.mAttends.Count == 0;
            // Recomputes the date from any end time already stored, even when this reply had no
            // e_time.
            if (_info.mEndTime > 0) _info.mEndDate = GetDateTime(_info.mEndTime);
        }

        /// 받을 출석 보상이 있는지
        public bool GetAttendReward(AttendInfo _info)
        {
            if (_info == null) return false;
            // A closed event never has a reward, whatever its next reward time.
            if (!_info.IsOpen((int)nowTime)) return false;
            // Claimable once the next reward time is reached; a 0 time means claimable whenever
            // the event is open.
            return _info.mETime <= (int)nowTime;
        }

        /// 이벤트가 아직 끝나지 않았는지
        public bool GetAttendReward(DateTime _endDate)
        {
            // Compares in local time against the stored end date.
            return GetDateTime() < _endDate;
        }

        /// 한 달 출석을 다 채웠는지
        public bool GetAttendMonthReward(AttendInfo _info)
        {
            if (_info == null) return false;
            // Counts the received days against the length of the current local month. Example: 28
            // days in a 30-day month gives false.
            return _info.mAttends.Count >= DateTime.DaysInMonth(GetDateTime().Year, GetDateTime().Month);
        }

        /// 마지막으로 받은 날(번호), 없으면 0
        public int LastAttend(AttendInfo _info)
        {
            // Takes the highest number rather than the last element, so the order of days does not
            // matter. Example: [3, 1, 2] gives 3.
            if (_info == null || _info.mAttends.Count == 0) return 0;
            int last = 0;
            foreach (int a in _info.mAttends)
            {
                if (a > last) last = a;
            }
            return last;
        }

        /// 채팅 횟수 (user.chat)
        public void SetChatUserData(ResultRequestServer _msg)
        {
            JsonData user = User(_msg);
            if (user == null || !Has(user, "chat")) return;

            JsonData chat = user["chat"];
            // Chat arrives as an object or a plain number; only the object form carries an end
            // time.
            mChatUserData.count = chat.IsObject ? Int(chat, "count") : Int(user, "chat");
            if (chat.IsObject) mChatUserData.e_time = Int(chat, "e_time");
        }

        /// 시간 이벤트(무료 상점) (user.time_event)
        public void SetTimeEvent(ResultRequestServer _msg)
        {
            SetTimeFreeShop(_msg);
        }

        /// 무료 뽑기 상점 (user.free_shop)
        public void SetTimeFreeShop(ResultRequestServer _msg)
        {
            JsonData user = User(_msg);
            if (user == null || !Has(user, "free_shop")) return;

            JsonData f = user["free_shop"];
            int now = (int)nowTime;
            // Absolute server times become seconds remaining. Example: g_time 5000 with now 4400
            // stores 600. A missing time reads as 0 and becomes minus now.
            SetTimeFreeShop(Int(f, "g_count"), Int(f, "g_time") - now, Int(f, "c_count"), Int(f, "c_time") - now, Int(f, "e_time") - now);
        }

        public void SetTimeFreeShop(int _goldCount, int _goldRemain, int _cashCount, int _cashRemain, int _eventRemain)
        {
            // Stores the values as given; callers pass remaining seconds.
            shopGoldCount = _goldCount;
            shopGoldTime = _goldRemain;
            shopCashCount = _cashCount;
            shopCashTime = _cashRemain;
            shopRandomTime = _eventRemain;
        }

        public void SetTimeGoldShop(int _count, int _remain, int _endTime)
        {
            shopGoldCount = _count;
            shopGoldTime = _remain;
            shopGoldRestTime = _endTime;
        }

        public void SetTimeCashShop(int _count, int _remain, int _bonus)
        {
            shopCashCount = _count;
            shopCashTime = _remain;
            shopBounce = _bonus;
        }

        /// 시간 이벤트를 지운다 (이벤트가 끝났다)
        public void DeletTimeEvnet()
        {
            // Clears the timer and both chance shop flags together.
            shopRandomTime = 0;
            IsOpenChanceShop = false;
            IsBuyChanceShop = false;
        }

        /// 뽑기권 (user.gacha)
        public void SetGachas(ResultRequestServer _msg)
        {
            JsonData user = User(_msg);
            if (user == null || !Has(user, "gacha") || !user["gacha"].IsObject) return;

            // The old tickets are dropped before reading, so a kind missing from the reply
            // disappears.
            mGachaTickets.Clear();
            foreach (string key in user["gacha"].Keys)
            {
                int id;
                if (!int.TryParse(key, out id)) continue;
                int count = Int(user["gacha"], key);
                // Only positive counts are kept.
                if (count > 0) mGachaTickets[id] = count;
            }
        }

        /// 우편함 (data.mails)
        public void SetMails(ResultRequestServer _msg)
        {
            if (_msg == null || _msg.data == null || !Has(_msg.data, "mails")) return;
            // The mails object is mapped into typed mail entries before being stored.
            SetMails(JsonMapper.ToObject<Dictionary<string, ServerDataScheme.Mail>>(_msg.data["mails"].ToJson()));
        }

        public void SetMails(Dictionary<string, ServerDataScheme.Mail> _mails)
        {
            // Cleared before the null check, so a null set empties the mailbox.
            mMails.Clear();
            if (_mails == null) return;

            foreach (KeyValuePair<string, ServerDataScheme.Mail> pair in _mails)
            {
                // Duplicate keys keep the last one.
                mMails[pair.Key] = new Mail(pair.Value);
            }
        }

        /// 패키지 이벤트 (data.package)
        public void SetPackageEvent(ResultRequestServer _msg)
        {
            JsonData user = User(_msg);
            if (user == null || !Has(user, "package") || !user["package"].IsObject) return;

            // Merges per event: listed events get their reward list replaced, and events missing
            // from the reply keep their old lists.
            foreach (string key in user["package"].Keys)
            {
                int id;
                if (!int.TryParse(key, out id)) continue;
                mPackgeEvents[id] = JsonMapper.ToObject<List<int>>(user["package"][key].ToJson());
            }
        }

        /// 보상을 받았는지
        public bool IsGetEventReward(Dictionary<int, List<int>> _events, int _eventID, int _rewardID)
        {
            // A missing event or list counts as not rewarded.
            if (_events == null) return false;
            List<int> got;
            if (!_events.TryGetValue(_eventID, out got) || got == null) return false;
            return got.Contains(_rewardID);
        }

        /// 이벤트 정보 (크리스탈 사용/구매, 핫타임)
        /// 이벤트 응답: 이벤트 설정("GID:서버|..." 키들)이 있으면 받고, 내 진행을 반영한다
        public void SetEventInfo(ResultRequestServer _msg)
        {
            if (_msg != null && _msg.data != null && _msg.data.IsObject)
            {
                // Any key starting with "GID:" means the reply carries event settings; they are
                // read once from the whole reply.
                foreach (string key in _msg.data.Keys)
                {
                    if (key.StartsWith("GID:"))
                    {
                        mEventInfo.SetEvent(_msg);
                        break;
                    }
                }
            }
            // Player progress is applied whether or not settings came with the reply.
            SetEventInfoJoin(_msg);
        }

        public void SetEventInfo()
        {
            // Without a hot-time event the flag keeps its last value.
            if (mEventInfo.mHotTimeEvent != null)
            {
                hotTimeEvent = mEventInfo.mHotTimeEvent.IsOpen((int)nowTime);
            }
        }

        /// 로그인 응답(user)의 내 이벤트 진행을 반영한다 (이벤트 설정은 mEventInfo.SetEvent 가 이미 받았다)
        public void SetEventInfoJoin(ResultRequestServer _msg)
        {
            // Attendance, packages and crystal rewards are read first; the hot-time flag is
            // refreshed last.
            SetAttendInfo(_msg);
            SetPackageEvent(_msg);
            SetCrystalEvents(_msg);
            SetEventInfo();
        }

        /// 크리스탈 사용/구매 이벤트에서 받은 보상들 (user.jewel_use_reward, user.jewel_buy_reward: 이벤트 번호 -> [받은 번호])
        void SetCrystalEvents(ResultRequestServer _msg)
        {
            JsonData user = User(_msg);
            if (user == null) return;

            ReadRewarded(user, "jewel_use_reward", mCrystalUseEvents);
            ReadRewarded(user, "jewel_buy_reward", mCrystalBuyEvents);
        }

        static void ReadRewarded(JsonData _user, string _key, Dictionary<int, List<int>> _events)
        {
            // Non-numeric keys and non-array values are skipped; events missing from the reply
            // keep their lists.
            if (!Has(_user, _key) || !_user[_key].IsObject) return;

            foreach (string key in _user[_key].Keys)
            {
                int id;
                if (!int.TryParse(key, out id)) continue;
                JsonData got = _user[_key][key];
                if (got == null || !got.IsArray) continue;
                _events[id] = JsonMapper.ToObject<List<int>>(got.ToJson());
            }
        }

        /// 이벤트 XML 에서 읽는 것들 (패키지 이벤트, 월정액 알림, 핫타임)
        public void SetXmlData()
        {
            // When no package node is found, the previous package info stays.
            System.Xml.XmlNode package = (References.Inst != null && References.Inst.eventXmls != null) ? References.Inst.eventXmls.GetEventNode(EventXmls.FileName.open_package_data) : null;
            if (package != null) mPackageEventInfo = EventXmls.GetEventPackageInfo(package);
            // Any remaining month pay time turns the month pay notice on.
            mNewData.IsMonthPay = monthPayTime > 0;
            mNewData.mMonthPayTime = monthPayTime;
            SetEventInfo();
        }

        /// 서버에 들어올 때 알림 상태를 처음으로
        public void ServerEnterInit()
        {
            mServerEnter.Init();
        }

        /// 원정 (user.hunt)
        public void SetExpeditionData(Dictionary<string, ServerDataScheme.Hunt> _hunts)
        {
            // Entries are keyed by each expedition's table id, so two hunts with the same table id
            // leave only the last.
            mExpeditions.Clear();
            if (_hunts == null) return;

            foreach (KeyValuePair<string, ServerDataScheme.Hunt> pair in _hunts)
            {
                ExpeditionUI.ExpeditionData data = new ExpeditionUI.ExpeditionData(pair.Value);
                mExpeditions[data.mTableId] = data;
            }
        }

        public void DeleteExpeditionData(int _tableID)
        {
            mExpeditions.Remove(_tableID);
        }

        /// 오늘의 임무 (칸 번호 순)
        public void SetMissionData(Dictionary<string, Mission.Slot> _slots)
        {
            mMissionDatas.Clear();
            clearMissions.Clear();
            if (_slots == null) return;

            List<string> keys = new List<string>(_slots.Keys);
            // Sorts slot keys as numbers, so "10", "2", "1" order as 1, 2, 10 instead of 1, 10, 2.
            // Non-numeric keys read as 0 and sort first.
            keys.Sort((x, y) => { int a, b; int.TryParse(x, out a); int.TryParse(y, out b); return a.CompareTo(b); });

            foreach (string key in keys)
            {
                Mission.Slot slot = _slots[key];
                // Null slots are skipped without keeping their place.
                if (slot == null) continue;

                MissionUI.MissionData data = new MissionUI.MissionData();
                data.mId = slot.no;
                data.mStageId = slot.stage_no;
                data.SetTableData();
                // A null reward list is passed as empty.
                data.SetReward(slot.reward ?? new List<int>());
                mMissionDatas.Add(data);
            }
        }

        /// <summary>
        /// Values of a JSON object; ItemsOf does the same for arrays, so callers can walk either
        /// shape.
        /// </summary>
        static List<JsonData> ValuesOf(JsonData _obj)
        {
            List<JsonData> list = new List<JsonData>();
            foreach (string key in _obj.Keys) list.Add(_obj[key]);
            return list;
        }

        static List<JsonData> ItemsOf(JsonData _arr)
        {
            List<JsonData> list = new List<JsonData>();
            for (int i = 0; i < _arr.Count; i++) list.Add(_arr[i]);
            return list;
        }

        /// 파티(콘텐츠)의 임무를 끝냈다
        public void SetClaerMission(int _partyID)
        {
            // Adds each party only once.
            if (!clearMissions.Contains(_partyID)) clearMissions.Add(_partyID);
        }

        public bool IsClearMission(int _partyID)
        {
            return clearMissions.Contains(_partyID);
        }
        #endregion

        #region Guild
        /// 길드 가입/탈퇴
        public void SetGuild(int _guildNum)
        {
            // A number of 0 or less leaves the guild: a fresh empty guild and no dungeon data.
            if (_guildNum <= 0)
            {
                myGuild = new Guild(0, userId);
                mGDDatas.Clear();
                return;
            }

            // Joining keeps the same Guild object and sets its number.
            myGuild.LoginSetGuild(_guildNum);
        }

        /// 길드 던전: 지역들을 만든다
        public void SetGuildDungeonData()
        {
            mGDDatas.Clear();
            // Builds one area per table row in ascending id order; a missing table leaves none.
            Hashtable table = GameDataRepository.Inst.GetGuildAreaTableData();
            if (table == null) return;

            foreach (int id in SortedIds(table))
            {
                mGDDatas.Add(new GuildDungeonUI.GuilDungeonData(id));
            }
        }

        /// 테이블 행들의 id (작은 것부터)
        static List<int> SortedIds(Hashtable _table)
        {
            List<int> ids = new List<int>();
            foreach (DictionaryEntry entry in _table)
            {
                int id;   // the table holds each row's place in the file by its id
                // Keys that are not numeric strings are skipped, and ids sort as numbers. Example:
                // "10" and "9" give 9, 10.
                if (int.TryParse(entry.Key as string, out id)) ids.Add(id);
            }
            ids.Sort();
            return ids;
        }

        /// 길드 던전 정보 (data.guilds.dungeons: 지역 번호 -> { count, stage: [ { uuid, stage_no, count } ] })
        public void SetGuildDungeonData(ResultRequestServer _msg)
        {
            // Builds the areas first when none exist, so the reply has somewhere to land.
            if (mGDDatas.Count == 0) SetGuildDungeonData();
            foreach (GuildDungeonUI.GuilDungeonData data in mGDDatas)
            {
                SetGuildDungeonData(data, _msg);
            }
        }

        public void SetGuildDungeonData(int _areaID, ResultRequestServer _msg)
        {
            if (mGDDatas.Count == 0) SetGuildDungeonData();
            myGuild.mPoint = int.Parse(_msg.data["guilds"]["point"].ToString());   // 길드 포인트 (활성화에 쓴 만큼 줄어든 값)
            foreach (GuildDungeonUI.GuilDungeonData data in mGDDatas)
            {
                // Only the area with _areaID takes the reply; the others keep their state.
                if (data.mID == _areaID) SetGuildDungeonData(data, _msg);
            }
        }

        void SetGuildDungeonData(GuildDungeonUI.GuilDungeonData _data, ResultRequestServer _msg)
        {
            if (_msg == null || _msg.data == null || !Has(_msg.data, "guilds")) return;
            JsonData guilds = _msg.data["guilds"];
            // The join counts are read whenever present, even when no area matches.
            if (Has(guilds, "joins_dungeon")) mGDCount = JsonMapper.ToObject<ServerDataScheme.GuildDungeonDataCount>(guilds["joins_dungeon"].ToJson());
            if (!Has(guilds, "dungeons")) return;

            JsonData dungeons = guilds["dungeons"];
            // Areas are keyed by their id as a string.
            string key = _data.mID.ToString();
            if (!Has(dungeons, key)) return;

            JsonData area = dungeons[key];
            // An area listed in the reply counts as open even when it has no stages.
            _data.IsOpen = true;
            if (!Has(area, "stage")) return;

            // Stages may come as an array or as an object of stages; both are walked.
            foreach (JsonData stage in area["stage"].IsArray ? ItemsOf(area["stage"]) : ValuesOf(area["stage"]))
            {
                if (stage == null || !stage.IsObject) continue;
                string stageID = Has(stage, "stage_no") ? stage["stage_no"].ToString() : string.Empty;
                // Only stage numbers already known for this area, with a count, are updated.
                if (stageID.Length > 0 && _data.mGuilDungeonCollectionDatas.ContainsKey(stageID) && Has(stage, "count"))
                {
                    _data.mGuilDungeonCollectionDatas[stageID].mCount = Int(stage, "count");
                }
            }
            // Clear state is worked out after all counts are in.
            _data.SetClearStage();
        }

        /// 길드 던전의 입장 시각을 지금으로
        public void SetGuildDungeonSetTime()
        {
            foreach (GuildDungeonUI.GuilDungeonData data in mGDDatas)
            {
                // Every area gets the same entry time.
                data.mEnterTime = (int)nowTime;
            }
        }

        /// 월드 보스 순위: 점수 높은 길드부터
        public Guild[] SetGuildRankingSort(List<Guild> _guilds)
        {
            // Sorts the passed list in place, highest points first; a guild without a record
            // counts as 0.
            _guilds.Sort((a, b) => GuildPoint(b).CompareTo(GuildPoint(a)));
            for (int i = 0; i < _guilds.Count; i++)
            {
                // Example: points 80, 50 and a guild with no record get rankings 1 and 2; the
                // third gets no ranking, having no record.
                if (_guilds[i].mGuildRecord != null) _guilds[i].mGuildRecord.WorldBossRanking = i + 1;
            }
            return _guilds.ToArray();
        }

        static int GuildPoint(Guild _guild)
        {
            return _guild.mGuildRecord != null ? _guild.mGuildRecord.mWorldBossPoint : 0;
        }

        /// 월드 보스 순위: 점수 높은 길드원부터
        public Member[] SetMemberRankingSort(List<Member> _members)
        {
            // Same in-place sort and ranking as for guilds, by member points.
            _members.Sort((a, b) => MemberPoint(b).CompareTo(MemberPoint(a)));
            for (int i = 0; i < _members.Count; i++)
            {
                if (_members[i].mRecord != null) _members[i].mRecord.WorldBossRanking = i + 1;
            }
            return _members.ToArray();
        }

        static int MemberPoint(Member _member)
        {
            return _member.mRecord != null ? _member.mRecord.mWorldBossPoint : 0;
        }

        /// 월드 보스 결과에 보이는 길드원들
        public Member[] GetWorldDummyMember()
        {
            return dummyMember.ToArray();
        }
        #endregion

        #region Friends
        /// 친구 목록 (data[_key])
        public void SetFriends(ResultRequestServer _msg, ref List<FriendData> _friends, string _key, bool _isSend)
        {
            // A null list is created and any old list is cleared first, so a reply without the key
            // leaves it empty.
            if (_friends == null) _friends = new List<FriendData>();
            _friends.Clear();
            if (_msg == null || _msg.data == null || !Has(_msg.data, _key)) return;

            JsonData list = _msg.data[_key];
            // Friends may come as an object of entries or as an array.
            foreach (JsonData f in list.IsObject ? ValuesOf(list) : ItemsOf(list))
            {
                if (f == null || !f.IsObject) continue;
                FriendData data = new FriendData(
                    Has(f, "icon") ? f["icon"].ToString() : string.Empty,
                    References.UTF8toKorean(Has(f, "nick") ? f["nick"].ToString() : string.Empty),
                    Int(f, "user_no"),
                    Int(f, "lastmodified"),
                    Int(f, "lv"),
                    _isSend || Int(f, "send") > 0);
                // The gift stays as the server's text; DeleteGiftFriend clears it.
                if (Has(f, "gift")) data.mGiftValue = f["gift"].ToString();
                _friends.Add(data);
            }
        }

        public void DeleteFriends(ResultRequestServer _msg)
        {
            // The daily reset runs before counting, so the first removal on a new day counts as 1.
            mRefreshInfo.SetRefresh(nowTime);
            mRefreshInfo.mFriendKickInfo.mCount++;
            if (_msg != null && _msg.data != null && Has(_msg.data, "friends"))
            {
                SetFriends(_msg, ref myFriends, "friends", false);
            }
        }

        /// 선물을 받은 친구: 그 친구의 선물을 지운다 (보내기는 그대로)
        public void DeleteGiftFriend(string _nickName)
        {
            foreach (FriendData f in myFriends)
            {
                // Matches by nickname, so every friend with that name loses the gift.
                if (f.mNickName == _nickName) f.mGiftValue = string.Empty;
            }
        }
        #endregion

        #region Announce
        public void SetAnnounceList(string _announce)
        {
            // Null or empty notices are not queued.
            if (string.IsNullOrEmpty(_announce)) return;
            mAnnounceList.Add(_announce);
        }

        public void SetAnnounceNotice(string _notice)
        {
            // The notice field is set even when empty, though the queue skips it.
            notice = _notice;
            SetAnnounceList(_notice);
        }

        /// 다음 공지 (꺼내면 목록에서 빠진다)
        public string GetAnnounce()
        {
            // An empty queue gives an empty string.
            if (mAnnounceList.Count == 0) return string.Empty;
            string first = mAnnounceList[0];
            mAnnounceList.RemoveAt(0);
            return first;
        }
        #endregion

        #region Level up
        /// 레벨이 올랐으면 레벨업 창을 띄운다 (띄웠으면 true)
        public bool ShowLevelUpDescUI(int _level, int _ticket, ANewGDR.AData _stageTable)
        {
            // Only a level above both the login level and the last shown level opens the window.
            if (!IsShowLevelUpDescUI(_level, _ticket, _stageTable)) return false;

            // loginTeamLevel stays until AchieveShowUI has told the contents this level opened (it moves it on)
            int prevLevel = System.Math.Max(loginTeamLevel, levelUpTeamLevel);
            // Recorded before showing, so another call with the same level returns false. Example:
            // login 5, last shown 0, level 7 shows 5→7; a second call with 7 does nothing.
            levelUpTeamLevel = _level;

            if (References2D.Inst != null && References2D.Inst.playerLevelUpDescUI != null)
            {
                // Shows the old and new levels with the current and the given ticket counts.
                References2D.Inst.playerLevelUpDescUI.Show(prevLevel, _level, ticket, _ticket);
            }
            return true;
        }

        public bool IsShowLevelUpDescUI(int _level, int _ticket, ANewGDR.AData _stageTable)
        {
            // Only the level decides; the ticket and stage table arguments do not affect the
            // result.
            return _level > System.Math.Max(loginTeamLevel, levelUpTeamLevel);
        }

        /// 튜토리얼에 레벨, 스테이지 변화를 알린다
        public void NotifyTutorialSystem()
        {
            if (References.Inst == null || References.Inst.uiRoot == null) return;
            ReferencesUIRoot root = References.Inst.uiRoot.GetComponent<ReferencesUIRoot>();
            if (root == null || root.tutorialObj == null) return;
            // DontRequireReceiver keeps Unity quiet when no OnNotify handler exists.
            root.tutorialObj.SendMessage("OnNotify", this, SendMessageOptions.DontRequireReceiver);
        }
        #endregion

        /// 긴 이름을 줄인다
        public string GetShorter(string _name)
        {
            // Names of up to 10 characters are kept; longer ones keep the first 10 plus "..".
            // Example: "abcdefghijkl" becomes "abcdefghij..".
            if (string.IsNullOrEmpty(_name)) return string.Empty;
            const int max = 10;
            if (_name.Length <= max) return _name;
            return _name.Substring(0, max) + "..";
        }
    }

    /// <summary>
    /// 보너스 스테이지 하나의 남은 입장 횟수
    /// </summary>
    public class BonusStageCount
    {
        public int contentsID;
        public int count;
        /// <summary>
        /// The count GetCount refills to once resetTime passes.
        /// </summary>
        public int max;
        /// VIP 로 더 살 수 있는 횟수
        public int v_count;
        /// 횟수가 다시 차는 시각 (서버 초)
        public int resetTime;
    }
}
