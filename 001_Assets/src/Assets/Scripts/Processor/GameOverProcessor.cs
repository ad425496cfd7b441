/*
 * Singleton that runs the game-over sequence once. Do returns early if the player controller
 * already reports game end. Otherwise it starts the sequence and marks game end, so repeat calls
 * are ignored. StartProcess hides the in-game UI, pauses the timer and slows time to 0.3. It
 * restores normal speed after delay / 2 (1.0) and, after the full 2.0 delay, OnGameOver shows the
 * game-over panel with the time-over flag and resets both flags. If the game-clear panel is
 * already showing, it only sets the sprite.
 */
using UnityEngine;
using Fensanix;
using Fensanix.Action;
//using Fensanix.Event;
//using Fensanix.FSM;

namespace Torvaria
{
    public class GameOverProcessor : MonoBehaviour
    {
        /// <summary>
        /// Set once in Awake, which asserts that no second instance exists.
        /// </summary>
        private static GameOverProcessor instGameOverProcessor = null;
        public static GameOverProcessor Inst
        {
            get { return instGameOverProcessor; }
        }

        /// <summary>
        /// True from the start of the sequence until OnGameOver, and again whenever the game-over
        /// panel is active.
        /// </summary>
        public static bool Doing
        {
            get
            {
                var result = true;
                return instGameOverProcessor.start ||
                       References2D.Inst.refInGameUI.gameOver.activeSelf == result;
            }
        }

        /// <summary>
        /// Set by Do(bool), then read and reset to false in OnGameOver.
        /// </summary>
        private bool timeOver; 
        private bool start;

        private void Awake()
        {
            Util.CheckCondition(instGameOverProcessor == null);
            instGameOverProcessor = this;
        }

        void OnGameOver(object[] _params)
        {
            SingletonBase<DebugLog>.instance.DebugLogPlus("OnGameOver");
            References2D.Inst.refInGameUI.gameOver.SetActive(true);
            References2D.Inst.refInGameUI.gameOver.GetComponent<GameOverUI>().SetSprite(timeOver);
            timeOver = false;
            start = false;
        }

        public static void Do()
        {
            if (References.Inst.pc.GameEnd)
            {
                SingletonBase<DebugLog>.instance.DebugLogPlus("GameEnd == true");
                return;
            }
            instGameOverProcessor.StartProcess();
            References.Inst.pc.SetGameEnd();

        }
        public static void Do(bool _TimeOver)
        {
            if (References.Inst.pc.GameEnd)
            {
                SingletonBase<DebugLog>.instance.DebugLogPlus("GameEnd == true");
                return;
            }
            // The time-over path also hides the caution display before the sequence starts.
            References2D.Inst.caution.SetActive(false);
            instGameOverProcessor.StartProcess(_TimeOver);
            References.Inst.pc.SetGameEnd();

        }

        private void StartProcess()
        {

            // When the clear panel is active, start stays false and OnGameOver is never scheduled.
            // Do still marks game end.
            if (References2D.Inst.refInGameUI.gameClear.activeSelf)
            {
                References2D.Inst.refInGameUI.gameOver.GetComponent<GameOverUI>().SetSprite(timeOver);
                return;
            }


            start = true;
            var delay = 2.0f;
            Torvaria.ABaseAttachedUI.ShowAll(false);
            References2D.Inst.refInGameUI.gameObject.SetActive(false);

            Extension.NCustomFunctions.Inst.Call("Timer_Pause");

            Time.timeScale = 0.3f;
            MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(delay / 2.0f,
                _params =>
                {
                    Time.timeScale = 1.0f;
                }
                );
            MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(delay, OnGameOver); 
        }

        private void StartProcess(bool _TimeOver)
        {
            timeOver = _TimeOver;
            StartProcess();
        }

    }
}
