/*
 * Defeat end screen built on ABaseGameEndUI. Start fills the navigation labels from StringTable,
 * and IsValid blocks this screen while the game-clear screen is active. OnStart switches the UI
 * state to EndUI, clears the consecutive-stage flag, raises eventOnStart, and freezes time one
 * second later. It then sends the failure report that matches the selected party ID, and the
 * response handlers sync the server time and, for PvP, achievements.
 */
using System.Collections;
using UnityEngine;
using UniLinq;
using DG.Tweening;
using Torvaria;
using Torvaria.Msg;
using Torvaria.Net.Request;
using Fensanix;
using static Fensanix.ANewGDR;
using static Fensanix.ABDR;
using Fensanix.Action;

using Msg = Torvaria.Msg;
using Torvaria.Net.Request.Daily;
using Torvaria.Net.Request.Stage;
using Torvaria.Net.Request.PvP;
//using Fensanix.Control;

namespace Torvaria
{
    public class GameOverUI : ABaseGameEndUI
    {
        public UITexture gameOver;
        public UISprite timeOver;
        public UILabel MoveLobbyLabel;
        public UILabel MoveBattlefieldLabel;
        public UILabel MoveGuardianListLabel;
        public UILabel MoveStageLabel;
        public UILabel growthTipLabel;
        public UILabel moveEquipmentLabel;
        public UILabel moveSkillLabel;
        public UILabel moveGashaponLabel;
        public UILabel moveEventShopLabel;

        public event Fensanix.Util.BaseDelegateParams eventOnStart;
        
        void Start()
        {
            SetLabel();
        }
        
        void SetLabel()
        {
            MoveLobbyLabel.text = StringTable.Get("$$MoveLobby");
            MoveBattlefieldLabel.text = StringTable.Get("$$MoveWorld");
            MoveGuardianListLabel.text = StringTable.Get("$$GuardianList");
            MoveStageLabel.text = StringTable.Get("$$MoveStage");
            growthTipLabel.text = StringTable.Get("GrowthTip");
            moveEquipmentLabel.text = StringTable.Get("Equipment") + " " + StringTable.Get("GearUpgrade");
            moveSkillLabel.text = StringTable.Get("Skill") + " " + StringTable.Get("LevelUp");
            moveGashaponLabel.text = StringTable.Get("GuardianGet");
            moveEventShopLabel.text = StringTable.Get("SpecialEvnet");
        }

        protected override string GetCharacterVoicePath(AData _td)
        {
            // Supplies the voice_failed column of the character's table entry as the voice path.
            return _td.GetValue(CharacterTableKey.voice_failed);
        }

        protected override bool IsValid()
        {
            return !References2D.Inst.refInGameUI.gameClear.activeSelf;
        }
        
        public void SetSprite(bool _TimeOver)
        {
            // Exactly one of the two defeat images is shown: the time-over sprite when true, the
            // game-over texture otherwise.
            gameOver.gameObject.SetActive(!_TimeOver);
            timeOver.gameObject.SetActive(_TimeOver);
        }
        
        #region Request
        
        void RequestFailStage()
        {
            string stageUID = References._GamerData.StageData.BeginStage.uuID;
            Debug.Log("Stage uuid: " + stageUID);
            
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Stage.Fail(stageUID), OnResponseFailStage);
        }
        
        void RequestFailContent()
        {
            string stageUID = References._GamerData.StageData.BeginStage.uuID;
            
            // Only the Bonus and Training stage types send a request; any other type sends
            // nothing.
            if (References._GamerData.stageType == GamerData.StageType.Bonus)
            {
                NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Daily.BounsStageFail(stageUID), OnResponseFailStage);
            }
            else if (References._GamerData.stageType == GamerData.StageType.Training)
            {
                NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Daily.TrainingStageFail(stageUID), OnResponseFailStage);
            }
        }

        void OnResponseFailStage(Msg.ResultRequestServer _msg)
        {
            // Stops when CheckErrorMsg reports a failure, leaving the local time untouched.
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
            {
                return;
            }
            
            // The server's now value is turned back into JSON text and parsed as a double before
            // it is passed to NowTimePass.
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            Debug.Log("Fail Stage");
        }
        
        void OnResponseFailPvP(Msg.ResultRequestServer _msg)
        {
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
            {
                return;
            }

            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            References._GamerData.SetAchievement(_msg.data["user"]);
        }
        #endregion
        
        protected override void OnStart()
        {
            // When a system UI is open it stays the current state and EndUI is recorded as the
            // previous state; otherwise EndUI becomes current.
            if (References.UIStatu == References.UIBack.SystemUI)
            {
                References.PerUIStatu = References.UIBack.EndUI;
            }
            else
            {
                References.UIStatu = References.UIBack.EndUI;
            }

            References._GamerData.IsConsecutivelyStage = false;
            References.Inst.scenarioSceneSystem.callMsgUI.Disable();
            
            // WaitForSeconds runs on scaled time, so the game keeps running for one more game
            // second before timeScale drops to zero.
            StartCoroutine(CoroutineStopTimer());
            if (eventOnStart != null)
            {
                eventOnStart.Invoke(null);
            }
            
            // Party IDs 1-2 report a normal stage failure and 6-15 a daily content failure, while
            // 16-17 only clear the endless-entry flag locally; other IDs send nothing.
            if (References._GamerData.selectPartyID == 1 || References._GamerData.selectPartyID == 2)
            {
                RequestFailStage();
            }
            else if (References._GamerData.selectPartyID >= 6 && References._GamerData.selectPartyID <= 15)
            {
                RequestFailContent();
            }
            else if (References._GamerData.selectPartyID >= 16 && References._GamerData.selectPartyID <= 17)
            {
                References._GamerData.mServerEnter.EnterEndless = false;
            }
        }

        IEnumerator CoroutineStopTimer()
        {
            yield return new WaitForSeconds(1f);
            Time.timeScale = 0f;
        }

        protected override void OnEnd()
        {
        }
    }
}
