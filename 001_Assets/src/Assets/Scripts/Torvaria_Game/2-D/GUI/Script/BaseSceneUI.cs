/*
 * Provides three MonoBehaviour bases for the 2D NGUI screens. BaseSceneUI toggles a window and
 * gives subclasses OnInit, OnShow and OnHide hooks, plus an optional grid or table relayout.
 * ABaseAttachedUI keeps a static Hashtable that maps each target GameObject to the UI objects that
 * follow it on screen; it must be created by InitManagement before Init can register anything, and
 * it is emptied by Release. ABaseGameEndUI runs when a clear or over screen is enabled. It
 * releases the attached UIs, waits, stops the game, plays the sounds, and then sends the player
 * back to the lobby with a stored StageEndType.
 */
using LitJson;
using UnityEngine;
namespace Torvaria
{
	/// <summary>
	/// Subclasses override the hooks; Show and Hide drive the window, and OnDisable routes to
	/// OnHide.
	/// </summary>
	public class BaseSceneUI : UnityEngine.MonoBehaviour
	{
		public GameObject window;

		protected virtual void OnInit ()
		{
		}
		
		protected virtual void OnShow (object _param)
		{
		}
		
		protected virtual void OnHide ()
		{
		}

		protected UIWidgetContainer GetRepositionExe (UnityEngine.Transform _t)
		{
			return _t.GetComponent<UIWidgetContainer> ();
		}

		/// <summary>
		/// Returns null by default, which makes Reposition do nothing; an override can return a
		/// child's container through the Transform overload.
		/// </summary>
		protected virtual UIWidgetContainer GetRepositionExe ()
		{
			return null;
		}

		void Start ()
		{
			OnInit ();
		}

		/// <summary>
		/// The window is activated before OnShow, so the subclass fills in content that is live,
		/// and Reposition runs last so the layout sees that content.
		/// </summary>
		public void Show (object _param = null)
		{
			window.SetActive (true);
			OnShow (_param);
			Reposition ();
		}

		protected void Reposition()
		{
			UIWidgetContainer c = GetRepositionExe();
			if (c == null) {
				return;
			}
			
			// UIGrid is tried before UITable; a container that is neither is left alone.
			UIGrid grid = c as UIGrid;
			if (grid != null)
			{
				grid.Reposition();
				return;
			}
			
			UITable table = c as UITable;
			if (table != null)
			{
				table.Reposition();
				return;
			}
		}

		/// <summary>
		/// Calls LobbySceneLogic.Inst.ShowAchievemnet before hiding, so it needs that lobby
		/// singleton; InGameUIClose skips that call.
		/// </summary>
		public virtual void Hide ()
		{
            LobbySceneLogic.Inst.ShowAchievemnet();
			window.SetActive (false);
		}

		public void UIClose ()
		{
			Hide ();
		}
		
		public void InGameUIClose ()
		{
			window.SetActive (false);
		}
		
		void OnDisable ()
		{
			OnHide ();
		}

		/// <summary>
		/// Ends the Igaw session when the app goes to the background and starts a new one when it
		/// returns.
		/// </summary>
		private void OnApplicationPause(bool pauseStatus)
		{		
			if (pauseStatus) {
				UnityEngine.Debug.Log("go to Background");
				Igaw.EndSession();
			} else {
				UnityEngine.Debug.Log("go to Foreground");
				Igaw.StartSession();
			}
		}
	}

	/// <summary>
	/// Each instance tracks one target, registers itself in attachedUIs through Init, and
	/// repositions itself every frame over the target.
	/// </summary>
	public abstract class ABaseAttachedUI : UnityEngine.MonoBehaviour
	{
		public bool showOnColliderRemoved = false;

		/// <summary>
		/// Maps each target GameObject (key) to an ArrayList of the attached UI GameObjects; it is
		/// null until InitManagement runs.
		/// </summary>
		protected static System.Collections.Hashtable attachedUIs = null;
		public static event Fensanix.Util.BaseDelegateParams eventOnShow;
		public static event Fensanix.Util.BaseDelegateParams eventOnShowAll;
		public event Fensanix.Util.BaseDelegateParams eventOnUpdate;
		
		protected virtual float GetHeightOffset ()
		{
			return 0f;
		}

		protected virtual void OnUpdate ()
		{
		}

		protected abstract UnityEngine.GameObject GetTarget ();
		protected abstract UnityEngine.Vector3 GetOffset ();
		protected abstract void OnInit (object[] _params);

		private static UnityEngine.Camera targetCamera = null;

		private bool inactiveTarget = false;
		private bool disableCollider = false;

		/// <summary>
		/// Converts a world point to the 1280x720 centred UI space; on a 1920x1080 screen, screen
		/// point (1440,270) gives ((0.75-0.5)*1280, (0.25-0.5)*720) = (320,-180). Camera.main is
		/// used until SetCamera assigns a camera.
		/// </summary>
		public static Vector3 GetTargetPos (Vector3 _pos)
		{
			UnityEngine.Camera cam = (targetCamera == null) ? UnityEngine.Camera.main : targetCamera;
			UnityEngine.Vector3 p = cam.WorldToScreenPoint (_pos);
			UnityEngine.Vector3 q = new UnityEngine.Vector3 ((p.x / UnityEngine.Screen.width - 0.5f) * 1280f, (p.y / UnityEngine.Screen.height - 0.5f) * 720f, 0);
			return q;
		}

		public static float GetTargetHeight (UnityEngine.GameObject _target)
		{
			UnityEngine.Collider c = _target.collider;
			if (c != null) {
				return c.bounds.extents.y;
			}
			return 0f;
		}

		public static void InitManagement ()
		{
			attachedUIs = new System.Collections.Hashtable ();
		}

		public static void SetCamera (UnityEngine.Camera _cam)
		{
			targetCamera = _cam;
		}

		/// <summary>
		/// Needs InitManagement to have run; an unregistered target is ignored, and then
		/// eventOnShow is not raised either.
		/// </summary>
		public static void Show (UnityEngine.GameObject _target, bool _show)
		{
			Fensanix.Util.CheckCondition (_target != null);

			if (!attachedUIs.Contains (_target)) {
				return;
			}
			
			System.Collections.ArrayList al = (System.Collections.ArrayList)attachedUIs [_target];
			foreach (UnityEngine.GameObject go in al) {
				go.SetActive (_show);
			}

			if (eventOnShow != null) {
				eventOnShow (_target, _show);
			}
		}

		public static void ShowAll (bool _show)
		{
			foreach (System.Collections.DictionaryEntry item in attachedUIs) {
				foreach (UnityEngine.GameObject go in (item.Value as System.Collections.ArrayList)) {
					go.SetActive (_show);
				}
			}

			if (eventOnShowAll != null) {
				eventOnShowAll (_show);
			}
		}

		/// <summary>
		/// Destroy is deferred, so each destroyed object's OnDestroy runs after Clear, finds no
		/// list for its target and returns.
		/// </summary>
		public static void Release ()
		{
			if (attachedUIs == null) {
				return;
			}

			foreach (System.Collections.DictionaryEntry item in attachedUIs) {
				foreach (UnityEngine.GameObject go in item.Value as System.Collections.ArrayList) {
					UnityEngine.Object.Destroy (go);
				}
			}
			
			attachedUIs.Clear ();
		}

		public static void Release (UnityEngine.GameObject _target)
		{
			// The Hashtable indexer yields null for a missing key, so an unknown target returns
			// early.
			System.Collections.ArrayList al = attachedUIs [_target] as System.Collections.ArrayList;
			if (al == null) {
				return;
			}

			foreach (UnityEngine.GameObject all in al) {
				UnityEngine.Object.Destroy (all);
			}

			attachedUIs.Remove (_target);
		}

		/// <summary>
		/// OnInit runs before GetTarget, so a subclass can set up its target from the params;
		/// several UIs on one target share one list.
		/// </summary>
		public void Init (params object[] _params)
		{
			OnInit (_params);

			if (attachedUIs != null) {
				System.Collections.ArrayList al = null;
				UnityEngine.GameObject key = GetTarget ();

				if (!attachedUIs.Contains (key)) {
					attachedUIs.Add (key, al = new System.Collections.ArrayList ());
				} else {
					al = attachedUIs [key] as System.Collections.ArrayList;
				}
				al.Add (this.gameObject);
			}
		}

		/// <summary>
		/// Removes this object from its target's list and drops the key once the list is empty, so
		/// only targets that still have UI remain.
		/// </summary>
		protected virtual void OnDestroy ()
		{
			if (attachedUIs != null) {
				UnityEngine.GameObject key = GetTarget ();
				System.Collections.ArrayList al = attachedUIs [key] as System.Collections.ArrayList;
				if (al == null) {
					return;
				}

				al.Remove (this.gameObject);

				if (al.Count == 0) {
					attachedUIs.Remove (key);
				}
			}
		}

		/// <summary>
		/// Only the widgets are disabled, not the GameObject, so Update keeps running and can show
		/// them again.
		/// </summary>
		void Show (bool _show)
		{
			UIWidget[] widgets = this.gameObject.GetComponentsInChildren<UIWidget> (true);
			foreach (UIWidget w in widgets) {
				w.enabled = _show;
			}
		}

		/// <summary>
		/// The checks run in order: inactive target, disabled collider, then a dead or missing
		/// agent, which destroys this UI. The flags make Show run only when the state changes, not
		/// every frame.
		/// </summary>
		void Update ()
		{
			OnUpdate ();

			UnityEngine.GameObject target = GetTarget ();

			if (!target.activeSelf) {
				if (!inactiveTarget) {
					Show (false);
				}
				inactiveTarget = true;
				return;
			} else if (inactiveTarget) {
				Show (true);
				inactiveTarget = false;
			}

			if (!target.collider.enabled) {
				// With showOnColliderRemoved set the widgets stay visible, but the position is
				// still not updated while the collider is off.
				if (!showOnColliderRemoved) {
					if (!disableCollider) {
						Show (false);
					}
					disableCollider = true;
				}
				return;
			} else if (disableCollider) {
				Show (true);
				disableCollider = false;
			}

			Torvaria.ActionAgent agent = Torvaria.ActionAgent.Get (target);
			if (agent == null || agent._Stat.HP <= 0) {
				this.gameObject.SetActive (false);
				Destroy (this.gameObject);
				return;
			}

			UnityEngine.Vector3 offset = this.GetOffset ();
			UnityEngine.Vector3 pos = GetTargetPos (agent.transform.position + offset);
			
			pos.y += GetHeightOffset ();
			this.transform.localPosition = pos;

			if (eventOnUpdate != null) {
				eventOnUpdate (this);
			}
		}
	}

	/// <summary>
	/// Subclasses supply IsValid, OnStart, OnEnd and an optional voice path; the buttons choose a
	/// StageEndType and reload the lobby.
	/// </summary>
	public abstract class ABaseGameEndUI : UnityEngine.MonoBehaviour
	{
		public UnityEngine.GameObject battleUI;

		public SpritesGray toStageBtn;
		public SpritesGray toNetxtStageBtn;
		
		///--------------------------------------------------------------
		/// Sound.
		
		[System.Serializable]
		public class SoundInfo {
			/// <summary>
			/// Seconds to wait before the clip plays; it is measured in scaled time through
			/// WaitForSeconds.
			/// </summary>
			public float delay;
			public AudioClip clip;
			[Range(0f, 1f)]
			public float volume = 1f;
		}
		
		public AudioSource audioSource;
		public SoundInfo[] sounds;
		
		/// Play character's voice after X seconds.
		public float delayPCVoice = 0f;
		
		
		/////////////////////////////////////////////////////
		protected abstract void OnStart ();
		protected abstract void OnEnd ();
		protected abstract bool IsValid ();
		
		protected virtual string GetCharacterVoicePath (Fensanix.ANewGDR.AData _td)
		{
			return string.Empty;
		}
		
		
		/////////////////////////////////////////////////////
		private void CheckDestroyChildren (UnityEngine.Transform _t)
		{
			// Nothing is destroyed when the transform has no children.
			if (_t.childCount < 1) {
				return;
			}
			
			Fensanix.Util.SafeDestroyAllTransform (_t);
		}
		
		/// <summary>
		/// Waits GameClearResetTimeScale seconds, then clears the hero post effect and each of the
		/// 4 summoner post effects, marks the game as ended and fades the BGM before the sounds and
		/// the subclass start.
		/// </summary>
		System.Collections.IEnumerator CoroutineStart ()
		{
			yield return new WaitForSeconds(Define.Value.GameClearResetTimeScale);
			
			// Destroy all post effects.
			CheckDestroyChildren (References2D.Inst.refInGameUI.heroPostEffectPos.transform);
			
			for (int i=0; i<4; ++i) {
				CheckDestroyChildren (References2D.Inst.refInGameUI.summonerinfo.postEffectPos[i].transform);
			}
			
			// Prevents any game effects.
			References.Inst.pc.SetGameEnd ();
			References.Inst.bgmPlayer.FadeOut ();
			
			if (battleUI != null) {
				battleUI.SetActive (false);
			}
			
			// Play all sounds.
			foreach (SoundInfo si in sounds) {
				StartCoroutine(CoroutinePlaySound (si));
			}
			
			// Play boss's voice.
			StartCoroutine (CoroutinePlayCharacterVoice ());
			
			// Chance for sub-classes.
			OnStart ();
		}
		
		/// <summary>
		/// The attached UIs and popups are cleared before IsValid. If the screen is invalid,
		/// deactivating it here runs OnDisable, which restores battleUI and calls OnEnd. Both
		/// buttons are reset to not gray; SetStageBtn can only gray them again.
		/// </summary>
		void OnEnable ()
		{
			References.Inst.ShowBattleUI (true);
			
			BuffIconSorter.Inst.Release();
			ABaseAttachedUI.Release ();
			
			// Destroy any popup numbers.
			Fensanix.Util.SafeDestroyAllTransform (References2D.Inst.refInGameUI.parentAttachedUI);
			
			if (!IsValid ()) {
				gameObject.SetActive (false);
				return;
			}

			References2D.Inst.gameInfo.SetActive (false);
            References2D.HideSubBattleUI();
			toStageBtn.SetGray (false);
			if (toNetxtStageBtn != null)
				toNetxtStageBtn.SetGray (false);
			
			StartCoroutine (CoroutineStart ());
		}

		/// <summary>
		/// Only parties 1 and 2 can enable the next stage button. In hell mode it stays gray.
		/// Otherwise the stage ID loses its hard or sub-range offset so that it can be compared
		/// with WorldMapUI.mLastStage, and reaching that last stage grays the button.
		/// </summary>
		public void SetStageBtn(){
			if (References._GamerData.selectPartyID == 1 || References._GamerData.selectPartyID == 2) {
				if(Torvaria.StageSelectUI.stageMode == Torvaria.StageSelectUI.StageMode.hell)
				{
					if (toNetxtStageBtn != null)
						toNetxtStageBtn.SetGray (true);
				}
				else
				{
					 
					int iCurrentStage = References._GamerData.selectStageID;
					toStageBtn.SetGray (References._GamerData.IsSubStage);
					if (StageSelectUI.stageMode == StageSelectUI.StageMode.hard) {
						iCurrentStage -= Stage.hardModeIndex;
					} else if(iCurrentStage > Stage.FightSubIndex && iCurrentStage < Stage.RestSubIndex) {
						iCurrentStage -= Stage.FightSubIndex;
					}else if(iCurrentStage < Stage.hardModeIndex && iCurrentStage > Stage.RestSubIndex) {
						iCurrentStage -= Stage.RestSubIndex;
					}
					if ( iCurrentStage >= WorldMapUI.mLastStage) 
					{
						if (toNetxtStageBtn != null)
							toNetxtStageBtn.SetGray (true);
					}
				}
			} else {
				if(toNetxtStageBtn != null)
					toNetxtStageBtn.SetGray (true);
			}
		}

		/// <summary>
		/// Returns with no sound when effect sound is off or GetCharacterVoicePath returns the
		/// default empty string. The clip plays on the shared in-game audio source, not on
		/// audioSource.
		/// </summary>
		System.Collections.IEnumerator CoroutinePlayCharacterVoice ()
		{
			if (!References.Inst.settingData.IsEffectSound) {
				yield break;
			}

			ActionAgent pc = References.Inst.owner;
			string path = GetCharacterVoicePath(pc.TableData);
			if (path == string.Empty) {
				yield break;
			}
			
			if (delayPCVoice > 0) {
				yield return new WaitForSeconds (delayPCVoice);
			}
			
			AudioClip clip = Resources.Load (path) as AudioClip;
			References2D.Inst.refInGameUI.grolbalAudioSource.PlayOneShot (clip);
		}
		
		System.Collections.IEnumerator CoroutinePlaySound (SoundInfo _si)
		{
			if (!References.Inst.settingData.IsEffectSound) {
				yield break;
			}

			if (_si.delay > 0) {
				yield return new WaitForSeconds (_si.delay);
			}
			
			audioSource.PlayOneShot (_si.clip, _si.volume);
		}
		
		void OnDisable ()
		{
			if (battleUI != null) {
				battleUI.SetActive (true);
			}
			
			OnEnd ();
		}
		
		/////////////////////////////////////////////////////
		private void ClearData ()
		{
			Fensanix.Util.SafeDestroyAllTransform (References2D.Inst.refInGameUI.parentAttachedUI);
		}
		
		/// <summary>
		/// The message is not read, which is why RequestNextStage can pass null.
		/// </summary>
		private void OnResponse (Torvaria.Msg.ResultRequestServer _msg)
		{
			gameObject.SetActive (false);
			
			// List update 를 위해 Stage List a로 돌아간다.
			References.Inst.sceneMgr.LoadSelectLevel ();
		}
		
		private void RequestNextStage ()
		{
			// Queues the stage that follows the current ID before the scene reload.
			References.Inst.storageData.nextStages.Add(References._GamerData.selectStageID + 1);
			OnResponse(null);
		}
		
		/////////////////////////////////////////////////////
		public void OnClickNextStage ()
		{
			if (References._GamerData == null) {
				return;
			}

			References._GamerData.mStageEndType = GamerData.StageEndType.NextStage;
            References._GamerData.IsWorld = true;
			Retry ();
		}
		
		public void OnClickToLobby ()
		{
			if (References._GamerData == null) {
				return;
			}
			
			// Unlike Retry, this does not reset selectStageID to the begin stage.
			References._GamerData.mStageEndType = GamerData.StageEndType.Lobby;
			
			ClearData ();
			gameObject.SetActive (false);
			References.Inst.sceneMgr.LoadLevel (SceneManager.SceneName.Lobby);
		}
		
		public void OnClickRetry ()
		{
			if (References._GamerData == null) {
				return;
			}
			
			References._GamerData.mStageEndType = GamerData.StageEndType.World;
        	References._GamerData.IsWorld = true;
			Retry ();
		}
		
		public void OnClickRetryStage()
		{
			if (References._GamerData == null) {
				return;
			}
			
			References._GamerData.mStageEndType = GamerData.StageEndType.Stage;
			
       		References._GamerData.IsWorld = true;
			Retry ();
		}

		public void OnClickRetryGuardianList()
		{
			if (References._GamerData == null) {
				return;
			}
			
			References._GamerData.mStageEndType = GamerData.StageEndType.GuardianList;
			Retry ();
		}

		public void OnClickEquipment()
		{
			if (References._GamerData == null) {
				return;
			}
			
			References._GamerData.mStageEndType = GamerData.StageEndType.GuardianEquip;
			Retry ();
		}

		public void OnClickSkill()
		{
			if (References._GamerData == null) {
				return;
			}
			
			References._GamerData.mStageEndType = GamerData.StageEndType.GuardianList;
			Retry ();
		}
		
		public void OnClickGashaphon()
		{
			if (References._GamerData == null) {
				return;
			}
			
			References._GamerData.mStageEndType = GamerData.StageEndType.Gacha;
			Retry ();
		}

		public void OnClickEventShop()
		{
			if (References._GamerData == null) {
				return;
			}
			
			References._GamerData.mStageEndType = GamerData.StageEndType.EventShop;
			Retry ();
		}
		
		private void Retry ()
		{
			// For parties 1 and 2 the selected stage is reset to the stage the run began with.
			if (References._GamerData.selectPartyID == 1 || References._GamerData.selectPartyID == 2) {
				// stageBegin data.

				Fensanix.ANewGDR.AData tData = GameDataRepository.Inst.GetStageTableData(References._GamerData.StageData.BeginStage.StageID);
				References._GamerData.selectStageID = References._GamerData.StageData.BeginStage.StageID;
			}

			ClearData ();
			gameObject.SetActive (false);
			References.Inst.sceneMgr.LoadLevel (SceneManager.SceneName.Lobby);
		}
		
		private void RequestBegin()
		{
			// Collects the table IDs of the selected party for the Begin request; the reply goes
			// to OnResponseBegin.
			System.Collections.Generic.List<int> tList = new System.Collections.Generic.List<int> ();
			
			foreach (int _n in References._GamerData.GetPartyTableIDs(References._GamerData.selectPartyID))
			{
				tList.Add(_n);
			}
			Torvaria.Net.Request.Stage.Begin request = new Torvaria.Net.Request.Stage.Begin(References._GamerData.selectStageID, tList);
			NetworkProcessor.Inst.Request (request, new NetworkProcessor.DelegateOnResponse (OnResponseBegin));
		}
		
		private void OnResponseBegin(Torvaria.Msg.ResultRequestServer _msg)
		{
			// The handler stops when CheckErrorMsg reports an error, so nothing below runs on a
			// failed reply.
			if (! Torvaria.Net.Response.CheckErrorMsg (_msg.error, _msg.result)) {
				return;
			}

			JsonData jsonUser = _msg.data[ "user" ];
			
			JsonData jsonTicket = jsonUser[ "ticket" ];
			References._GamerData.GetTicket = int.Parse(jsonTicket[ "count" ].ToString());
			References._GamerData.ticketUTime = double.Parse(jsonTicket[ "u_time" ].ToString());
			
			// The server time is passed as its JSON text and parsed as a double.
			References._GamerData.NowTimePass(double.Parse(_msg.data[ "now" ].ToJson()));
			
			string strStageUUID = _msg.data["stage"][0]["uuid"].ToString();
			// Trim removes any double quotes at either end of the uuid text.
			References._GamerData.StageData.BeginStage.uuID = strStageUUID.Trim(new char[]{'"'});
			RequestNextStage();
		}
	}
}
