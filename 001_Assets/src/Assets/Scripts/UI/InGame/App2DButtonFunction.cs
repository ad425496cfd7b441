/*
 * Handles the in-game battle buttons: hero, skill and servant clicks, auto battle, replay, double
 * speed, camera angle, and the give-up, skip, back-to-lobby and stop-tutorial confirmations. Each
 * Show…Msg method pauses the game by zeroing Time.timeScale after saving the old value in
 * mLastTimeScale. It then registers a Yes and a No handler on the shared system message UI. Yes
 * either loads the lobby or first sends a fail or end request whose response handler loads the
 * lobby. No restores the saved time scale. The auto-battle flag is a static field, so every
 * instance and later scene shares it.
 */
using UnityEngine;
using System;
using Torvaria.Net.Request.Stage;
using System.Collections.Generic;
using Torvaria.Net.Request.Daily;
using Torvaria.Net.Request;
using Torvaria.Net.Request.Guild.WorldBoss;

namespace Torvaria
{
    /** \ingroup __GP__ClassDescriptions
     *  \par Class Description: 인게임 버튼 기능 클래스 @n
     *  \par Created Date: 2013.05.23
     */
    public class App2DButtonFunction : MonoBehaviour
    {
        #region Delegate callback.

        /// <summary>
        /// 호출 Callback Delegate.
        /// </summary>
        public Fensanix.Util.BaseDelegate delegateOnClickHero;

        /// <summary>
        /// 호출 Callback Delegate.
        /// </summary>
        public Fensanix.Util.BaseDelegateInt delegateOnClickGuardian;

        #endregion Delegate callback.

        /// <summary>
        /// 마지막 TimeScale
        /// 항복 및 사용자 시야전환등에 쓰인다
        /// </summary>
        float mLastTimeScale;

        // Default:true.
        private static bool auto = true;

        /// <summary>
        /// Wires the click delegates to the player character and the summoner, so
        /// OnClickMainCharacter and OnClickServant throw a NullReferenceException if they are
        /// pressed before this Unity Start call has run.
        /// </summary>
        void Start()
        {
            delegateOnClickHero = References.Inst.pc.OnClickDevilTrigger;
            delegateOnClickGuardian = References.Inst.summoner.OnSummon;

        }

        private void RequestFailStage()
        {
            // The stage uuid comes from the stage begin data, so this is only meaningful after a
            // stage has been started.
            string uuid = References._GamerData.StageData.BeginStage.uuID;
            NetworkProcessor.Inst.Request(new Fail(uuid), OnResponseFailStage);
        }

        private void RequestFailContent()
        {
            string uuid = References._GamerData.StageData.BeginStage.uuID;

            // Only Bonus and Training stage types send a request; for any other type nothing is
            // sent, so no response arrives and no lobby load follows from this call.
            if (References._GamerData.stageType == GamerData.StageType.Bonus)
            {
                NetworkProcessor.Inst.Request(new BounsStageFail(uuid), OnResponseFailStage);
            }
            else if (References._GamerData.stageType == GamerData.StageType.Training)
            {
                NetworkProcessor.Inst.Request(new TrainingStageFail(uuid), OnResponseFailStage);
            }
        }

        private void RequestFailPvP()
        {
            int arenaId = 0;
            int oldScore = 0;
            int newScore = 0;

            arenaId = References._GamerData.matchPlayer.mUserNum;
            oldScore = References._GamerData.matchPlayer.mRank;
            newScore = References._GamerData.matchPlayer.mUserNum;
        }

        private void OnResponseFailStage(Msg.ResultRequestServer _msg)
        {
            // On an error result the handler returns before loading the lobby, so the player stays
            // in the battle scene.
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }            

            References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Lobby);
        }

        private void OnResponseFailPvP(Msg.ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }

            References._GamerData.SetAchievement(_msg.data["user"]);

            References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Lobby);
        }

        /// <summary>
        /// Sums all entries, for example [100, 250] gives 350; an empty list gives 0.
        /// </summary>
        int GetScore(List<int> _Scores)
        {
            int result = 0;

            for(int i = 0; i < _Scores.Count; i ++)
            {
                result += _Scores[i];
            }

            return result;
        }

        private void OnResponWorldBossStage(Msg.ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }            

            // The "gboss" node is re-serialised to JSON and mapped onto WorldBossEndInfo, whose
            // scores and daily data drive the assignments below.
            var info = LitJson.JsonMapper.ToObject<ServerDataScheme.WorldBossEndInfo>(_msg.data["gboss"].ToJson());            
        
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            int pass = int.Parse(_msg.data["now"].ToString());
            // Both the personal world point and the guild record point are set to the same total
            // of the returned scores.
            References._GamerData.myGuild.mMyWorldPoint = GetScore(info.info.scores);
            References._GamerData.myGuild.mMyGuildRecord.WorldBossPoint = GetScore(info.info.scores);
        
            Fensanix.ANewGDR.AData gboosContent = GameDataRepository.Inst.GetContentsInfoTableData(24);
            int count = gboosContent.GetValueInt(ContentsTableKey.enter_limit);
            // Remaining entries equal the content's enter_limit minus the server's daily count,
            // for example a limit of 3 with 1 used leaves 2.
            References._GamerData.myGuild.mMyGuildRecord.mWroldBossCount = count - info.info.daily.count;        

            References._GamerData.mRefreshCount.mWMode.reward = info.info.daily.reward;

            References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Lobby);
        }
        
        /// <summary>
        /// 포기 클릭.
        /// <그만두면 실패처리 됩니다.><YES> <NO>
        /// </summary>
        private void OnGiveUp(params object[] _params)
        {
            // Leaving a battle always turns off consecutive (replay) stages and clears the in-game
            // tutorial and call message before choosing the exit path.
            References._GamerData.IsConsecutivelyStage = false;
            References.Inst.uiRoot.GetComponent<ReferencesUIRoot>().DeleteTutorialInGame();
            References.Inst.scenarioSceneSystem.callMsgUI.Disable();
            // The exit path depends on selectPartyID: ids 1 and 2 send a stage fail request, 4
            // goes straight to the lobby, and 6 through 15 send a content fail request. The super
            // PvP party range goes to the lobby, 24 sends a world boss end request, and any other
            // id goes to the lobby.
            if (References._GamerData.selectPartyID == 1 || References._GamerData.selectPartyID == 2)
            {
                // Stage를 실패처리 함.
                RequestFailStage();
            }
            else if (References._GamerData.selectPartyID == 4)
            {
                References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Lobby);
            }
            else if (References._GamerData.selectPartyID >= 6 && References._GamerData.selectPartyID <= 15)
            {
                RequestFailContent();
            }
            else if (References._GamerData.selectPartyID >= ContentsInfoTableKey.SuperPvPAttack && References._GamerData.selectPartyID < ContentsInfoTableKey.SuperPvPAttack + ContentsInfoTableKey.superpvp_party_count)
            {
                References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Lobby);
            }
            else if (References._GamerData.selectPartyID == 24)
            {
                int guildAreaId = References._GamerData.selectGuildAreaID;
                string uuid = References._GamerData.selectGuildStageuuID;
                // The points sent are the difference between the guild record's world boss points
                // and the player's own world points, for example 900 - 600 = 300.
                int NowPoint = References._GamerData.myGuild.mMyGuildRecord.mWorldBossPoint - References._GamerData.myGuild.mMyWorldPoint;

                NetworkProcessor.Inst.Request(new end(References._GamerData.myGuild.mNum, guildAreaId, uuid, NowPoint), OnResponWorldBossStage);
            }
            else
            {
                References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Lobby);
            }
        }

        /// <summary>
        /// 포기 Cancel 클릭.
        /// </summary>
        private void OnCancel(params object[] _params)
        {
            // Restores the value saved by the Show…Msg method that opened the dialog; the dialog
            // had set the scale to zero.
            Time.timeScale = mLastTimeScale;
        }

        /// <summary>
        /// 포기 메시지.
        /// </summary>
        public void ShowGiveUpMsg()
        {
            // While an ultimate skill camera shot is active, the dialog is not opened, so time is
            // not paused in the middle of that effect.
            if (null != UltimateSkillCamFX.Shooter)
            {
                return;
            }
            InfoAgent.Inst.ResumeTimer();
            // The current scale must be saved before it is zeroed. Otherwise OnCancel would
            // restore 0 and leave the game frozen; for example, at double speed 2.0 is saved and
            // restored.
            mLastTimeScale = Time.timeScale;
            Time.timeScale = 0.0f;
            References.Inst.sysMsgUI.SetFuncYes(new Fensanix.Util.BaseDelegateParams(OnGiveUp));
            References.Inst.sysMsgUI.SetFuncNo(new Fensanix.Util.BaseDelegateParams(OnCancel));
            References.Inst.sysMsgUI.Show(StringTable.Get("$$GameGiveUpConfirm"), false);
        }

        private void OnGiveUpToLobby(params object[] _params)
        {
            // Resets the gauge event maximum to its default before leaving, so a tutorial-specific
            // value does not carry into the lobby.
            Define.Value.GaugeEventMax = Define.Value.DefaultGaugeEventMax;
            References._GamerData.IsConsecutivelyStage = false;

            References.Inst.uiRoot.GetComponent<ReferencesUIRoot>().DeleteTutorialInGame();
            References.Inst.scenarioSceneSystem.callMsgUI.Disable();

            // Clears the selected stage only when it is the tutorial stage, so the lobby does not
            // reopen the tutorial stage.
            if(References._GamerData.selectStageID == Define.Value.TutorialStageID)
            {
                References._GamerData.selectStageID = 0;
            }
            References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Lobby);
            
            // The 2D menu objects are switched after LoadLevel is called, hiding the skip menu and
            // restoring the menu, black overlay and class skill button.
            References2D.Inst.skipMenu.SetActive(false);
            References2D.Inst.menu.SetActive(true);
            References2D.Inst.black.SetActive(true);
            NewBattleInputSystem.HideClassSkillBtn(false);
        }

        /// <summary>
        /// 스킵 메시지.
        /// </summary>
        public void ShowSkipMsg()
        {
            if (null != UltimateSkillCamFX.Shooter)
            {
                return;
            }
            InfoAgent.Inst.ResumeTimer();
            mLastTimeScale = Time.timeScale;
            Time.timeScale = 0.0f;
            References.Inst.sysMsgUI.SetFuncYes(new Fensanix.Util.BaseDelegateParams(OnGiveUpToLobby));
            References.Inst.sysMsgUI.SetFuncNo(new Fensanix.Util.BaseDelegateParams(OnCancel));
            References.Inst.sysMsgUI.Show(StringTable.Get("$$TutorialSkip"), false);
        }

        /// <summary>
        /// 로비 이동 메시지.
        /// </summary>
        public void ShowToLobbyMsg()
        {
            // Unlike the give-up and skip dialogs, this one does not call InfoAgent.ResumeTimer
            // before pausing.
            if (null != UltimateSkillCamFX.Shooter)
            {
                return;
            }
            mLastTimeScale = Time.timeScale;
            Time.timeScale = 0.0f;
            References.Inst.sysMsgUI.SetFuncYes(new Fensanix.Util.BaseDelegateParams(OnToLobby));
            References.Inst.sysMsgUI.SetFuncNo(new Fensanix.Util.BaseDelegateParams(OnCancel));
            References.Inst.sysMsgUI.Show(StringTable.Get("$$BackToLobby"), false);
        }

        /// <summary>
        /// 튜토리얼 나가기 메시지.
        /// </summary>
        public void ShowStopTutorial()
        {
            mLastTimeScale = Time.timeScale;
            Time.timeScale = 0.0f;
             
            // The tutorial flag is cleared while the message is open, and OnStartTutorial sets it
            // back and restores the saved time scale when the message is confirmed.
            References._GamerData.IsTutorial = false;

            References.Inst.sysMsgUI.Show(StringTable.Get("$$TutorialBackBtn"), new Fensanix.Util.BaseDelegateParams(OnStartTutorial), new object[0]);
        }

        private void OnStartTutorial(params object[] _params)
        {
            References._GamerData.IsTutorial = true;

            Time.timeScale = mLastTimeScale;
        }

        /// <summary>
        /// 로비로 클릭.
        /// <진행상황을 저장하고 로비 화면으로 이동합니다.><YES> <NO>
        /// </summary>
        private void OnToLobby(params object[] _params)
        {
            References._GamerData.IsConsecutivelyStage = false;
            References.Inst.uiRoot.GetComponent<ReferencesUIRoot>().DeleteTutorialInGame();
            References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Lobby);
        }

        public void OnClickMainCharacter()
        {
            delegateOnClickHero();
        }

        public void OnClickSkill(int _Index)
        {
            References.Inst.pc.OnSkill(_Index);
        }

        public void OnClickServant(int _Index)
        {
            delegateOnClickGuardian(_Index);
        }

        #region auto
        /// <summary>
        /// Sets the shared flag without refreshing the icon or the summoner; call SwitchAuto or
        /// RefreshAutoIcon afterwards to apply it.
        /// </summary>
        public static void ResetAuto(bool _auto)
        {
            auto = _auto;
        }

        public static bool Auto
        {
            get
            {
                return auto;
            }
        }

        /// <summary>
        /// Does not toggle the flag; it reapplies the current value to the icon and the summoner.
        /// </summary>
        public void SwitchAuto()
        {
            // 화면 갱신
            SetAutoIcon();
        }

        public void RefreshAutoIcon()
        {
            // Labels stay white while auto is on and turn gray when it is off; the sprite switches
            // between "Battle_On" and "Battle_Off", and the effect object follows the flag.
            Color color = Color.white;
            if (auto)
            {
                References2D.Inst.refInGameUI.autoBattle.spriteName = "Battle_On";
            }
            else
            {
                References2D.Inst.refInGameUI.autoBattle.spriteName = "Battle_Off";
                color = Color.gray;
            }

            foreach(var label in References2D.Inst.refInGameUI.lableAutoBattles)
            {
                label.color = color;
            }
            References2D.Inst.refInGameUI.fxAutoBattle.SetActive(auto);
        }

        /// <summary>
        /// 자동 전투 설정
        /// </summary>
        public void SetAuto()
        {
            References.Inst.summoner.SetAuto(auto);

        }

        private void SetAutoIcon()
        {
            RefreshAutoIcon();
            SetAuto();
        }
        #endregion auto

        void OnLevelWasLoaded(int _level)
        {
        }

        /// <summary>
        /// Static so it can be called with any flag value; it sets the replay label colour, effect
        /// and sprite the same way RefreshAutoIcon does for auto.
        /// </summary>
        public static void RefreshReplay(bool _replay)
        {
            if (_replay)
            {
                References2D.Inst.refInGameUI.lableReplay.color = Color.white;
                References2D.Inst.refInGameUI.fxReplay.SetActive(true);
                References2D.Inst.refInGameUI.replay.spriteName = "Battle_On";
            }
            else
            {
                References2D.Inst.refInGameUI.lableReplay.color = Color.gray;
                References2D.Inst.refInGameUI.fxReplay.SetActive(false);
                References2D.Inst.refInGameUI.replay.spriteName = "Battle_Off";
            }
        }

        public void SwitchReplay()
        {
            // The replay state is the gamer data's consecutive-stage flag itself, so OnGiveUp,
            // OnGiveUpToLobby and OnToLobby clearing it also turns replay off.
            References._GamerData.IsConsecutivelyStage = !References._GamerData.IsConsecutivelyStage;
            RefreshReplay(References._GamerData.IsConsecutivelyStage);
        }

        public void OnPressReplay()
        {
            BaseAppLauncher.LastInst.OnClickReplay();
        }

        public void OnClickAutoBtn()
        {
            // The flag is toggled first, then SetAutoIcon updates the icon and pushes the new
            // value to the summoner in that order.
            auto = !auto;
            SetAutoIcon();
        }

        public void OnClick2X()
        {
            BaseAppLauncher.LastInst.OnClick2X();
        }
        
        public static void ApplyCamRot()
        {
        }

        public static void RefreshCamRot()
        {
        }

        public void SwitchCamAngle()
        {
        }

        public void OnClickCamAngle()
        {
            BaseAppLauncher.LastInst.OnClickCamAngle();
        }
    }
}
