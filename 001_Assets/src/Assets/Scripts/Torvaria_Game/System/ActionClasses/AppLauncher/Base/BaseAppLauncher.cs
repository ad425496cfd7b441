/*
 * Sets up and tears down a battle scene for the app launcher. Init records the launcher as
 * LastInst, resets the helpers and the static attached-UI table, and restores the in-game UI and
 * its auto-battle and replay buttons. OnStart shows the start message after a short delay.
 * CheckTimeLimit reads the stage table and starts a countdown coroutine, which ends the game when
 * the limit passes unless hookOnTimeOver handles it.
 */
using Fensanix.App;
using Torvaria.Msg;
using Torvaria.Net.Request;

namespace Torvaria
{
	public class BaseAppLauncher : AAppLauncher
	{
		private bool disableAreaHit = false;
		[UnityEngine.HideInInspector]
		public bool replay = false;
		/// <summary>
		/// Set in Init; LastInst and DefaultTimeScale depend on Init having run.
		/// </summary>
		private static BaseAppLauncher instLastLauncher = null;

		private float curLimit;
		public Fensanix.Util.CheckerDelegate hookOnTimeOver;

		public bool DisableAreaHit {
			get { return disableAreaHit; }
			set { disableAreaHit = value; }
		}

		public static BaseAppLauncher LastInst {
			get { return instLastLauncher; }
		}

		public static float DefaultTimeScale {
			get { return instLastLauncher.GetDefaultTimeScale(); }
		}

		protected virtual float GetDefaultTimeScale ()
		{
			return Define.Value.CorrectMoveSpeed;
		}

		public virtual void OnClickCamAngle ()
		{
			ReferencesUIRoot.Inst.buttonFunction.SwitchCamAngle ();
		}

		public virtual void OnClick2X ()
		{
		}

		public virtual void OnClickReplay ()
		{
			if (References._GamerData == null) {
				return;
			}

			// Replay can only be toggled for party 1 on a stage that is not a sub stage and not in
			// hell mode.
			if (References._GamerData.selectPartyID != 1 || References._GamerData.IsSubStage) {
				return;
			}

			if (Torvaria.StageSelectUI.stageMode == Torvaria.StageSelectUI.StageMode.hell) {
				return;
			}

			ReferencesUIRoot.Inst.buttonFunction.SwitchReplay ();
		}

		public virtual System.Collections.ArrayList GetParty ()
		{
			return Summoner.GetPartyIncludeDead ();
		}

		/// <summary>
		/// StringTable is created and initialised before the data loads and before LoadAll, which
		/// needs the instance.
		/// </summary>
		public static void CheckPrerequisites ()
		{
			if (StringTable.Inst == null) {
				Fensanix.Util.InstantiateResource("Management/StringTable");
				StringTable.Inst.Init ();
			}

			References.CheckUI ();

			GameDataRepository.Inst.LoadPrerequisites ();
			GameDataRepository.Inst.LoadOther ();

			StringTable.Inst.LoadAll ();

			// Load any 2D UI resources needed for in-game.
			References.Inst.Check2D (true);
			References2D.Inst.refInGameUI.gameObject.SetActive (true);
		}

		protected override object[] GetAppPrefab()
		{
			return new object[] { true, UnityEngine.Resources.Load<UnityEngine.GameObject> (Torvaria.Define.PrefabPath.App) };
		}

		protected virtual void OnApplicationQuit ()
		{
			if (References.Inst == null || References._GamerData == null) {
				return;
			}
			References.Inst.WriteData ();
		}

		protected virtual void OnApplicationPause (bool pauseStatus)
		{
			if (References.Inst == null || References._GamerData == null) {
				return;
			}

			if (pauseStatus) {
				Igaw.EndSession ();
			} else {
				Igaw.StartSession ();
			}
		}

		protected virtual bool OnSkipStartMsg ()
		{
			return false;
		}

		/// <summary>
		/// Stops without gamer data, with a stage ID below 1, without 2D references, or when a
		/// subclass skips. The superior arena returns after the start effect has been spawned but
		/// before any text is shown. For lower stage IDs, the hard offset is removed first, and a
		/// result above 3000 shows no message.
		/// </summary>
		private void InitStartMsg (object[] _params)
		{
			if (References._GamerData == null || References._GamerData.selectStageID < 1) {
				return;
			}

			if (References2D.Inst == null) {
				return;
			}

			if (OnSkipStartMsg ()) {
				return;
			}

			References2D.Inst.refInGameUI.UpdateStageInfo ();

			Fensanix.Util.InstantiateResource (Define.EffectPath.UI_Battle_Start_FX, References2D.Inst.centerEffects);

			if (References._GamerData.selectStageID == Define.Value.ArenaStageID) {
				References2D.Inst.startMsg.text = StringTable.Get ("StartBattle");
			} else if (References._GamerData.selectStageID == Define.Value.SuperiorArenaStageID) {
				return;
			} else if (References._GamerData.selectStageID > Define.Value.DailyMode) {
				References2D.Inst.startMsg.text = StringTable.Get ("StartBattle");
			} else if (References._GamerData.selectStageID < Define.Value.DailyMode) {
				int n = References._GamerData.selectStageID;
				string msg = StringTable.Get ("StartBattle");
				if (References._GamerData.selectStageID > Define.Value.CampaignModeCompHard) {
					n = References._GamerData.selectStageID - Define.Value.CampaignModeCompHard;
					msg = StringTable.Get ("StartBattle");
				}
				if (n > 3000) {
					return;
				}
				References2D.Inst.startMsg.text = msg;
			}

			// Turning the label off and on re-runs its enable, so it plays again even if it was
			// already active.
			References2D.Inst.startMsg.gameObject.SetActive (false);
			References2D.Inst.startMsg.gameObject.SetActive (true);
		}

		protected override void OnStart ()
		{
			// Show message 3-2-1-GO about the battle after 0.1 second delay.
			SceneManager.StopActivityIndicator();
			// InitStartMsg runs 0.1 seconds later through the shared MonoBehaviourFunctions
			// instance.
			Fensanix.MonoBehaviourFunctions.Inst.CallFuncAfterSeconds (0.1f, new Fensanix.Util.BaseDelegateParams (InitStartMsg), null);
		}

		protected void Init ()
		{
			instLastLauncher = this;

			ActionAgentHelper.NoEnemy = false;
			ActionAgentHelper.ReleasePause();

			References.Inst.pc.GetComponent<NavigationSystem> ().enabled = true;

			References.Inst.ftc.enabled = true;
			AutoFTCameraModifier afts = References.Inst.ftc.GetComponent<AutoFTCameraModifier> ();
			if (afts != null)
				afts.pause = false;

			// Initalize references of objects.
			ActionAgentHelper.InitManagement ();
			// Creates a fresh attached-UI table, so ABaseAttachedUI.Init can register UIs for this
			// battle.
			ABaseAttachedUI.InitManagement ();

			if (UnityEngine.Camera.main != null) {
				ColorCorrectionCurves c = UnityEngine.Camera.main.GetComponent<ColorCorrectionCurves>();
				if (c != null) {
					c.enabled = false;
				}
			}

			// 오른쪽 버튼.
			bool bAuto = true;
			if (References._GamerData != null) {
				bool bStageClear = false;
				if (Define.Value.IsHardMode()) {
					if (References._GamerData.StageData.IsClearHardStage(References._GamerData.selectStageID)) {
						bStageClear = true;
					}
				} else {
					if (References._GamerData.StageData != null && References._GamerData.StageData.IsNormalClearStage(References._GamerData.selectStageID)) {
						bStageClear = true;
					}
				}
				bAuto = bStageClear;
				replay = References._GamerData.IsConsecutivelyStage;
			}

			// 데이터를 초기화
			if (References2D.Inst != null) {
				// The timer stays hidden until SetTimeLimit starts the countdown.
				if (References2D.Inst.timer != null) {
					References2D.Inst.timer.gameObject.SetActive(false);
					References2D.Inst.timerIcon.gameObject.SetActive(false);
				}
				
				References2D.ReleasePostFXs ();
				References2D.Inst.gameInfo.SetActive (true);

				if (References2D.Inst.refInGameUI != null) {
					// If the game won/lost, use this instead instantiating a new instance.
                    if (References2D.Inst.refInGameUI.gameClear.activeSelf)
                    {
                        References2D.Inst.refInGameUI.gameClear.SetActive(false);
                    }
                    if (References2D.Inst.refInGameUI.gameOver.activeSelf)
                    {
						References2D.Inst.refInGameUI.gameOver.SetActive(false);
					}

					//꺼준다
					References2D.Inst.refInGameUI.cinematicUI.EndCinematic ();

					// Do not use alpha the next time we initialize.
					References2D.Inst.refInGameUI.GetComponent<UIPanel> ().alpha = 1f;

					// 오른쪽 버튼.
					if (bAuto) {
						References2D.Inst.refInGameUI.autoBattle.spriteName = "Battle_On";

						foreach (UILabel lable in References2D.Inst.refInGameUI.lableAutoBattles) {
							lable.color = UnityEngine.Color.white;
						}
					} else {
						References2D.Inst.refInGameUI.autoBattle.spriteName = "Battle_Off";

						foreach (UILabel lable in References2D.Inst.refInGameUI.lableAutoBattles) {
							lable.color = UnityEngine.Color.gray;
						}
					}
					References2D.Inst.refInGameUI.fxAutoBattle.SetActive( bAuto );

					// Update camera and replay buttons.
					App2DButtonFunction.RefreshReplay (replay);
					App2DButtonFunction.RefreshCamRot ();
				}

				References2D.Inst.caution.SetActive (false);
			}
		}

		protected override void OnInit ()
		{
			Init ();
		}

		/// <summary>
		/// Stage 0 and a Limit_Time of 0 start no timer. IDs above guildDungeonIndex up to
		/// guildDungeonIndexEnd, inclusive, are read from the guild stage table.
		/// </summary>
		public void CheckTimeLimit(int _stageID)
		{
			if (_stageID == 0) {
				return;
			}

			Fensanix.ANewGDR.AData tData = null;
			if (_stageID > Stage.guildDungeonIndex && _stageID <= Stage.guildDungeonIndexEnd) {
				tData = GameDataRepository.Inst.GetGuildStageTableData (_stageID);
			} else {
				tData = GameDataRepository.Inst.GetStageTableData (_stageID);
			}

			if (tData == null) {
				return;
			}

			int limit = tData.GetValueInt (StageTableKey.Limit_Time);
			if (limit==0) {
				return;
			}
			SetTimeLimit ((float)limit);
		}

		protected void SetTimeLimit(float _limit)
		{
			curLimit = _limit;
			// Both calls use the string form, because StopCoroutine by name only stops coroutines
			// started by name; this keeps just one countdown running.
			StopCoroutine("CoroutineUpdateTimer");
			StartCoroutine("CoroutineUpdateTimer");
		}

		System.Collections.IEnumerator CoroutineUpdateTimer()
		{
			References2D.Inst.timerIcon.gameObject.SetActive(true);
			References2D.Inst.timer.gameObject.SetActive(true);
			References2D.Inst.timer.color = UnityEngine.Color.white;

			// When the game clock has already started, the first tick waits one frame.
			if (InfoAgent._Time != 0) {
				yield return null;
			}

			while (true) {
				if (References.Inst.pc.GameEnd) {
					yield break;
				}

				float remainder = curLimit - InfoAgent._Time;
				if (remainder < 0) {

					// A hook that returns true takes over the time-out, and then
					// GameOverProcessor.Do is not called.
					if (hookOnTimeOver == null || !hookOnTimeOver())
						GameOverProcessor.Do(true);

					yield break;
				}

				// Seconds are rounded up: a remainder of 89.3 gives 1 and 29.3, shown as "1:30"; a
				// remainder of 119.5 gives 1 and 60, which carries to "2:00".
				int rmMin = (int)(remainder / 60);
				float rmSecF = remainder % 60;
				int rmSec = (int)rmSecF;
				if (rmSec < rmSecF) rmSec++;
				if (rmSec == 60) {
					rmMin++;
					rmSec = 0;
				}
				References2D.Inst.timer.text = string.Format("{0}:{1:00}", rmMin, rmSec);

				// Once the remainder is under 30 seconds the colour stays red; only a new
				// countdown resets it to white.
				if (remainder < 30) {
					References2D.Inst.timer.color = UnityEngine.Color.red;
				}

				yield return null;
			}
		}

		protected override void OnTerminate ()
		{
			if (References2D.Inst != null) {
				References2D.Inst.refInGameUI.stageInfo.text = "Loading...";
			}
		}

	}
}
