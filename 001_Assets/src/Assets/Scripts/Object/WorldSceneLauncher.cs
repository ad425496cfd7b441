/*
 * Runs the world battle scene's launcher. On init it shows the 3D root and the in-game UI, and
 * picks a stage ID for the time-limit check. It then applies the shared double-speed flag to
 * Time.timeScale and to the 2X labels, effect and icon. The flag is static, so it outlives any one
 * launcher: Switch2X flips it, Refresh2X re-applies it, and OnTerminate grays the 2X UI.
 * LateUpdate turns pinch gestures into a new battle camera distance.
 */
using UnityEngine;
using Fensanix;
namespace Torvaria {
    public class WorldSceneLauncher : BaseAppLauncher {
        /// <summary>
        /// Shared by every launcher instance. ResetDoubleSpeed only sets it, so the time scale and
        /// UI change only when Refresh2X runs.
        /// </summary>
        static bool doubleSpeed = false;

        public static bool DoubleSpeed { get { return doubleSpeed; } }

        public static void ResetDoubleSpeed(bool _ds) {
            doubleSpeed = _ds;
        }

        protected override float GetDefaultTimeScale() {
            // These are the same two values Refresh2X writes to Time.timeScale for each state of
            // the flag.
            return doubleSpeed ? Define.Value.DoubleSpeedTimeScale : Define.Value.CorrectMoveSpeed;
        }

        protected static void Init2XUI() {
            // Returns without touching the 2X UI while the 2D references or the in-game UI are not
            // built yet.
            if (References2D.Inst == null)
                return;

            if (References2D.Inst.refInGameUI == null)
                return;

            foreach (UILabel x2 in References2D.Inst.refInGameUI.label2Xs) {
                x2.color = Color.gray;
            }

            References2D.Inst.refInGameUI.fx2X.SetActive(false);
            References2D.Inst.refInGameUI.icon2X.spriteName = "Battle_Off";
        }

        public static void Refresh2X() {
            // Unlike the off branch, this branch reads refInGameUI without null checks, so the
            // in-game UI must exist.
            if (doubleSpeed) {
                Time.timeScale = Define.Value.DoubleSpeedTimeScale;

                foreach (UILabel x2 in References2D.Inst.refInGameUI.label2Xs) {
                    x2.color = Color.white;
                }

                References2D.Inst.refInGameUI.fx2X.SetActive(true);
                References2D.Inst.refInGameUI.icon2X.spriteName = "Battle_On";
            }
            else {
                Time.timeScale = Define.Value.CorrectMoveSpeed;
                WorldSceneLauncher.Init2XUI(); 
            }
        }

        protected static void Release2XUI() {
            if (References2D.Inst == null)
                return;

            if (References2D.Inst.refInGameUI == null)
                return;

            foreach (UILabel x2 in References2D.Inst.refInGameUI.label2Xs) {
                x2.color = Color.gray;
            }

            References2D.Inst.refInGameUI.fx2X.SetActive(false);
            References2D.Inst.refInGameUI.icon2X.spriteName = "Battle_Off";
        }

        public static void _Init(BaseAppLauncher _launcher) {
            CheckPrerequisites();

            References.Inst.root3D.SetActive(true);
            References2D.Inst.refInGameUI.defaultUI.SetActive(true);
            References2D.Inst.refInGameUI.parentAttachedUI.gameObject.SetActive(true);
            // The GamerData selection wins and SceneInfo's current stage is the fallback; 0 is
            // passed when neither exists.
            int stageID = 0;
            if (References._GamerData != null) {
                stageID = References._GamerData.selectStageID;
            }
            else if (SceneInfo.Inst != null) {
                stageID = SceneInfo.Inst.CurrentStageID;
            }
            _launcher.CheckTimeLimit(stageID);
            
            Refresh2X();
            ReferencesUIRoot.Inst.buttonFunction.RefreshAutoIcon();

            References.Inst.ShowBattleUI(References.Inst.settingData.IsShop);
            App2DButtonFunction.ApplyCamRot();
        }

        public static void Switch2X() {
            doubleSpeed = !doubleSpeed;
            WorldSceneLauncher.Refresh2X();
        }

        public override void OnClick2X() {
            Switch2X();
        }

        protected override void OnInit() {
            base.OnInit();
            WorldSceneLauncher._Init(this);
        }

        protected override void OnTerminate() {
            base.OnTerminate();
            Release2XUI();
        }

        void LateUpdate() {
            // A PinchScale of exactly 1 means no pinch. Example: 1.1 gives dist = 3 * (1 - 1.1) =
            // -0.3, bringing the camera 0.3 closer, while 0.9 pushes it 0.3 farther.
            if (Lean.LeanTouch.PinchScale != 1f) {
                float dist = 3f * (1f - Lean.LeanTouch.PinchScale);

                // The far distance is clamped to the view-2 range and the near distance follows at
                // a fixed offset below it. ftc's current distance is then clamped into that new
                // band before Jump.
                float camDist = Mathf.Clamp(Define.Value.CameraDistBattleView.y + dist, Define.Value.CameraDistNearView2, Define.Value.CameraDistFarView2);
                float nearDist = camDist - Define.Value.CameraDistNearOffset;

                Define.Value.CameraDistBattleView = new Vector2(nearDist, camDist);
                References.Inst.ftc.distance = Mathf.Clamp(References.Inst.ftc.distance, nearDist, camDist);
                References.Inst.ftc.Jump();
            }
        }
    }
}
