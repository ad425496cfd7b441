/*
 * Runs a one-second lobby tick. Update adds up frame time and, once a second has built up,
 * advances the shared game-data clock, counts down the shop and monthly-payment timers, checks the
 * event tables, refreshes the lobby timer displays and clears expired counters and endless-mode
 * flags. A daily reset found in the event tables starts two requests in turn, event info and then
 * the daily achievement list, and ends by refreshing the achievement panel; any other event change
 * requests event info alone. Static helpers test whether a server time crossed the reset time and
 * map the clock hour to a stage-entry slot.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Torvaria.Msg;
using LitJson;
using Torvaria;
using Torvaria.Net;
//using Torvaria.Xml;
//using Torvaria.Network;

namespace Torvaria
{
    public class LobbyClock : MonoBehaviour
    {
        bool IsPause = false;
        /// <summary>
        /// Seconds gathered since the last tick; once it reaches 1, the next Update runs a tick.
        /// </summary>
        private float mUpdateTime = 1.0f;

        void OnEnable()
        {
            // Starting at 1 makes the first Update after enabling run a tick at once instead of
            // waiting a full second.
            mUpdateTime = 1f;
        }

        void OnDisable()
        {

        } 

        // Update is called once per frame
        void Update()
        {
            // In a custom lobby the whole tick is skipped, so none of the clocks or timers below
            // advance.
            if(LobbySceneLauncher.CustomLobby)
                return;
            mUpdateTime += UnityEngine.Time.deltaTime;
            // After each tick the counter is set to 0 rather than reduced by 1, so any excess is
            // dropped: 1.03 becomes 0 and the next tick waits another full second.
            if (mUpdateTime >= 1.0f)
            {
                if(LobbySceneLogic.Inst != null)
                {
                    if(References.Inst.uiRoot.GetComponent<ReferencesUIRoot>().tutorialObj == null)
                    {
                        // Any nonzero result from the checker holds back the attendance popup on
                        // this tick; the popup is also only considered while no tutorial object
                        // exists.
                        int IsMailSlot =  LobbyTutorialChecker.Do();
                        bool IsGuardian;
                        if(IsMailSlot == 0)
                        {
                            IsGuardian = false;
                        }
                        else
                        {
                            IsGuardian = true;
                        }

                        if (IsGuardian == false && References._GamerData.GetAttendMonthReward(References._GamerData.mAttendInfo) == true)
                            LobbySceneLogic.Inst.attendUI.Show(true);
                    }
                }
                // 시스템 시간 갱신
                References._GamerData.nowTime++;
                // 일반 상점 연장횟수(gold)
                References._GamerData.shopGoldTime--;
                // 캐시 상점 연장횟수(cash)
                References._GamerData.shopCashTime--;
                // 랜덤 
                References._GamerData.shopRandomTime--;
                // Month Pay
                References._GamerData.monthPayTime--;

                // Event-table checks run only while References.IsRequet is false, and each request
                // below tests the flag again before sending.
                if(References.IsRequet == false)
                {
                    // A true result from the date-based update means a reset. The cached PvP
                    // ranker lists and the achievement-entered flag are cleared so they load
                    // again, and the event-info response goes on to request the daily achievement
                    // list.
                    bool isReset = EventXmls.UpdateAllXml(References._GamerData.GetDateTime(), LobbySceneLogic.Inst.SetXmlData);
                    if(isReset == true)
                    {
                        References._GamerData.mSuperiorPvPRankers = null;
                        References._GamerData.mPvPRankers = null;
                        References._GamerData.mServerEnter.EnterAchievement = false;
                        if(References.IsRequet == false)
                        NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Event.Info(), OnResponseInfoUpdateAchievenemet); // 매일 리셋되는 시간으로 데일리 업적 갱신
                    }
                    else if(EventXmls.UpdateAllXml(References._GamerData.nowTime) == true)
                    {
                        // Reached only when the date-based update found no reset; a change found
                        // by nowTime requests event info without refreshing achievements.
                        if(References.IsRequet == false)
                        NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Event.Info(), OnResponseInfo); 
                    }
                }

                // These lobby refreshes run on every tick, after the counters above have moved.
                LobbySceneLogic.Inst.SetTimeFreeShop();
                LobbySceneLogic.Inst.SetPvPTime();
                LobbySceneLogic.Inst.SetTimeSpecialEvent();
                LobbySceneLogic.Inst.ShowServerAchieve();
                LobbySceneLogic.Inst.ShowNotyifyMail();

                //이벤트 체크  
                References._GamerData.TimePass();

                // The random-shop timer wraps by adding an hour: after the decrement above, 0
                // becomes 3600 and -2 becomes 3598.
                if(References._GamerData.shopRandomTime <= 0)
                    References._GamerData.shopRandomTime += 3600;

                // refresh timePass
                References._GamerData.mRefreshInfo.SetRefresh(References._GamerData.nowTime);

                // resetEndTime check
                if(References._GamerData.mLeaf.mResetEndTime < References._GamerData.nowTime)
                    References._GamerData.mRefreshCount.mTicket = 0;
                // Like the ticket count above, the skill-point refresh count is zeroed only once
                // its reset end time is strictly earlier than nowTime.
                if(References._GamerData.mSkillPoint.mResetEndTime < References._GamerData.nowTime)
                    References._GamerData.mRefreshCount.mSPoint = 0;
                References._GamerData.mGold.SetResetCount((int)References._GamerData.nowTime);
                
                //endless time check
                if(References._GamerData.mServerEnter.EnterEndless == true && References._GamerData.infiniteRecord.mEndTime > 0 
                    && References._GamerData.infiniteRecord.mEndTime <= References._GamerData.nowTime)
                {
                    // Endless entry closes only when an end time above 0 has been reached; an end
                    // time of 0 or less never clears these flags.
                    References._GamerData.mServerEnter.EnterEndless = false;
                    References._GamerData.mServerEnter.OpenEndless = false;
                }

                mUpdateTime = 0;
            }
        }
        /// <summary>
        /// Event info is stored only when CheckErrorMsg accepts the response; an error keeps the
        /// previous event data.
        /// </summary>
        void OnResponseInfo(ResultRequestServer _msg)
        {
            if ( Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false ) return;

            References._GamerData.mEventInfo.SetEvent(_msg);

        }
        /// <summary>
        /// Event info is stored before the daily list is requested, so an error response here also
        /// stops the achievement refresh.
        /// </summary>
        void OnResponseInfoUpdateAchievenemet(ResultRequestServer _msg)
        {
            if ( Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false ) return;

            References._GamerData.mEventInfo.SetEvent(_msg);
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Achievement.DailyList(), OnResponseDAchievementList);
        }

        /// <summary>
        /// The achievement data is always applied; the on-screen list is refreshed only if both the
        /// lobby logic and its achievement panel exist.
        /// </summary>
        void OnResponseDAchievementList(ResultRequestServer _msg)
        {
            if ( Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false ) return;

            References._GamerData.SetAchievement(_msg.data["user"]);

            if(LobbySceneLogic.Inst != null && LobbySceneLogic.Inst.achievementUpperObject != null)
            {
                LobbySceneLogic.Inst.achievementUpperObject.mAchievementListUI.RefreshServer();
            }
        }

        /// <summary>
        /// Advances nowTime and calls SetUTime once a second without end; as an iterator it runs
        /// only when passed to StartCoroutine.
        /// </summary>
        IEnumerator onTimer()
        {
            while(true)
            {
                yield return new WaitForSeconds(1);

                References._GamerData.nowTime++;
                References._GamerData.SetUTime();

            }
        }

        /// <summary>
        /// Callback for the reset-time message; it ignores its parameters and loads the login
        /// scene.
        /// </summary>
        static void OnGoLoginScene(object[] _params)
        {
            References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Login);
        }

     
        /// <summary>
        /// Returns false only when _now has reached resetTime and _prev had not: prev 800, now 950,
        /// reset 900 shows the reset message and returns false. If _prev is already at or past the
        /// reset (prev 1000), or _now is still before it, the result is true.
        /// </summary>
        public static bool CheckResetTime(double _prev, double _now)
        {
            if (_prev >= References._GamerData.resetTime)
            {
                return true;
            }

            if (_now >= References._GamerData.resetTime)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("ResetTime"), "OK", OnGoLoginScene);
                return false;
            }

            return true;
        }

        //뽑기 가능 여부 체크 - gachaNotify 
        public void OnGachaNotifyResponse(ResultRequestServer _msg)
        {
            if ( Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false ) return;

            double now = double.Parse(_msg.data["now"].ToJson());

            // When the reset time was crossed, the handler stops before syncing the clock and
            // leaves the login prompt on screen.
            if (CheckResetTime(References._GamerData.nowTime, now) == false)
                return;

            // 시간동기화
            References._GamerData.NowTimePass(now);

            LitJson.JsonData user = _msg.data["user"];

            //거리뽑기 count
            int sRemainCount = int.Parse(user["gbox"]["count"].ToJson());
            //거리뽑기 시간 
            int sRemainTime = int.Parse(user["gbox"]["n_time"].ToJson());
            //거리뽑기 이벤트 시간  
            int eRemainTime = int.Parse(user["gbox"]["e_time"].ToJson());

            //크리스탈뽑기 count
            int cCount = int.Parse(user["jbox"]["count"].ToJson());
            //크리스탈뽑기 시간 
            int cRemainTime = int.Parse(user["jbox"]["e_time"].ToJson());

            // sRemainTime and cRemainTime are absolute server times and are turned into remaining
            // seconds here: n_time 1500 with now 1200 gives 300. eRemainTime is passed unchanged.
            References._GamerData.SetTimeFreeShop(sRemainCount, sRemainTime - (int)now, cCount, cRemainTime - (int)now, eRemainTime);

            LobbySceneLogic.Inst.UpdatePlayerInfo();
        }
        /// <summary>
        /// Maps the GetDateTime hour to a slot: 9–11 gives 1, 12–17 gives 2, and 18–23 and 0–8 give
        /// 3. From minute 31 of the last hour before 12:00, 18:00 and 9:00 it returns 0 instead, so
        /// 11:45 gives 0 and 11:30 gives 1.
        /// </summary>
        public static int StageEnter()
        {
            System.DateTime time = References._GamerData.GetDateTime();
            // Local Time Only
            if(9 <= time.Hour && time.Hour < 12)
            {
                if(time.Hour == 11 && time.Minute > 30)
                    return 0;

                return 1;
            }
            else if( 12 <= time.Hour && time.Hour < 18)
            {
                if(time.Hour == 17 && time.Minute > 30)
                    return 0; 

                return 2; 
            }
            else if(18 <= time.Hour)
            {
                return 3;
            }
            else if(time.Hour < 9)
            {
                if(time.Hour == 8 && time.Minute > 30)
                    return 0;
                return 3;
            }
            else
            {
                return 0; 
            }
        }

        /// <summary>
        /// Uses the same hour ranges as StageEnter but has no closing window, so 11:45 gives 1
        /// where StageEnter gives 0.
        /// </summary>
        public static int StageEnterIndex()
        {
            System.DateTime time = References._GamerData.GetDateTime();
            // Local Time Only
            if(9 <= time.Hour && time.Hour < 12)
            {
                if(time.Hour == 11 && time.Minute > 30)
                    return 1;
                return 1;
            }
            else if( 12 <= time.Hour && time.Hour < 18)
            {
                if(time.Hour == 17 && time.Minute > 30)
                    return 2;
                return 2; 
            }
            else if(18 <= time.Hour)
            {
                return 3; 
            }
            else if(time.Hour < 9)
            {
                if(time.Hour == 8 && time.Minute > 30)
                    return 3;
                return 3;
            }
            else
            {
                return 0; 
            }
        }
    }
}
