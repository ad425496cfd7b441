/*
 * Turns taps and UI button presses into battle orders for the player's party: choosing which ally
 * the user controls, moving it, choosing what it attacks and firing one class command per party
 * slot. Touch input arrives through the UserInputProcessor listener callbacks and the public
 * button handlers, and these update the shared selected, prevSelected and curTargetNoAgent state.
 * Selection changes feed the portrait highlight, the follow camera target and the AutoController
 * hand-off, and they start a timed "change target" display of rings and pooled line segments. All
 * class commands share one group cooldown, which Update counts down and mirrors in each button's
 * fill amount. A static singleton exposes the operations to other systems, and Init must be called
 * before use because it builds the FX pools and the first selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using d = Torvaria.Define;

using Fensanix;
using Fensanix.Action;
using static Fensanix.ANewGDR;
using FId = Fensanix.Identifier;

namespace Torvaria
{
	/// <summary>
	/// Singleton battle input handler; Awake stores the instance, and every static member reaches
	/// the instance through it.
	/// </summary>
	[RequireComponent(typeof(UserInputProcessor))]
	public class NewBattleInputSystem : UserInputProcessor.MonoBehaviourListener
	{
		#region Variables
		/// <summary>
		/// Stage ids that StartBattleTutorial checks against the id it receives.
		/// </summary>
		enum BattleTutorial
		{
			Stage1 = 1,
			Stage2,
		}
		
		public UISprite changeTargetBtn;
		public string changeTargetBtnOnName;								// on 일 때 이름
		public string changeTargetBtnOffName;								// off 일 때 이름		
		
		public GameObject commandParent;									// ui commands의 parent
		public UISprite[] commands;										// ui commands
		public UISprite[] commandBacks;										// ui commands들의 배경판
		/// <summary>
		/// Portrait parent and portrait effect parent of the selected character, as built by
		/// GetPortTransform.
		/// </summary>
		private Transform[] portTransforms;
		
		private ActionAgent prevSelected;								// 이전 selected
		private ActionAgent selected;										// 지금 선택된 character
		/// <summary>
		/// Counts overlapping requests to show the target display. Each request adds one, and a
		/// timer removes it lineViewTime seconds later. The display ends when the count returns to
		/// zero, so a second request made while the first is showing extends the display.
		/// </summary>
		private int changeTargetMode;										// 타겟 변경 모드인지 여부
		public float targetCheckRadius = 15f;								// 타겟을 체크하기위한 거리
		public float lineLength = 0.5f;										// 표시할 선의 길이
		public float lineHeight = 1f;										// 표시할 선의 높이
		public int lineCount = 50;											// 선 갯수
		public float lineViewTime = 1.5f;									// 유지시간
		private GameObject fromGlyph;										// 캐릭터의 위치를 표시 할 fx
		private GameObject toGlyph;         								// 적의 위치를 표시할 fx
		private GameObject root;											// instantiate 한 객체들의 parent
		private GameObject topTargetFX1;
		private GameObject topTargetFX2;
		/// <summary>
		/// Pool of lineCount segment objects under root, reused by the parameterless SetLine.
		/// </summary>
		private ArrayList line = new ArrayList();
		/// <summary>
		/// Maps an agent to an object array holding its time and the agent; written by
		/// SetCooltimeData and read through GetCooltime.
		/// </summary>
		private Hashtable commandCooltimes = new Hashtable();
		/// <summary>
		/// Seconds left on the cooldown shared by all class commands; zero means the commands are
		/// ready.
		/// </summary>
		private float groupCooltime;
		/// <summary>
		/// Optional veto for OnDie: when it is set and returns false, the death does not trigger
		/// reselection.
		/// </summary>
		public Util.CheckerDelegateParams eventHookOnDie;
		
		/// <summary>
		/// Raised after a class command runs, with the command id, the selected agent's icon name
		/// and the selected agent.
		/// </summary>
		public event Util.BaseDelegateParams eventOnSetCommand;
		
		/// <summary>
		/// Gives slot _index the icon for _a's class, and its background plate the same sprite
		/// name.
		/// </summary>
		public void UpdateCommandUI(int _index, ActionAgent _a)
		{
			var back = commandBacks[_index];
			var name = GetCommandIcon(_a);
			commands[_index].spriteName = name;
			back.spriteName = name;
		}
		
		/// <summary>
		/// Fills the slots in party order and returns how many were filled, which is also the first
		/// unused slot.
		/// </summary>
		private int RefreshCommands()
		{
			var i = 0;
			var party = Summoner.GetParty();
			foreach (ActionAgent a in party)
			{
				var back = commandBacks[i];
				var name = GetCommandIcon(a);
				commands[i++].spriteName = name;
				back.spriteName = name;
			}
			return i;
		}
		
		/// <summary>
		/// Enables all slots first and then hides the slots past the party size. The UI is taken to
		/// have five command slots.
		/// </summary>
		private void UpdateClassIcons()
		{
			// init
			foreach (var cmd in commands)
				cmd.transform.parent.gameObject.SetActive(true);
			
			// set
			var i = RefreshCommands();
			
			// disable rest of commands
			for (; i < 5; i++)
				commands[i].transform.parent.gameObject.SetActive(false);
		}
		
		private static NewBattleInputSystem instNewBattleInputSystem = null;
		
		/// <summary>
		/// Hiding releases the ultimate skill camera effect on the camera's follow target and
		/// clears the targeting FX before the object is deactivated.
		/// </summary>
		public static void Show(bool _show)
		{
			if (_show == false)
			{
				if (References.Inst.ftc.target != null)
					UltimateSkillCamFX.ReleaseUltimateSkillCamFX(References.Inst.ftc.target.gameObject);
				instNewBattleInputSystem.ClearTargetingFX();
			}
			
			DisableClassCommand(!_show);
			instNewBattleInputSystem.gameObject.SetActive(_show);
		}
		
		/// <summary>
		/// Toggles only the command button parent, and leaves the input object active.
		/// </summary>
		public static void DisableClassCommand(bool _CommandDisable)
		{
			instNewBattleInputSystem.commandParent.SetActive(!_CommandDisable);
		}		
		
		/// <summary>
		/// Asserts there is only one instance. The root object survives scene loads and parents the
		/// pooled lines and the FX.
		/// </summary>
		private void Awake()
		{
			Util.CheckCondition(instNewBattleInputSystem == null);
			instNewBattleInputSystem = this;
			
			this.root = new GameObject("NewBattleInputSystem");
			DontDestroyOnLoad(this.root);
			
			GetComponent<UserInputProcessor>().AddListener(this);
		}
		#endregion
		
		#region properties
		public static NewBattleInputSystem Inst
		{ get{ return instNewBattleInputSystem; } }
		
		public static void SetTargetCheckRadius(float _r)	{ instNewBattleInputSystem.targetCheckRadius = _r; }
		/// <summary>
		/// Puts the radius back to the same 15 that the field starts with.
		/// </summary>
		public static void RestoreTargetCheckRadius()		{ instNewBattleInputSystem.targetCheckRadius = 15f; }
		
		/// <summary>
		/// When true, OnInputUp ignores taps. It is set by tutorials and for a short time after a
		/// scenario scene ends.
		/// </summary>
		public static bool DisableMoveCommand	{ get; set; }
		
		public static ActionAgent Selected
		{
			get { return instNewBattleInputSystem.selected; }
			set { instNewBattleInputSystem.selected = value; }
		}
		#endregion
		
		#region release
		public static void Release()
		{ instNewBattleInputSystem._Release(); }
		
		/// <summary>
		/// Unsubscribes OnDie from the current selection so that a later death does not reselect,
		/// then clears the exclusions, the manual target and the cooldown.
		/// </summary>
		private void _Release()
		{
			if (this.selected != null)
			{
				this.selected._Stat.eventOnDie -= OnDie;
				this.selected = null;
			}
			
			this.exclusion.Clear();
			this.prevSelected = null;
			this.curTargetNoAgent = null;
			this.portTransforms = null;
			this._ResetCooltime();
		}
		
		/// <summary>
		/// Death handler for the controlled character. Reselection waits a frame so that the dying
		/// agent is already non-actable when RefreshSelection checks it; if nothing is left to
		/// control, the game ends.
		/// </summary>
		private void OnDie(object[] _params)
		{
			if (this.eventHookOnDie != null && !this.eventHookOnDie(_params))
				return;
			
			Util.BaseDelegateParams onNextFrame = (_p) =>
			{
				this.RefreshSelection();
				if (this.selected == null)
					GameOverProcessor.Do();
			};
			MonoBehaviourFunctions.Inst.CallFuncOnNextFrame(onNextFrame);
		}
		#endregion
		
		#region private
		/// <summary>
		/// Creates the source and destination rings out of view; the source ring is reparented to
		/// the selection in UpdatePortrait, and the destination ring stays hidden until the target
		/// display starts.
		/// </summary>
		private void InitFX()
		{
			fromGlyph = Util.InstantiateResource(Define.EffectPath.Common_Target_Ring_Main);
			fromGlyph.transform.position = new Vector3(0, -555555, 0);
			
			toGlyph = Util.InstantiateResource(Define.EffectPath.Common_Target_Ring_Main_1);
			toGlyph.SetActive(false);
			toGlyph.transform.position = new Vector3(0, -555555, 0);
			
			this.InitLine();
		}
			
		private void InitLine()
		{
			// The list is cleared without destroying its objects; _Init destroys root's children
			// before it calls this.
			this.line.Clear();
			
			for (var i = 0; i < lineCount; i++)
			{
				var go = Fensanix.Util.InstantiateResource(Define.EffectPath.Common_Target_Line_Main, root.transform);
				go.SetActive(false);
				this.line.Add(go);
			}
		}
		
		private void ReleaseLine()
		{
			foreach (GameObject go in this.line)
				go.SetActive(false);
		}
		
		/// <summary>
		/// After a scenario ends, movement stays blocked for 0.7 seconds. If movement is already
		/// disabled, for example by a tutorial, nothing is scheduled, so the later re-enable cannot
		/// undo that block.
		/// </summary>
		private void OnEndScenarioScene()
		{
			if (DisableMoveCommand)
				return;
			
			DisableMoveCommand = true;
			Util.BaseDelegateParams enableFunc = (_params) =>
			{
				DisableMoveCommand = false;
			};
			MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(0.7f, enableFunc);
		}
		
		/// <summary>
		/// Resets everything for a new battle: stops coroutines, destroys the old pooled objects,
		/// rebuilds them and selects the player character.
		/// </summary>
		private void _Init()
		{
			StopAllCoroutines();
			this.ClearTargetingFX();
			Util.SafeDestroyAllTransform(this.root.transform);
			this.InitFX();
			
			this.curTargetNoAgent = null;
			this.prevSelected = null;
			this.selected = ActionAgent.Get(References.Inst.pc.PlayerGameObject);
			this.portTransforms = new Transform[2]{ References2D.Inst.refInGameUI.portraitParents[0], References2D.Inst.refInGameUI.portraitEffectParents[0] };
			
			this.UpdatePortFX();
			this.UpdatePortrait();
			this.UpdateClassIcons();
			
			// Removing the handler before adding it keeps repeated Init calls from subscribing it
			// more than once.
			References.Inst.scenarioSceneSystem.eventOnEnd -= OnEndScenarioScene;
			References.Inst.scenarioSceneSystem.eventOnEnd += OnEndScenarioScene;
		}
		
		public static void Init()
		{ instNewBattleInputSystem._Init(); }
		
		/// <summary>
		/// Creates a new entry or replaces the existing entry for _target.
		/// </summary>
		private void SetCooltimeData(ActionAgent _target, float _time)
		{
			if (!this.commandCooltimes.Contains(_target))
				this.commandCooltimes.Add(_target, new object[]{ _time, _target });
			else
				this.commandCooltimes[_target] = new object[]{ _time, _target };
		}
		
		private void UpdateCooltime(object _value, float _time)
		{ ((object[])_value)[0] = _time; }
		
		private float _GetCooltime(object _value)
		{ return (float)((object[])_value)[0]; }
		
		private float GetCooltime(ActionAgent _target)
		{ return _GetCooltime(this.commandCooltimes[_target]); }
		
		/// <summary>
		/// Points the follow camera at the new selection and gives it the PC avoidance priority,
		/// while the previous selection goes back to guardian priority. The flag is true only when
		/// a previous selection exists without an AutoController. In that case no AutoController is
		/// added to the new selection and none is removed from the previous one. Otherwise one is
		/// added to the new selection, and the previous selection's AutoController must exist and
		/// is destroyed.
		/// </summary>
		private void UpdateMainCharacter()
		{
			References.Inst.ftc.target = this.selected.gameObject.transform;
			
			bool isPrevAutoController = false;
			if (this.prevSelected != null)
			{
				if (this.prevSelected.GetComponent<AutoController>() == null)
					isPrevAutoController = true;
			}
			
			if (!isPrevAutoController)
				this.selected.gameObject.AddComponent<AutoController>();
			
			this.selected.GetComponent<NavMeshAgent>().avoidancePriority = d.Value.NavAvoidPriorityPC;
			
			// OnDie moves with the selection: it is added here and removed from the previous
			// selection below.
			this.selected._Stat.eventOnDie += OnDie;
			
			if (this.prevSelected != null)
			{
				if (!isPrevAutoController)
				{
					var prevByUser = this.prevSelected.GetComponent<AutoController>();
					Util.CheckCondition(prevByUser != null);
					Destroy(prevByUser);
				}
				
				this.prevSelected.GetComponent<NavMeshAgent>().avoidancePriority = d.Value.NavAvoidPriorityGuardian;
				this.prevSelected._Stat.eventOnDie -= OnDie;
			}
		}
		
		/// <summary>
		/// Resets the target display counter and attaches the source ring to the new selection
		/// before handing control over.
		/// </summary>
		private void UpdatePortrait()
		{
			if (this.selected == null)
				return;
			if (this.selected.gameObject == null)
				return;
			
			this.changeTargetMode = 0;
			if (this.fromGlyph != null)
			{
				this.fromGlyph.transform.parent = this.selected.transform;
				this.fromGlyph.transform.localPosition = new Vector3(0f, 0, 0);
				this.fromGlyph.transform.localRotation = new Quaternion();
			}
			
			this.UpdateMainCharacter();
		}
		
		/// <summary>
		/// Highlight slot 0 belongs to the player; a summoned creature uses its summoner index plus
		/// one.
		/// </summary>
		private void UpdatePortFX()
		{
			foreach (GameObject fx in References2D.Inst.refInGameUI.selectFXs)
				fx.SetActive(false);
			
			if (this.selected.gameObject == References.Inst.pc.PlayerGameObject)
				References2D.Inst.refInGameUI.selectFXs[0].SetActive(true);
			else
			{
				var index = References.Inst.summoner.GetIndex(selected.gameObject);
				References2D.Inst.refInGameUI.selectFXs[index + 1].SetActive(true);
			}
		}
		
		/// <summary>
		/// Only Hero and Guardian types can be selected. The method returns true only when _agent
		/// is already selected; it returns false on rejection and also after a successful switch. A
		/// previous selection that is destroyed or not actable is dropped so that
		/// UpdateMainCharacter does not touch it. Every switch also opens the target display for
		/// lineViewTime seconds.
		/// </summary>
		bool _SelectCharacter(ActionAgent _agent, Transform[] _portTransforms)
		{
			CharacterType type = CharacterTable.GetCharacterType(_agent.TableData);
			
			if (type != CharacterType.Hero && type != CharacterType.Guardian)
				return false;
			
			if (this.selected == _agent)
				return true;
			
			prevSelected = this.selected;
			if (prevSelected != null)
			{
				if (prevSelected.gameObject == null)
					prevSelected = null;
				else if (!prevSelected.IsActable())
					prevSelected = null;
			}
			curTargetNoAgent = null;
			this.selected = _agent;
			portTransforms = _portTransforms;
			this.UpdatePortFX();
			this.UpdatePortrait();
			
			Util.BaseDelegateParams finishFunc = (_params) =>
			{
				// Reaching zero closes the display. If the coroutine has already reset the
				// counter, the decrement goes negative and is clamped back to zero.
				if(--this.changeTargetMode == 0)
					this.EndChangeTargetMode();
				else if (this.changeTargetMode < 0)
					this.changeTargetMode = 0;
			};
			MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(this.lineViewTime, finishFunc);
			
			if (this.changeTargetMode++ == 0)
				this.StartChangeTargetMode();
			
			return false;
		}
		
		/// <summary>
		/// Refuses while the input object is inactive, or when the agent cannot act or its collider
		/// is off; the portrait slot is looked up from the agent.
		/// </summary>
		public static bool SelectCharacter(ActionAgent _agent)
		{
			if (!instNewBattleInputSystem.gameObject.activeSelf)
				return false;
			
			if (!_agent.IsActable())
				return false;
			
			if (!_agent.collider.enabled)
				return false;
			
			return instNewBattleInputSystem._SelectCharacter(_agent, instNewBattleInputSystem.GetPortTransform(_agent.gameObject));
		}
		
		public static bool SelectCharacter(ActionAgent _agent, Transform[] _portTransforms)
		{
			if (!instNewBattleInputSystem.gameObject.activeSelf)
				return false;
			
			if (!_agent.IsActable())
				return false;
			
			if (!_agent.collider.enabled)
				return false;
			
			return instNewBattleInputSystem._SelectCharacter(_agent, _portTransforms);
		}
		
		/// <summary>
		/// The player uses portrait slot 0 and a summon uses its summoner order plus one; for
		/// example, order 2 gives slot 3.
		/// </summary>
		private Transform[] GetPortTransform(GameObject _go)
		{
			if (References.Inst.pc.PlayerGameObject == _go)
				return new Transform[2]{ References2D.Inst.refInGameUI.portraitParents[0], References2D.Inst.refInGameUI.portraitEffectParents[0] };
			
			var order = References.Inst.summoner.GetOrder(_go);;
			return new Transform[2]{ References2D.Inst.refInGameUI.portraitParents[order + 1], References2D.Inst.refInGameUI.portraitEffectParents[order + 1] };
		}
		
		private void AutoPortMove()
		{
			this.portTransforms = this.GetPortTransform(this.selected.gameObject);
			this.UpdatePortFX();
		}
		
		/// <summary>
		/// 전, 후에 캐릭터가 isActivate()가 되었는지에 따라 캐릭터 갱신
		/// </summary>
		public void RefreshSelection()
		{
			// Candidate order is the summoner's creatures followed by the player character.
			var list = new ArrayList(References.Inst.summoner.Creatures);
			list.Add(References.Inst.pc.PlayerGameObject);
			
			// index points at the entry after the current selection in the actable list, so each
			// call moves control to the next actable character and wraps to the first one. For
			// example, with actable [A, S, C] where S is selected, S is added at position 1 and
			// index is 2, so C is chosen. A selection that cannot act is skipped, and index is its
			// would-be position, so the character after it is chosen. Stranded characters other
			// than the selection are skipped.
			var index = 0;
			var actableList = new ArrayList();
			for (int i = 0; i < list.Count; i++)
			{
				var a = ActionAgent.Get(list[i] as GameObject);
				if (a == null)
					continue;
				
				if (a == this.selected)
				{
					if (!a.IsActable())
					{
						index = actableList.Count;
						continue;
					}
					else
						index = actableList.Count + 1;
				}
				else
				{
					if (!a.IsActable())
						continue;
					
					if (ActionAgentHelper.IsStrand(a))
						continue;
				}
				
				actableList.Add(a);
			}
			
			this.prevSelected = this.selected;
			
			// When no character can act, selected becomes null, and OnDie's callback treats that
			// as game over.
			if (actableList.Count == 0)
				this.selected = null;
			else if (index < actableList.Count)
				this.selected = actableList[index] as ActionAgent;
			else
				this.selected = actableList[0] as ActionAgent;
			
			if (this.selected == null)
				return;
			
			// The only actable character was the selection itself (index 1 wrapped to 0), so
			// nothing changes.
			if (this.selected == this.prevSelected)
			{
				this.prevSelected = null;
				return;
			}
			
			if (this.prevSelected != null)
			{
				if (this.prevSelected.gameObject == null)
					this.prevSelected = null;
				else if (!this.prevSelected.IsActable())
					this.prevSelected = null;
			}
			
			this.curTargetNoAgent = null;
			
			this.AutoPortMove();
			this.UpdatePortrait();
		}
		
		/// <summary>
		/// Objects that GetTargets leaves out of the target cycle; cleared by Release.
		/// </summary>
		List<GameObject> exclusion = new List<GameObject>();
		public static void AddExclusion(GameObject _go)
		{ instNewBattleInputSystem.exclusion.Add(_go); }
		
		public static bool CheckExclusion(GameObject _go)
		{ return instNewBattleInputSystem.exclusion.Contains(_go); }
		
		/// <summary>
		/// Collects enemy-layer colliders within targetCheckRadius of the selection, skipping
		/// agents that cannot be targeted or are excluded. Colliders without an agent are kept.
		/// Keys join the object name and instance id, so the sorted order is stable and names that
		/// repeat do not collide.
		/// </summary>
		SortedDictionary<string, GameObject> GetTargets()
		{
			var gos = new SortedDictionary<string, GameObject>();
			var cols = Physics.OverlapSphere(this.selected.transform.position, targetCheckRadius, Util.ToLayerMask(Define.LayerName.Enemy));
			foreach (var col in cols)
			{
				ActionAgent a = ActionAgent.Get(col.gameObject);
				if (a != null && (!a.IsTargetable() || this.exclusion.Contains(a.gameObject)))
					continue;
				
				gos[col.gameObject.name + "_" + col.gameObject.GetInstanceID()] = col.gameObject;
			}
			
			return gos;
		}
		
		private GameObject curTargetNoAgent = null;
		/// <summary>
		/// Target priority: a manually chosen non-agent object, then the AI's prior object if it is
		/// targetable, then the selection's current target if it is a targetable agent; otherwise
		/// null.
		/// </summary>
		GameObject GetTarget()
		{
			if (curTargetNoAgent != null)
				return curTargetNoAgent;
			
			var aic = this.selected.GetComponent<AIController>();
			if (aic.PriorObject != null && aic.PriorObject.IsTargetable())
				return aic.PriorObject.gameObject;
			
			if (this.selected.Target == null)
				return null;
			
			var agent = ActionAgent.Get(this.selected.Target);
			if (agent == null || !agent.IsTargetable())
				return null;
			
			return agent.gameObject;
		}
		
		/// <summary>
		/// Places up to lineCount segments from _lines, starting at _startIndex, evenly spaced from
		/// _from toward _to. The count uses the full 3D distance, while the direction is flattened
		/// onto the ground. For example, a distance of 7.3 with lineLength 0.5 gives 14 segments
		/// centred at 0.25, 0.75 and so on, each raised by lineHeight. It returns the number
		/// placed, so callers can advance their offset.
		/// </summary>
		int SetLine(Transform _from, Transform _to, ArrayList _lines, int _startIndex)
		{
			var norm = (_to.position - _from.position);
			var mag = norm.magnitude;
			norm.y = 0f;
			norm.Normalize();
			var num = Mathf.Min((int)(mag / this.lineLength), lineCount);
			for (var i = 0; i < num; i++)
			{
				var go = _lines[i + _startIndex] as GameObject;
				go.SetActive(true);
				var pos = _from.position + norm * (i * lineLength + lineLength / 2);
				pos.y += lineHeight;
				go.transform.position = pos;
				go.transform.rotation = Quaternion.LookRotation(norm);
			}
			
			return num;
		}
		
		void StartChangeTargetMode()
		{
			if (this.toGlyph != null)
				this.toGlyph.SetActive(true);
			// Restarting the coroutine keeps a single display loop running.
			StopCoroutine("CoroutineUpdateChangeTargetMode");
			StartCoroutine("CoroutineUpdateChangeTargetMode");
		}
		
		/// <summary>
		/// Same spacing as the overload above, but it draws between the two rings with the own pool
		/// and hides the unused pool entries.
		/// </summary>
		void SetLine()
		{
			var norm = (this.toGlyph.transform.position - this.fromGlyph.transform.position);
			var mag = norm.magnitude;
			norm.y = 0f;
			norm.Normalize();
			var num = Mathf.Min((int)(mag / this.lineLength), this.lineCount);
			for (var i = 0; i < num; i++)
			{
				var go = this.line[i] as GameObject;
				go.SetActive(true);
				var pos = this.fromGlyph.transform.position + norm * (i * this.lineLength + this.lineLength / 2);
				pos.y += this.lineHeight;
				go.transform.position = pos;
				go.transform.rotation = Quaternion.LookRotation(norm);
			}
			
			for (var i = num; i < lineCount; i++)
				(this.line[i] as GameObject).SetActive(false);
		}
		
		/// <summary>
		/// Each frame, redraws the ring and line from the selection to GetTarget. The loop stops
		/// when the selection is gone or cannot act, when no target remains, or when the rings are
		/// missing; it then resets the counter and releases the FX.
		/// </summary>
		IEnumerator CoroutineUpdateChangeTargetMode()
		{
			GameObject prevTargetGO = null;
			GameObject targetGO = null;
			while (true)
			{
				if (this.selected == null)
					break;
				if (this.selected.gameObject == null)
					break;
				
				if (!this.selected.IsActable())
					break;
				
				prevTargetGO = targetGO;
				targetGO = this.GetTarget();
				if (targetGO == null)
					break;

				// The overhead markers are created lazily, because ReleaseFX destroys them.
				if (this.topTargetFX1 == null)
				{
					this.topTargetFX1 = Fensanix.Util.InstantiateResource(Define.EffectPath.Common_Target_1);
					this.topTargetFX1.SetActive(false);
				}
				if (this.topTargetFX2 == null)
				{
					this.topTargetFX2 = Fensanix.Util.InstantiateResource(Define.EffectPath.Common_Target_2);
					this.topTargetFX2.SetActive(false);
				}
					
				var targetAgent = ActionAgent.Get(targetGO);
				if (targetAgent != null)
				{
					if (!targetAgent.IsTargetable())
						break;
					
					// For an agent, the marker is only moved when the target changes. It sits on
					// the HP bar when one exists; otherwise it floats at half the collider's
					// height above the target.
					if (prevTargetGO != targetGO)
					{
						HPBar hpBar = HPBar.Get(targetGO);
						if (hpBar != null)
						{
							this.topTargetFX2.SetActive(false);
							this.topTargetFX1.SetActive(true);
							this.topTargetFX1.transform.parent = hpBar.transform;
							this.topTargetFX1.transform.localPosition = new Vector3(0f, 0f, 0f);
							this.topTargetFX1.transform.localRotation = new Quaternion();
							this.topTargetFX1.transform.localScale = new Vector3(1f, 1f, 1f);
						}
						else
						{
							this.topTargetFX1.SetActive(false);
							this.topTargetFX2.SetActive(true);
							this.topTargetFX2.transform.parent = targetGO.transform;
							this.topTargetFX2.transform.localPosition = new Vector3(0f, targetGO.collider.bounds.extents.y, 0f);
							this.topTargetFX2.transform.localRotation = new Quaternion();
							this.topTargetFX2.transform.localScale = new Vector3(1f, 1f, 1f);
						}
					}
				}
				else
				{
					// A target without an agent is re-marked every frame, at the full collider
					// height.
					this.topTargetFX1.SetActive(false);
					this.topTargetFX2.SetActive(true);
					this.topTargetFX2.transform.parent = targetGO.transform;
					this.topTargetFX2.transform.localPosition = new Vector3(0f, targetGO.collider.bounds.size.y, 0f);
					this.topTargetFX2.transform.localRotation = new Quaternion();
					this.topTargetFX2.transform.localScale = new Vector3(1f, 1f, 1f);
				}
				
				if (this.fromGlyph == null || this.toGlyph == null)
					break;
				
				this.fromGlyph.transform.position = this.selected.transform.position;
				this.toGlyph.transform.position = targetGO.transform.position;
				this.SetLine();
				
				yield return null;
			}
			
			this.changeTargetMode = 0;
			this.ReleaseFX();
		}
		
		/// <summary>
		/// Stops the display loop, destroys both overhead markers and hides the ring and all pooled
		/// segments.
		/// </summary>
		private void ReleaseFX()
		{
			this.StopCoroutine("CoroutineUpdateChangeTargetMode");
			if (this.topTargetFX1 != null)
			{
				Destroy(this.topTargetFX1);
				this.topTargetFX1 = null;
			}
			if (this.topTargetFX2 != null)
			{
				Destroy(this.topTargetFX2);
				this.topTargetFX2 = null;
			}
			
			this.toGlyph.SetActive(false);
			this.ReleaseLine();
		}
		
		private void EndChangeTargetMode()
		{
			this.ReleaseFX();
		}
		
		/// <summary>
		/// ChangeTargetBtn을 눌렀을 때 호출됨
		/// selected에 등록된 타겟 중 하나를 가져와서 setTargetByUser에 등록
		/// </summary>
		public void OnChangeTarget()
		{
			// Requires a controllable ally selection, and ignores presses while the double-speed
			// indicator is active.
			if (!this.selected.IsActable())
				return;
			if (!this.selected.collider.enabled)
				return;
			if (this.selected.gameObject.layer != FId.Instance.GetAllyLayerIndex())
				return;
			
			if( References2D.Inst.doubleSpeed.activeSelf == true )
				return;
			
			var gos = this.GetTargets();
			if (gos.Count == 0)
				return;
			
			Util.BaseDelegateParams finishFunc = (_params) =>
			{
				if(--this.changeTargetMode == 0)
					this.EndChangeTargetMode();
				else if (this.changeTargetMode < 0)
					this.changeTargetMode = 0;
			};
			MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(this.lineViewTime, finishFunc);
			
			// The first press, when no display is open, only picks the first sorted target when
			// none exists, and then opens the display. Presses while the display is open advance
			// to the key after the current target. When the current target is last or not in the
			// set, the cycle wraps to the first key; for example, with [A, B, C] and target C it
			// picks A.
			if (this.changeTargetMode++ == 0)
			{
				if (gos.Count > 0 && this.GetTarget() == null)
				{
					var go = gos.First().Value;
					var a = ActionAgent.Get(go);
					if (a == null)
						SetTarget(go);
					else
						SetTarget(a);
				}
				this.StartChangeTargetMode();
				return;
			}
			
			var nextTarget = (GameObject)null;
			var currentTarget = this.GetTarget();
			var found = false;
			foreach (KeyValuePair<string, GameObject> kv in gos)
			{
				var target = kv.Value;
				if (found)
				{
					nextTarget = target;
					break;
				}
				
				if (currentTarget == target)
					found = true;
			}
			
			if (nextTarget == null)
				nextTarget = gos.First().Value;
			
			var a2 = ActionAgent.Get(nextTarget);
			if (a2 == null)
			{
				SetTarget(nextTarget);
				return;
			}
			
			SetTarget(a2);
		}
		
		/// <summary>
		/// For a non-agent target, AI is turned off and the selection walks to the object. The
		/// object is remembered so that GetTarget returns it ahead of anything else.
		/// </summary>
		private void SetTarget(GameObject _go)
		{
			var ai = this.selected.GetComponent<AIController>();
			ai.SetEnabled(false, false);
			this.selected.GetAC().StopAIUR();
			this.selected.GetAC().Stop();
			this.selected.Go(_go.transform.position);
			this.curTargetNoAgent = _go;
		}
		
		/// <summary>
		/// AI is turned back on. Its action state is reset only when the target changes and nothing
		/// is playing, so that a running action is not interrupted. The selection then turns to
		/// face the target horizontally.
		/// </summary>
		private void SetTarget(ActionAgent _target)
		{
			var aic = this.selected.GetComponent<AIController>();
			if (!aic.enabled)
				aic.SetEnabled(true);
			if (this.selected.Target != _target.gameObject && this.selected.PlayingData == null)
			{
				this.selected.GetAC().StopAIUR();
				this.selected.GetAC().Stop();
				aic.InitActionState();
			}
			
			aic.PriorObject = _target;
			if (_target != null)
			{
				var dir = _target.transform.position - this.selected.transform.position;
				dir.y = 0f;
				this.selected.transform.forward = dir.normalized;
			}
			this.curTargetNoAgent = null;
		}
		#endregion
		
		#region cooltime
		/// <summary>
		/// class command들을 쿨타임 상태로 만들 때 씀
		/// command에 따라 이벤트를 처리할 때 씀
		/// </summary>
		void SetCooling()
		{
			// Asserts the cooldown is idle. Every button is emptied because all of them share the
			// one cooldown.
			Util.CheckCondition(this.groupCooltime == 0);
			
			this.groupCooltime = d.Value.ClassCommandCooltime;
			foreach (var cmd in commands)
				cmd.fillAmount = 0;
		}
		#endregion
		
		
		#region command
		/// <summary>
		/// tanker 커멘드를 사용했을 때 처리, 정해진 범위 안에 있는 모든 enemy set provoke
		/// </summary>
		void SetTankerCommand(ActionAgent _a)
		{
			// Applies the tanker effect to each targetable enemy agent within targetCheckRadius of
			// _a, with _a as the source.
			SetCooling();
			
			var eFXGameData = GameDataRepository.Inst.GetSkillEffectTableData(d.Value.TankerCommandID);
			var cols = Physics.OverlapSphere(_a.transform.position,
				this.targetCheckRadius,
				Util.ToLayerMask(Define.LayerName.Enemy));
			
			foreach (var col in cols)
			{
				var a = ActionAgent.Get(col.gameObject);
				if (a == null)
					continue;
				if (!a.IsTargetable())
					continue;
				
				var effectData = new EffectData(_a, null, eFXGameData);
				a.SetAbilities(effectData);
			}
			
			Util.InstantiateResource(Define.EffectPath.Common_Tanker_Provoke, _a.transform);
			
			this.CheckCallEventOnSetCommand(9000001);
		}
		
		/// <summary>
		/// 특정 에이전트의 abilities에 _effID 값에 해당되는 effect 작용을 시킴
		/// </summary>
		void SetEffect(int _effID, ActionAgent _agent)
		{
			// An id with no table entry is ignored.
			var eFXGameData = GameDataRepository.Inst.GetSkillEffectTableData(_effID);
			if (eFXGameData == null)
				return;
			
			var effectData = new EffectData(_agent, null, eFXGameData);
			_agent.SetAbilities(effectData); 
		}
		
		/// <summary>
		/// 파티원 전체에게 하나의 effect 부여
		/// </summary>
		void SetPartyEffect(int _effID, string _fx)
		{
			foreach (ActionAgent a in Summoner.GetParty())
			{
				this.SetEffect(_effID, a);
				
				// An empty FX path applies the effect without spawning a visual.
				if (_fx != string.Empty)
					Util.InstantiateResource(_fx, a.transform);
			}
		}
		
		/// <summary>
		/// Lowest positive HP among enemy agents within targetCheckRadius of _a, or null.
		/// </summary>
		ActionAgent GetBottomMob(ActionAgent _a)
		{
			ActionAgent target = null;
			float minHP = float.MaxValue;
			var cols = Physics.OverlapSphere(_a.transform.position,
				this.targetCheckRadius,
				Util.ToLayerMask(Define.LayerName.Enemy));
			foreach (var col in cols)
			{
				var a = ActionAgent.Get(col.gameObject);
				if (a == null)
					continue;
				
				if (a._Stat.HP <= 0)
					continue;
				
				if (minHP > a._Stat.HP)
				{
					minHP = a._Stat.HP;
					target = a;
				}
			}
			
			return target;
		}
		
		/// <summary>
		/// Highest HP among enemy agents in range; because it starts at zero, only positive HP can
		/// win, and it returns null otherwise.
		/// </summary>
		ActionAgent GetTopMob(ActionAgent _a)
		{
			ActionAgent target = null;
			float maxHP = 0;
			var cols = Physics.OverlapSphere(_a.transform.position,
				this.targetCheckRadius,
				Util.ToLayerMask(Define.LayerName.Enemy));
			foreach (var col in cols)
			{
				var a = ActionAgent.Get(col.gameObject);
				if (a == null)
					continue;
				
				if (maxHP < a._Stat.HP)
				{
					maxHP = a._Stat.HP;
					target = a;
				}
			}
			
			return target;
		}
		
		ArrayList targetingFXs = new ArrayList();
		ArrayList targetingFXLines = new ArrayList();
		
		/// <summary>
		/// Destroys every ring and line created by CoroutineShowTargetingFX.
		/// </summary>
		void ClearTargetingFX()
		{
			foreach (GameObject go in targetingFXs)
			{
				go.SetActive(false);
				Destroy(go);
			}
			targetingFXs.Clear();

			foreach (GameObject go in targetingFXLines)
			{
				go.SetActive(false);
				Destroy(go);
			}
			targetingFXLines.Clear();
			
		}
		
		/// <summary>
		/// For lineViewTime seconds, draws each party member's ring, a ring on each distinct
		/// targetable enemy and lines to that enemy. The line pool holds lineCount lines per
		/// member, and SetLine never uses more than lineCount per member, so offset always stays
		/// inside the pool. For example, 3 members with lineCount 50 gives 150 lines.
		/// </summary>
		IEnumerator CoroutineShowTargetingFX()
		{
			this.ClearTargetingFX();
			
			var party = Summoner.GetParty();
			var targetFXs = new ArrayList();
			var allyFXs = new ArrayList();
			
			foreach (ActionAgent ally in party)
			{
				var allyFx = Util.InstantiateResource(Define.EffectPath.Common_Target_Ring, this.root.transform);
				allyFXs.Add(allyFx);
				targetingFXs.Add(allyFx);
				
				var targetFX = Util.InstantiateResource(Define.EffectPath.Common_Target_Ring, this.root.transform);
				targetFX.SetActive(false);
				targetFXs.Add(targetFX);
				targetingFXs.Add(targetFX);
			}
			
			var numLines = lineCount * party.Count;
			for (int i = 0; i < numLines; i++)
			{
				var line = Util.InstantiateResource(Define.EffectPath.Common_Target_Line, this.root.transform);
				line.SetActive(false);
				this.targetingFXLines.Add(line);
			}
			
			var time = this.lineViewTime;
			for(;;)
			{
				// Everything is hidden each frame and only the current pairs are shown again.
				foreach (GameObject l in targetingFXLines)
					l.SetActive(false);
				foreach (GameObject tfx in targetFXs)
					tfx.SetActive(false);
				foreach (GameObject afx in allyFXs)
					afx.SetActive(false);
				
				var mobs = new ArrayList();
				
				var offset = 0;
				var count = 0;
				foreach (ActionAgent ally in party)
				{
					if (ally.Target == null)
						continue;

					var afx = allyFXs[count++] as GameObject;
					afx.SetActive(true);
					afx.transform.position = ally.transform.position;
					
					var mob = ActionAgent.Get(ally.Target);
					if (!mob.IsTargetable())
						continue;
			
					if (!mobs.Contains(mob))
					{
						var ctfx = targetFXs[mobs.Count] as GameObject;
						ctfx.SetActive(true);
						ctfx.transform.position = mob.transform.position;
						
						mobs.Add(mob);
					}
				
					offset += this.SetLine(ally.transform, mob.transform, this.targetingFXLines, offset);
				}
				yield return null;
				
				time -= Time.deltaTime;
				if (time < 0)
					break;
			}
			
			this.ClearTargetingFX();
		}
		
		void ShowTargetingFX()
		{
			StopCoroutine("CoroutineShowTargetingFX");
			StartCoroutine("CoroutineShowTargetingFX");
		}
		
		/// <summary>
		/// shortdealer 커멘드를 사용했을 떄 호출
		/// effect 처리 및 파티원들을 같은 타겟으로 지정, fx 보여줌
		/// </summary>
		void SetShortDealerCommand(ActionAgent _a)
		{
			// Focus fire: the target is _a's prior object, else its current target, else the
			// weakest enemy in range. Every party member gets it as its prior object.
			SetCooling();
			SetEffect(d.Value.ShortDealerCommandID, _a);
			
			// 수동 타겟이 없다면 공략 대상을 찾음
			var targetAgent = _a.GetComponent<AIController>().PriorObject;
			if (targetAgent == null)
			{
				if (_a.Target != null)
					targetAgent = ActionAgent.Get(_a.Target);
				
				if (targetAgent == null)
					targetAgent = this.GetBottomMob(_a);
			}
			
			if (targetAgent != null)
			{
				var party = Summoner.GetParty();
				foreach (ActionAgent ally in party)
				{
					ally.GetComponent<AIController>().PriorObject = targetAgent;
					Util.InstantiateResource(Define.EffectPath.Common_Short_Up, ally.GetComponent<ObjectSetup>().top);
				}
				
				this.ShowTargetingFX();
			}
			
			this.CheckCallEventOnSetCommand(9000002);
		}
		
		/// <summary>
		/// longdealer 커멘드를 사용했을 떄 호출
		/// 캐릭터 side back 위치로 워프, 포탈 쿨타임을 초기화해줌, 5초간 이동불가
		/// </summary>
		void SetLongDealerCommand(ActionAgent _a)
		{
			// Pulls distant allies toward _a through SetPortalSkill, applies the long dealer
			// effect, then stops _a and turns its AI off. After LongDealerCommandTime seconds the
			// AI is turned back on, but only if _a can still act. _a and its controller are passed
			// through the scheduler's parameters.
			SetCooling();
			Util.InstantiateResource(Define.EffectPath.Common_Long_Back, _a.transform.position, new Quaternion());
			
			SetPortalSkill();
			SetEffect(d.Value.LongDealerCommandID, _a);
			_a.GetAC().Stop();
			var aic = _a.GetComponent<AIController>();
			aic.SetEnabled(false, false);
			Util.BaseDelegateParams finishFunc = (_params) =>
			{
				if (!(_params[0] as ActionAgent).IsActable())
					return;
				
				(_params[1] as AIController).SetEnabled(true);
			};
			MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(d.Value.LongDealerCommandTime, finishFunc, _a, aic);
			
			this.CheckCallEventOnSetCommand(9000003);
		}
		
		/// <summary>
		/// supporter 커맨드를 사용했을 때 호출
		/// 전체 캐릭들에게 ult 게이지 증가 effect 부여, 게이지 팅김 fx
		/// </summary>
		void SetSupporterCommand(ActionAgent _a)
		{
			// Gauge amount is GaugeEventMax times SupporterGaugeUpRate; the player fills the
			// _DevilTrigger gauge and a summon fills its ultimate skill.
			SetCooling();
			
			SetEffect(d.Value.SupporterCommandID, _a);
			var rate = d.Value.GaugeEventMax * d.Value.SupporterGaugeUpRate;
			if (References.Inst.pc.PlayerGameObject == _a.gameObject)
				References.Inst.pc._DevilTrigger.FillGauge(rate);
			else
				References.Inst.summoner.GetUltimateSkill(_a).FillGauge(rate);
			
			Util.InstantiateResource(Define.EffectPath.Common_Supporter_Back, _a.transform);
			
			this.CheckCallEventOnSetCommand(9000004);
		}
		
		/// <summary>
		/// Position of _a in the party list including dead members, which is how command slots are
		/// numbered; it throws when _a is not in that list.
		/// </summary>
		private int GetIndex(ActionAgent _a)
		{
			var index = 0;
			foreach (ActionAgent a in Summoner.GetPartyIncludeDead())
			{
				if (a == _a)
					return index;
				
				++index;
			}
			
			throw new System.Exception();
		}
		
		/// <summary>
		/// Runs when the cooldown ends. For up to five slots it re-shows a hidden slot whose party
		/// member is alive and plays the ready effect on each slot whose member is alive.
		/// </summary>
		private void AppearCommands()
		{
			var party = Summoner.GetPartyIncludeDead();
			if (party.Count == 0)
				return;
			
			for (int i = 0; i < 5; i++)
			{
				if (!this.commands[i].gameObject.activeInHierarchy)
				{
					if (i < party.Count)
					{
						if ((party[i] as ActionAgent)._Stat.HP <= 0)
							continue;
						
						this.commands[i].transform.parent.gameObject.SetActive(true);
					}
					else
						continue;
				}
				
				if ((party[i] as ActionAgent)._Stat.HP <= 0)
					continue;
				
				Util.InstantiateResource(Define.EffectPath.UI_ClassSkill_Use, References2D.Inst.refInGameUI.classSkills[i]);
			}
		}
		
		/// <summary>
		/// Plays the use effect on _a's slot, and the sound only when effect sound is enabled.
		/// </summary>
		private void ReleaseCommandFX(ActionAgent _a)
		{
			var index = this.GetIndex(_a);
			
			if (References.Inst.settingData.IsEffectSound)
				NGUITools.PlaySound(References2D.Inst.refInGameUI.classSkillUseFXS);
			
			Util.InstantiateResource(Define.EffectPath.UI_ClassSkill_Use, References2D.Inst.refInGameUI.classSkills[index]);
		}
		
		/// <summary>
		/// Listeners are told only while the selection exists and can act.
		/// </summary>
		void CheckCallEventOnSetCommand(int _id)
		{
			if (this.eventOnSetCommand == null)
				return;
			
			if (this.selected == null)
				return;
			
			if (this.selected.gameObject == null)
				return;
			
			if (!this.selected.IsActable())
				return;
			
			this.eventOnSetCommand(new object[]{ _id, GetCommandIcon(this.selected), this.selected });
		}

		/// <summary>
		/// Maps the character's class to one of four icons: both tanker types share one icon and
		/// both dealer types that use the long dealer command share another. Any other class
		/// throws.
		/// </summary>
		public static string GetCommandIcon(ActionAgent _a)
		{
			var type = (ClassType)_a.TableData.GetValueInt(CharacterTableKey.class_type);
			switch (type)
			{
			case ClassType.PhyiscalTanker:
			case ClassType.MagicTanker:
				return d.SpriteName.TankerCommandIcon;
			case ClassType.PhyiscalShortDealer:
				return d.SpriteName.ShortDealerCommandIcon;
			case ClassType.PhyiscalLongDealer:
			case ClassType.MagicDealer:
				return d.SpriteName.LongDealerCommandIcon;
			case ClassType.Supporter:
				return d.SpriteName.SupporterCommandIcon;
			default:
				throw new System.Exception();
			}
		}
		
		/// <summary>
		/// Dispatches on the same class grouping as GetCommandIcon; each branch starts the shared
		/// cooldown.
		/// </summary>
		private void SetCommand(ActionAgent _a)
		{
			this.ReleaseCommandFX(_a);
			
			var type = (ClassType)_a.TableData.GetValueInt(CharacterTableKey.class_type);
			switch (type)
			{
			case ClassType.PhyiscalTanker:
			case ClassType.MagicTanker:
				this.SetTankerCommand(_a);
				return;
			case ClassType.PhyiscalShortDealer:
				this.SetShortDealerCommand(_a);
				return;
			case ClassType.PhyiscalLongDealer:
			case ClassType.MagicDealer:
				this.SetLongDealerCommand(_a);
				return;
			case ClassType.Supporter:
				this.SetSupporterCommand(_a);
				return;
			default:
				throw new System.Exception();
			}
		}
		#endregion
		
		#region production
		/// <summary>
		/// 클릭된 key에 해당되는 class command 처리
		/// </summary>
		void OnClickCommand(int _index)
		{
			// Ignored during the cooldown or at double speed. _index selects from the party
			// including the dead, matching the slot order, and the member must be alive, able to
			// act, collidable and on the ally layer.
			if (this.groupCooltime > 0)
				return;
			
			if( References2D.Inst.doubleSpeed.activeSelf == true )
				return;
			
			var list = Summoner.GetPartyIncludeDead();
			var e = list[_index] as ActionAgent;
			
			if (e._Stat.HP <= 0)
				return;
			
			if (!e.IsActable())
				return;
			
			if (!e.collider.enabled)
				return;
			
			var layer = FId.Instance.GetAllyLayerIndex();
			if (e.gameObject.layer != layer)
				return;
			
			this.SetCommand(e);
		}
		
		public void OnClickCommand_1()	{ this.OnClickCommand(0); }
		public void OnClickCommand_2()	{ this.OnClickCommand(1); }
		public void OnClickCommand_3()	{ this.OnClickCommand(2); }
		public void OnClickCommand_4()	{ this.OnClickCommand(3); }
		public void OnClickCommand_5()	{ this.OnClickCommand(4); }
		
		/// <summary>
		/// Restores the fill amount from the remaining cooldown when the object is re-enabled; a
		/// negative remainder is clamped to zero first.
		/// </summary>
		void InitSkill()
		{
			if (this.groupCooltime <= 0)
				this.groupCooltime = 0f;
			
			float ratio = this.groupCooltime / d.Value.ClassCommandCooltime;
			float amount = Mathf.Min(1, 1 - ratio);
			foreach (var cmd in this.commands)
				cmd.fillAmount = amount;
		}
		
		private void OnEnable()
		{
			this.InitSkill();
		}
		
		/// <summary>
		/// For example, with a 10-second cooldown and 4 seconds left, ratio is 0.4 and each button
		/// fills to 0.6. On expiry the reset refills the buttons, and the fill computed afterwards
		/// is also 1.
		/// </summary>
		private void UpdateCoolTimes()
		{
			if (this.groupCooltime > 0f)
			{
				this.groupCooltime -= Time.deltaTime;
				
				if (this.groupCooltime <= 0f)
					_ResetCooltime();
				
				float ratio = this.groupCooltime / d.Value.ClassCommandCooltime;
				float amount = Mathf.Min(1, 1 - ratio);
				
				foreach (var cmd in this.commands)
					cmd.fillAmount = amount;
			}
		}
		
		private void _ResetCooltime()
		{
			this.groupCooltime = 0;
			foreach (var cmd in this.commands)
				cmd.fillAmount = 1;
			
			this.AppearCommands();
		}
		
		public static void ResetCooltime()
		{ instNewBattleInputSystem._ResetCooltime(); }
		
		private void Update()
		{
			this.UpdateCoolTimes();
		}
		
		/// <summary>
		/// Shows the pressed sprite for 0.1 seconds; taps while it shows are ignored.
		/// </summary>
		public void OnClick()
		{
			if (changeTargetBtn.spriteName == changeTargetBtnOnName)
				return;
			
			changeTargetBtn.spriteName = changeTargetBtnOnName;
			Util.BaseDelegateParams func = (_params) =>
			{
				changeTargetBtn.spriteName = changeTargetBtnOffName;
			};
			MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(0.1f, func);
		}
		
		/// <summary>
		/// Agents currently watched by CoroutineCheckMove, so that one agent never has two
		/// watchers.
		/// </summary>
		private ArrayList checkMoveList = new ArrayList();
		/// <summary>
		/// Sets the AI to skip actions while the agent walks, checking every 0.3 seconds until its
		/// speed falls below 0.1, and then lets the AI act again.
		/// </summary>
		IEnumerator CoroutineCheckMove(ActionAgent _target)
		{
			if (this.checkMoveList.Contains(_target))
				yield break;
			
			_target.GetComponent<AIController>().SkipAction = true;
			this.checkMoveList.Add(_target);
			for (;;)
			{
				yield return new WaitForSeconds(0.3f);
				if (_target.Motor.Velocity.magnitude < 0.1f)
					break;
			}
			_target.GetComponent<AIController>().SkipAction = false;
			this.checkMoveList.Remove(_target);
		}
		
		public static void Go(Vector3 _pos)
		{
			instNewBattleInputSystem.Go(instNewBattleInputSystem.selected, _pos);
		}
		
		/// <summary>
		/// Damaged or inactive agents ignore move orders. The watcher runs on the agent itself, so
		/// it stops if that agent is disabled.
		/// </summary>
		void Go(ActionAgent _target, Vector3 _pos)
		{
			if ((_target.GetAC() as ActionController).IsDamaged())
				return;
			
			if (!_target.gameObject.activeSelf)
				return;
			
			ActionAgentHelper.HideTrailFX(_target.gameObject);
			_target.StartCoroutine(CoroutineCheckMove(_target));
			
			_target.CancelAction();
			_target.Go(_pos);
			
			Util.InstantiateResource(Define.EffectPath.EtcMoveTarget, _pos, new Quaternion());
		}
		
		/// <summary>
		/// Highest touch count seen since the last press, so that a multi-finger gesture does not
		/// issue a command when released.
		/// </summary>
		int touchCount = 0;
		public override void OnInputDown(Vector3 _point) { this.touchCount = 1; }
		public override void OnInputDrag(Vector3 _point)
		{
			if (Input.touchCount > this.touchCount)
				this.touchCount = Input.touchCount;
		}
		
		/// <summary>
		/// A tap on a unit selects that ally or targets that enemy, and a tap on the ground moves
		/// the selection. Taps are ignored during multi-touch, while moves are disabled, over UI
		/// widgets, while an ultimate skill camera plays, or with no selection.
		/// </summary>
		public override void OnInputUp(Vector3 _point)
		{
			if (this.touchCount > 1)
				return;
			
			if (NewBattleInputSystem.DisableMoveCommand)
				return;
			
			if (UICamera.hoveredObject != null && UICamera.hoveredObject.GetComponent<UIWidget>()!= null)
				return;
			
			if (UltimateSkillCamFX.Shooter != null)
				return;
			
			if (this.selected == null)
				return;
			
			RaycastHit hit;
			var ray = Camera.main.ScreenPointToRay(_point);
			if (!Physics.Raycast(ray, out hit, Mathf.Infinity))
				return;
			
			var target = ActionAgent.Get(hit.collider.gameObject);
			if (target == null)
			{
				if (this.selected == null)
					return;
				
				var layerNum = LayerMask.NameToLayer(Define.LayerName.Terrain);
				// When the first hit is neither an agent nor terrain, a second raycast that only
				// hits terrain finds the ground under the tap.
				if (hit.collider.gameObject.layer != layerNum)
				{
					if (!Physics.Raycast(ray, out hit, Mathf.Infinity, Util.ToLayerMask(Define.LayerName.Terrain)))
						return;
				}
				// hit는 모두 terrain layer임

				// terrain에서 target 가까운 놈을 target으로 삼아봅니다.
				var minDist = float.MaxValue;
				// A tap within 1.5 units of a targetable agent counts as a tap on the nearest such
				// agent; when there is none, the selection moves to the point.
				var allLayers = Fensanix.Identifier.Instance.GetAllLayerMask();
				Collider[] cols = Physics.OverlapSphere(hit.point, 1.5f, allLayers);
				foreach (Collider col in cols)
				{
					var diff = hit.point - col.transform.position;
					var dist = diff.magnitude;
					if (dist < minDist)
					{
						var a = ActionAgent.Get(col.gameObject);
						if (a == null)
							continue;
						if (!a.IsTargetable())
							continue;
						
						target = a;
						minDist = dist;
					}
				}

				if (target == null)
				{
					this.Go(selected, hit.point);
					return;
				}
			}
			
			if (!target.IsActable())
				return;
			
			// 나를 선택할 경우
			if (target == this.selected)
				return;
			
			// 동료가 선택된 경우
			if (Fensanix.Identifier.Instance.IsAlly(target.gameObject.layer))
			{
				if (target.GetComponent<AIController>() == null)	// 게스트 동료는 조종할 수 없다.
					return;
				
				SelectCharacter(target, this.GetPortTransform(target.gameObject));
			}
			else if (this.selected.collider.enabled)
			{
				// 선택되지 않은 나머지 동료들은 모두 구조물, 적
				
				// 파티 동료에게 명령
				var layer = FId.Instance.GetAllyLayerIndex();
				// Only an ally-layer selection takes an attack order; the display counter is
				// raised without a timer, so the display runs until its coroutine ends.
				if (this.selected.gameObject.layer == layer)
				{
					SetTarget(target);
					
					if(this.changeTargetMode++ == 0)
						this.StartChangeTargetMode();
				}
			}
		}
		#endregion
		
		#region Character 포탈
		/// <summary>
		/// 특정 layer에 해당되는 캐릭터를 조종할 때 포탈 스킬을 설정
		/// </summary>
		public void SetPortalSkill()
		{
			// Teleports party members on the ally layer whose colliders are on and who are at
			// least PortalDistance from the selection. Each one gets a departure effect now and,
			// after PortalMoveDelay, an arrival effect at a point up to 3 units on x and z from
			// where the selection stood.
			var layer = FId.Instance.GetAllyLayerIndex();
			if (this.selected.gameObject.layer != layer)
				return;
			
			Util.BaseDelegateParams onMove1 = (_params) =>
			{
				Util.BaseDelegateParams onMove2 = (_params2) =>
				{
					// After PortalMoveDelay2 the member is moved only if it can still act and is
					// still at least PortalDistance from the selection's current position; if it
					// is the ultimate skill shooter, that camera effect is released first.
					var target = _params2[0] as ActionAgent;
					if(UltimateSkillCamFX.Shooter == target)
						UltimateSkillCamFX.ReleaseUltimateSkillCamFX(target.gameObject);
					
					if (!target.IsActable())
						return;
					
					if ((target.transform.position - this.selected.transform.position).magnitude
						< Define.Value.PortalDistance)
						return;
					
					var pos = (Vector3)_params2[1];
					target.CancelAction();
					var priorTarget = _params2[2] as ActionAgent;
					if (priorTarget != null && priorTarget.IsTargetable())
						target.GetComponent<AIController>().PriorObject = priorTarget;
					
					// NavMesh 상에서는 die된 녀석이 무시될 수가 있어서 합니다
					target.Motor.SetActive(false);
					target.transform.position = pos;
					target.Motor.SetActive(true);
				};
				
				Fensanix.Util.InstantiateResource(Define.EffectPath.Char_Change_1, (Vector3)_params[1], new Quaternion());
				MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(Define.Value.PortalMoveDelay2, onMove2, _params);
			};
			
			// The selection's target at call time becomes each teleported member's prior object,
			// if it can still be targeted when they land.
			var myTarget = this.selected.Target != null ? ActionAgent.Get(this.selected.Target) : null;
			var prevPos = this.selected.transform.position;
			var party = Summoner.GetParty();
			foreach (ActionAgent a in party)
			{
				if (a == this.selected)
					continue;
				
				if (a.gameObject.layer != layer)
					continue;
				
				if (!a.collider.enabled)
					continue;
				
				var diff = this.selected.transform.position - a.transform.position;
				if (diff.magnitude < Define.Value.PortalDistance)
					continue;
				
				Util.InstantiateResource(Define.EffectPath.Char_Change, a.transform.position, new Quaternion());
				
				var randX = UnityEngine.Random.Range(-3f, 3f);
				var randZ = UnityEngine.Random.Range(-3f, 3f);
				MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(Define.Value.PortalMoveDelay, onMove1
					, a
					, new Vector3(prevPos.x + randX, prevPos.y, prevPos.z + randZ)
					, myTarget);
			}
		}
		#endregion
		
		#region battle tutorial
		/// <summary>
		/// Skipped when no gamer data exists or the stage is already cleared. Stage 1 locks
		/// selection, target change, class skills and movement, and stage 2 locks only class skills
		/// and movement; any other id throws.
		/// </summary>
		public static void StartBattleTutorial(int _id)
		{
			// _GamerData가 null이라면 원래 battle start되면 안되는 상황
			if (References._GamerData == null)
				return;
			
			if (References._GamerData.StageData.IsClearStage(_id))
				return;
			
			if (_id == (int)BattleTutorial.Stage1)
			{
				DisableCharacterSelection(true);
				HideChangeTargetBtn(true);
				HideClassSkillBtn(true);
				DisableMoveCommand = true;
			}
			else if (_id == (int)BattleTutorial.Stage2)
			{
				HideClassSkillBtn(true);
				DisableMoveCommand = true;
			}
			else
				throw new System.Exception();
		}
		
		/// <summary>
		/// Turns the portrait colliders on or off, which controls whether portraits can be tapped
		/// for selection.
		/// </summary>
		public static void DisableCharacterSelection(bool _disable)
		{
			foreach (Transform tf in References2D.Inst.refInGameUI.portraitParents)
			{
				var cols = tf.GetComponentsInChildren<Collider>();
				foreach (Collider col in cols)
					col.enabled = !_disable;
			}
		}
		
		public static void HideChangeTargetBtn(bool _hide)
		{
			instNewBattleInputSystem.changeTargetBtn.transform.parent.gameObject.SetActive(!_hide);
		}
		
		public static void HideClassSkillBtn(bool _hide)
		{
			instNewBattleInputSystem.commandParent.SetActive(!_hide);
		}
		
		/// <summary>
		/// True when the selection is the player character's agent.
		/// </summary>
		public static bool CheckHeroSelection()
		{
			return instNewBattleInputSystem.selected == References.Inst.pc.Agent ? true : false;
		}
		#endregion
	}
}
