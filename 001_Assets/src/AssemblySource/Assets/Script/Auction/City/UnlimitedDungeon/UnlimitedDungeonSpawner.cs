/*
 * Runs the stages of the unlimited dungeon. Init reads the stage table row into spawnDatas, keyed
 * by turn, and SpawnNext plays the turns in order from 1. For each SpawnData it shows a spawn
 * effect at a named child transform and creates the creature after SpawnEffectDuration. When every
 * creature of a turn has died, the next turn starts. When no turn remains, the stage is cleared:
 * either a record is saved or, without gamer data, the next stage follows, loading another scene
 * when the scene name differs. On the party side, dead guardians are replaced from the static
 * awaiters queue, and when the player dies the living guardians are sacrificed to revive the
 * player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Fensanix.ANewGDR;
using Fensanix;
using Fensanix.Action;
using static Fensanix.Util;
using UnityEngine;

namespace Torvaria
{
	public class UnlimitedDungeonSpawner : MonoBehaviour
	{
		/// <summary>
		/// Immutable description of one creature to spawn: its spawn point name, level and
		/// character table ID.
		/// </summary>
		public class SpawnData
		{
			public readonly string spawnID;
			public readonly int level;
			public readonly int tableID;
			public SpawnData (string _sID, int _lv, int _tID)
			{
				this.spawnID = _sID;
				this.level = _lv;
				this.tableID = _tID;
			}
		};

		/// <summary>
		/// The current stage table row. It is null until the first Init, which makes that first
		/// call keep the current scene.
		/// </summary>
		private AData udTable;

		/// <summary>
		/// Maps turn number to an ArrayList of SpawnData. SpawnNext walks keys 1, 2, 3 and so on,
		/// stopping at the first missing key; with turns 1, 2 and 4, the stage ends after turn 2.
		/// </summary>
		private Hashtable spawnDatas = new Hashtable ();
		private int currentStageID;
		private int currentTurn;

		/// <summary>
		/// Live creatures of the current turn. OnCheckDied removes them, and emptying the list
		/// triggers the next turn.
		/// </summary>
		private ArrayList creatures = new ArrayList ();
		
		/// <summary>
		/// Maps child transform name to transform. Hashtable.Add throws if two children share a
		/// name.
		/// </summary>
		private Hashtable spawnPoints = new Hashtable ();
		/// <summary>
		/// Prefab paths already passed to SceneEnvInfo.Instancing, so each path is instanced once
		/// per spawner.
		/// </summary>
		private ArrayList prefabPathes = new ArrayList();

		private static UnlimitedDungeonSpawner instUnlimitedDungeonSpawner = null;

		/// <summary>
		/// Must run before SpawnNext, which looks up spawn IDs here.
		/// </summary>
		private void InitSpawnPoints ()
		{
			spawnPoints.Clear ();
			foreach (Transform spawnPoint in this.transform) 
			{
				spawnPoints.Add (spawnPoint.name, spawnPoint);
			}
		}
		
		/// <summary>
		/// One flag per guardian slot. A flag is set while the slot's guardian has been sacrificed
		/// in OnPCDied and is waiting for ReplaceGuardian. Slot indexes must stay below 4.
		/// </summary>
		private bool[] gSlots = new bool[4];
		/// <summary>
		/// Both are static, so the reserve queue and the selection survive a scene load. awaiters
		/// is filled only on the first scene, while ManumalContent is still false.
		/// </summary>
		private static ArrayList awaiters = new ArrayList();
		private static ActionAgent selected = null;

		/// <summary>
		/// Requires a non-empty awaiters queue; its callers check this first. It puts the first
		/// queued servant into the slot, hooks its death and refreshes the UI. Command UI indexes
		/// start at 1, so slot 0 updates entry 1.
		/// </summary>
		private void ReplaceGuardian (int _index)
		{
			gSlots[_index] = false;
			Servant _servent = awaiters[0] as Servant;
			ActionAgent _newGuardian = ActionAgent.Get(References.Inst.summoner.Replace (_index, _servent.tableID, _servent.level, _servent.grade));
			_newGuardian._Stat.eventOnDie += new BaseDelegateParams(this.OnGuardianDied);
			awaiters.Remove (_servent);
			
			ReferencesUIRoot.Inst.buttonFunction.SetAuto ();
			TextFX.ForceUpdateHP(_newGuardian);
			Util.InstantiateResource (Define.EffectPath.Common_Ability_Revival, _newGuardian.transform);
			
			NewBattleInputSystem.Inst.UpdateCommandUI (_index+1, _newGuardian);
		}
		
		/// <summary>
		/// Ignores slots already waiting after a sacrifice. If there are no reserves, no party and
		/// the player is down, only the game-clear check runs. Otherwise the replacement is
		/// scheduled after the death animation and checks awaiters again then, since the queue may
		/// drain in the meantime.
		/// </summary>
		private void _OnGuardianDied (object[] _params)
		{
			ActionAgent _diedGuardian = (_params [0] as Stat).Agent;
			int _index = References.Inst.summoner.GetIndex (_diedGuardian.gameObject);
			if (gSlots[_index])
				return;
			
			if ((awaiters.Count == 0) && (Summoner.GetParty().Count == 0) && (stat.HP <= 0.0f))
			{
				ActionAgentHelper.CheckGameClear ();
				return;
			}
			
			BaseDelegateParams _rplFunc = delegate (object[] _rpParams) {
				if (awaiters.Count == 0)
					return;
				
				ReplaceGuardian ((int)_rpParams[0]);
			};
			
			float _waitTime = _diedGuardian.animation.GetAnimLength (AActionSemantics.Inst.GetDeathAnimName());
			MonoBehaviourFunctions.Inst.CallFuncAfterSeconds (_waitTime, _rplFunc, _index);
			
			NewBattleInputSystem.Inst.RefreshSelection ();
		}

		/// <summary>
		/// Defers handling to the next frame rather than running it inside the death event.
		/// </summary>
		private void OnGuardianDied (object[] _params)
		{
			MonoBehaviourFunctions.Inst.CallFuncOnNextFrame (this._OnGuardianDied, _params);
		}
		
		ActionAgent pc;
		Stat stat;
		/// <summary>
		/// Die hook for the player. When neither reserves nor party remain, it clears itself, runs
		/// the game-clear check and returns false. Otherwise it forces the death animation,
		/// schedules the revival sequence below and returns true.
		/// </summary>
		private bool OnPCDied (object[] _params)
		{
			if ((awaiters.Count == 0) && (Summoner.GetParty().Count == 0))
			{
				stat.hookDie = null;
				ActionAgentHelper.CheckGameClear();
				return false;
			}
			
			ActionController controller = pc.GetAC() as ActionController;
			controller.ForceDie ();
			
			// Runs after the player's current animation. It finds the farthest living guardian,
			// sacrifices every living guardian to the player, flags each slot, and queues each
			// replacement after that guardian's current animation.
			BaseDelegateParams _rplFunc = delegate (object[] _npParams) {
				float maxDist = 0.0f;
				int maxIndex = -1;
				GameObject[] _guardians = References.Inst.summoner.Creatures;
				for (int i=0;i<_guardians.Length;i++)
				{
					ActionAgent _guardian = ActionAgent.Get (_guardians[i]);
					if (_guardian._Stat.HP == 0.0f)
						continue;
					float _dist = (pc.transform.position - _guardian.transform.position).magnitude;
					if (_dist > maxDist)
					{
						maxIndex = i;
						maxDist = _dist;
					}
				}
				
				for (int i=0;i<_guardians.Length;i++)
				{
					ActionAgent _guardian = ActionAgent.Get (_guardians[i]);
					if (_guardian._Stat.HP == 0.0f)
						continue;
					_guardian._Stat.SetInstantlyFatal ();
					// The farthest guardian's effect is initialised without the extra true
					// argument that the others get.
					if (i != maxIndex)
						AbilityFX.Inst.sacrifice.Init (new object[]{ _guardian.gameObject, true });
					else
						AbilityFX.Inst.sacrifice.Init (new object[]{ _guardian.gameObject });
					
					AbilityFX.Inst.sacrifice.Set (pc.gameObject);
					
					BaseDelegateParams _rpllFunc = delegate (object[] _rpParams) {
						if (awaiters.Count == 0) 
						{
							return;
						}
						
						int _index = (int)_rpParams[0];
						ReplaceGuardian (_index);
					};
					
					gSlots[i] = true;
					MonoBehaviourFunctions.Inst.CallFuncAfterSeconds (_guardian.animation.GetCurAnimLength (), _rpllFunc, i);
				}
				
				// One second later the player returns to idle. The revival effect is added only
				// when no guardian was alive, that is, when maxIndex stayed -1.
				BaseDelegateParams _ripFunc = delegate(object[] _rParams){
					/// ANIM
					AbilResurrection.StartIdleAnim (controller);
					if ((bool)_rParams[0]==true)
						Util.InstantiateResource (Define.EffectPath.Common_Ability_Revival, pc.transform);
					
					BaseDelegateParams Function = delegate (object[] _noParams) 
					{
						// Revives at half of maximum HP, for example 500 from a maximum of 1000.
						// It then restores the HP bar, UI colour, auto button and movement.
						stat.InitHP (stat.HPMax/2.0f);
						HPBar _hpBar = HPBar.Get (pc.gameObject);
						if (_hpBar == null)
							_hpBar = ActionAgentHelper.AttachHPGauge (pc.gameObject);
	
						References2D.Inst.refInGameUI.mainCharacter.color = Color.white;
						_hpBar.UpdateHP ();
						ReferencesUIRoot.Inst.buttonFunction.SetAuto ();
						TextFX.ForceUpdateHP(pc);
						Summoner.ReleaseTweeenColor (References2D.Inst.refInGameUI.mainCharacter);
						pc.Motor.SetDisabled (false);
						References2D.Inst.caution.SetActive (false);
						NewBattleInputSystem.Inst.RefreshSelection();
					};
							
					MonoBehaviourFunctions.Inst.CallFuncAfterSeconds (Define.Value.ResurrectionAnimTime, Function);
				};
				MonoBehaviourFunctions.Inst.CallFuncAfterSeconds (1.0f, _ripFunc, maxIndex == -1);
			};
			float _waitTime = pc.animation.GetCurAnimLength();
			MonoBehaviourFunctions.Inst.CallFuncAfterSeconds (_waitTime, _rplFunc);
			NewBattleInputSystem.Inst.RefreshSelection ();
			return true;
		}

		/// <summary>
		/// Stops the motors of the player and the summoned creatures while the stage sets up; Start
		/// turns them back on.
		/// </summary>
		private void OnEnable ()
		{
			if ((References.Inst != null) && (References.Inst.pc != null) && (References.Inst.pc.PlayerGameObject != null))
			{
				ActionAgent _pcAgent = ActionAgent.Get (References.Inst.pc.PlayerGameObject);
				_pcAgent.Motor.SetActive (false);
				foreach (GameObject _summ in References.Inst.summoner.Creatures)
				{
					_pcAgent = ActionAgent.Get (_summ);
					if (_pcAgent == null)
						continue;
					_pcAgent.Motor.SetActive (false);
				}
			}
		}

		/// <summary>
		/// Removes the die hooks and guardian death handlers installed by Start and InitPartyRule,
		/// and clears the static selection.
		/// </summary>
		private void OnDestroy () 
		{
			NewBattleInputSystem.Inst.eventHookOnDie = null;
			if (stat != null)
				stat.hookDie = null;
			
			if ((References.Inst != null) && (References.Inst.pc != null))
			{
				selected = null;
				foreach (GameObject obj in References.Inst.summoner.Creatures)
				{
					ActionAgent _agent = ActionAgent.Get (obj);
					_agent._Stat.eventOnDie -= this.OnGuardianDied;
				}
			}
		}

		/// <summary>
		/// Skipped without gamer data. It installs the player die hook and, on the first scene
		/// only, fills the reserve queue with the non-main servants from GetParty(17). It then
		/// subscribes to each guardian's death.
		/// </summary>
		private void InitPartyRule ()
		{
			if (References._GamerData == null)
				return;
			
			pc = ActionAgent.Get (References.Inst.pc.PlayerGameObject);
			this.stat = pc._Stat as Stat;
			this.stat.hookDie = new CheckerDelegateParams (OnPCDied);

			if (References.Inst.pc.ManumalContent == false)
			{
				awaiters.Clear();
				foreach (Servant _servent in References._GamerData.GetParty (17))
				{
					if (_servent.characterType == (int)CharacterType.Main)
						continue;
					awaiters.Add (_servent);
				}
			}
			
			foreach (GameObject g_obj in References.Inst.summoner.Creatures) 
			{
				ActionAgent _agent = ActionAgent.Get (g_obj);
				_agent._Stat.eventOnDie += this.OnGuardianDied;
			}
		}

		private void Awake ()
		{
			instUnlimitedDungeonSpawner = this;
		}

		/// <summary>
		/// Die hook that returns false, installed on the input system by Start.
		/// </summary>
		private bool NoFunc (object[] _params)
		{
			return false;
		}

		/// <summary>
		/// Order matters: hooks and spawn points come before Init, and Init comes before SpawnNext.
		/// The first Init returns true because udTable is still null. On later scenes, where
		/// ManumalContent is true, the carried-over selection is applied and missing HP bars are
		/// attached. ManumalContent is set last so the next scene sees it.
		/// </summary>
		private void Start ()
		{
			NewBattleInputSystem.Inst.eventHookOnDie = new CheckerDelegateParams (this.NoFunc);
			InitPartyRule ();
			InitSpawnPoints ();
			// Without gamer data, currentStageID keeps its default of 0.
			if (References._GamerData != null)
				this.currentStageID = References.CurrentStageID;
			
			Init (currentStageID);
			// Falls back to the first party member when no selection was carried over.
			if (selected == null)
				selected = Summoner.GetParty () [0] as ActionAgent;
			
			if (References.Inst.pc.ManumalContent == true)
			{
				NewBattleInputSystem.SelectCharacter (selected);
				SceneInfo.Inst.ResetStartingPoint (2.0f);
				
				ArrayList party = Summoner.GetParty ();
				foreach (ActionAgent agent in party) 
				{
					if (agent.gameObject == null)
						continue;
	
					HPBar bar = HPBar.Get (agent.gameObject);
					if (bar != null)
						continue;
					ActionAgentHelper.AttachHPGauge (agent.gameObject);
				}
			}

			SpawnNext ();
			
			ActionAgent _pcAgent = ActionAgent.Get (References.Inst.pc.PlayerGameObject);
			_pcAgent.Motor.SetActive (true);
			
			Vector3 _cPos = References.Inst.pc.PlayerGameObject.transform.position;
			foreach (GameObject _summ in References.Inst.summoner.Creatures)
			{
				_pcAgent = ActionAgent.Get (_summ);
				if (_pcAgent == null)
					continue;
				_pcAgent.Motor.SetActive (true);
			}
			
			References.Inst.pc.ManumalContent = true;
		}

		/// <summary>
		/// A table value of 0 means this key has no scenario scene.
		/// </summary>
		private void CheckScenarioScene (string _tableKey)
		{
			int _next = this.udTable.GetValueInt (_tableKey);
			if (_next == 0)
				return;
			
			References.Inst.scenarioSceneSystem.Show (_next);
		}

		/// <summary>
		/// Skips agents whose HP has gone back above 0 before this deferred check. The last death
		/// of a turn starts the next turn.
		/// </summary>
		private void OnCheckDied (object[] _params)
		{
			Fensanix.Action.AActionAgent _agent = (_params[0] as Stat).Agent;
			if (_agent._Stat.HP > 0.0f)
				return;

			SpawnInfo.ReleaseAgent (_agent.gameObject);
			creatures.Remove (_agent);
			if (creatures.Count > 0)
				return;
			
			SpawnNext ();
		}

		private void OnDied (object[] _params)
		{
			MonoBehaviourFunctions.Inst.CallFuncOnNextFrame (this.OnCheckDied, _params);
		}

		/// <summary>
		/// Creates the creature at its spawn point, with OnDied as its death callback.
		/// </summary>
		private void OnSpawn (object[] _params)
		{
			SpawnData _si = _params[0] as SpawnData;
			ActionAgent _agent = SpawnInfo.CreateCreature (_si.tableID, _si.level, this.OnDied, spawnPoints [_si.spawnID] as Transform);
			creatures.Add (_agent);
		}

		/// <summary>
		/// The creature appears only after SpawnEffectDuration, through OnSpawn.
		/// </summary>
		private void Spawn (SpawnData _si)
		{
			Util.InstantiateResource (Define.EffectPath.SpawnEffect, (spawnPoints [_si.spawnID] as Transform).position, default(Quaternion));
			MonoBehaviourFunctions.Inst.CallFuncAfterSeconds (Define.Value.SpawnEffectDuration, this.OnSpawn, _si);
		}

		/// <summary>
		/// Shows the fade object only when the next stage uses the same scene, then starts the new
		/// stage 0.5 s later.
		/// </summary>
		private void OnNextStage (object[] _params)
		{
			References.Inst.mortuary.ClearAll ();
			References2D.Inst.victory.SetActive (false);
			if (IsSameScene (currentStageID + 1) == true)
			{
				References2D.Inst.refInGameUI.fadeInOut.SetActive(true);
			}
			MonoBehaviourFunctions.Inst.CallFuncAfterSeconds (0.5f, OnStartNewStage);
		}
		
		/// <summary>
		/// Static entry point; it needs the live instance stored in Awake.
		/// </summary>
		public static void NextStage ()
		{
			instUnlimitedDungeonSpawner.OnNextStage (null);
		}

		/// <summary>
		/// Hides dead party members one frame later and advances currentStageID. It stops when Init
		/// starts loading another scene, whose spawner then runs its own Start.
		/// </summary>
		private void _OnStartNewStage (object[] _params)
		{
			if (UnlimitedDungeonSpawner.instUnlimitedDungeonSpawner == null)
				return;

			base.StartCoroutine (CoroutineClearDead());
			if (Init (currentStageID += 1) == false)
				return;
			SceneInfo.Inst.ResetStartingPoint (2.0f);
			
			SpawnNext ();
		}

		private static void OnStartNewStage (object[] _params)
		{
			UnlimitedDungeonSpawner.instUnlimitedDungeonSpawner._OnStartNewStage (_params);
		}
		
		/// <summary>
		/// Waits one frame, then deactivates every active party member at 0 HP or below, except the
		/// player.
		/// </summary>
		IEnumerator CoroutineClearDead ()
		{
			yield return null;
			
			ArrayList list = Summoner.GetPartyIncludeDead ();
			foreach (ActionAgent agent in list)
			{
				if (agent._Stat == this.stat)
					continue;

				if (agent.gameObject.activeSelf == false)
					continue;

				if (agent._Stat.HP > 0.0f)
					continue;
				
				agent.gameObject.SetActive (false);					
			}
		}

		/// <summary>
		/// With gamer data the clear is final, and the record uses the 1-based stage number:
		/// UDStartStageID + 4 gives 5. Without gamer data, victory is shown and the next stage
		/// starts after 2 s.
		/// </summary>
		private void SetNextStage ()
		{
			CheckScenarioScene (UnlimitedDungeonStageTableKey.clear_scenario_scene);
			
			if (References._GamerData != null)
			{
				References.Inst.scenarioSceneSystem.SetGameClear ();
				
				if (References._GamerData != null)
				{
					References._GamerData.infiniteRecord.SetRecord (
						currentStageID - Define.Value.UDStartStageID + 1, InfoAgent._Time);
				}
			}
			else
			{
				References2D.Inst.victory.SetActive (true);
				MonoBehaviourFunctions.Inst.CallFuncAfterSeconds (2.0f, this.OnNextStage);
			}
		}

		/// <summary>
		/// Advances the turn; a missing list means the stage is over. sightScale is set before the
		/// spawn loop and reset by Init after it.
		/// </summary>
		private void SpawnNext ()
		{
			++currentTurn;
			ArrayList spawnInfo = spawnDatas [currentTurn] as ArrayList;
			if (spawnInfo == null)
			{
				SetNextStage ();
				return;
			}

			ActionAgentHelper._SpawnGlobalFactor.sightScale = Define.Value.UDCharacterSightScale;

			foreach (SpawnData spawnData in spawnInfo)
			{
				Spawn (spawnData);
			}

			ActionAgentHelper._SpawnGlobalFactor.Init ();
		}

		/// <summary>
		/// Formats the 1-based stage number with two digits, so 5 shows as "Stage 05" and 12 as
		/// "Stage 12".
		/// </summary>
		private void OnInitStartMsg (object[] _params)
		{
			int stageNum = currentStageID - Define.Value.UDStartStageID + 1;
			References2D.Inst.startMsg.text = "Stage " + stageNum.ToString("00");
			References2D.Inst.startMsg.gameObject.SetActive (true);

			References2D.Inst.refInGameUI.UpdateStageInfo (" " + stageNum);
		}

		/// <summary>
		/// Compares the current row's scene name with the scene of _stageID. With no current row,
		/// the current name is empty.
		/// </summary>
		private bool IsSameScene (int _stageID)
		{
			string currentScene = string.Empty;
			if (this.udTable != null)
				currentScene = this.udTable.GetValue (UnlimitedDungeonStageTableKey.scene_name);

			string newScece = GameDataRepository.Inst.GetUDTableData(_stageID - Define.Value.UDStartStageID + 1).GetValue (UnlimitedDungeonStageTableKey.scene_name);
			if (currentScene == newScece)
				return true;

			return false;
		}

		/// <summary>
		/// Converts the stage ID to a 1-based table index, with UDStartStageID mapping to 1.
		/// Returns true on the first call or when the scene name is unchanged. Otherwise it saves
		/// the stage and the selected character, loads the new scene and returns false, so the
		/// caller skips the rest of Init.
		/// </summary>
		private bool InitUnlimitedDungeon (int _stageID)
		{
			string currentScene = string.Empty;
			if (this.udTable != null)
				currentScene = this.udTable.GetValue (UnlimitedDungeonStageTableKey.scene_name);
			
			this.udTable = GameDataRepository.Inst.GetUDTableData(_stageID - Define.Value.UDStartStageID + 1);

			if (currentScene == string.Empty)
			{
				return true;
			}
			
			string newScene = this.udTable.GetValue (UnlimitedDungeonStageTableKey.scene_name);
			if (currentScene == newScene)
			{
				return true;
			}

			if (References._GamerData != null)
				References._GamerData.selectStageID = _stageID;
			
			selected = NewBattleInputSystem.Selected;
			References.Inst.sceneMgr.LoadLevel (newScene);
			return false;
		}
		
		private void ClearAllAbnormalStates ()
		{
			ArrayList allCharacters = Summoner.GetParty ();
			foreach (ActionAgent agent in allCharacters)
			{
				if (agent.gameObject == null)
					continue;
				agent.ClearAbnormalFX ();
			}
		}

		/// <summary>
		/// Returns false only when a scene load was started. Otherwise it shows any start scenario
		/// scene, rebuilds the spawn data, shows the start message after 0.1 s and clears abnormal
		/// effects on the party.
		/// </summary>
		private bool Init (int _stageID)
		{
			if (InitUnlimitedDungeon (_stageID) == false)
				return false;
			
			CheckScenarioScene (UnlimitedDungeonStageTableKey.start_scenario_scene);
			
			InitSpawnInfos ();
			MonoBehaviourFunctions.Inst.CallFuncAfterSeconds (0.1f, this.OnInitStartMsg);
		
			ClearAllAbnormalStates ();
			return true;
		}

		/// <summary>
		/// Reads the group_id and turn columns with suffixes 01, 02 and so on, joined by the
		/// separator, and stops at the first group ID of 0. Groups with the same turn share one
		/// list.
		/// </summary>
		private void InitSpawnInfos ()
		{
			currentTurn = 0;
			this.spawnDatas.Clear ();
			this.creatures.Clear ();
			SceneEnvInfo.CheckDummy ();
			for (int i = 1; i <= UnlimitedDungeonStageTableKey.count_group_id; ++i)
			{
				string group = Define.String.ArraySep + i.ToString ("00");
				int tableID = this.udTable.GetValueInt (UnlimitedDungeonStageTableKey.group_id + group);
				
				if (tableID == 0)
					break;
				
				int spawnCondition = this.udTable.GetValueInt (UnlimitedDungeonStageTableKey.turn + group);
				
				ArrayList _list = spawnDatas [spawnCondition] as ArrayList;
				if (_list == null)
					spawnDatas.Add (spawnCondition, _list = new ArrayList ());
				
				AddGroupInfo (tableID, _list);
			}
		}
		
		/// <summary>
		/// Adds one SpawnData per type column of the group, stopping at the first type ID of 0.
		/// Each uses the spawn point named in the matching spawn_id column.
		/// </summary>
		private void AddGroupInfo (int _groupID, ArrayList _list)
		{
			AData udGroup = GameDataRepository.Inst.GetUDGroupTableData (_groupID);
			
			for (int i=1;i<=UnlimitedDungeonStageTableKey.count_type;i++)
			{
				string typeIndex = Define.String.ArraySep + i.ToString("00");
				int typeID = udGroup.GetValueInt (UnlimitedDungeonStageTableKey.type + typeIndex);
				if (typeID == 0)
					break;
				AddTypeInfo (typeID, _list, udGroup.GetValue (UnlimitedDungeonStageTableKey.spawn_id + typeIndex));
			}
		}
		
		/// <summary>
		/// Random.Range with int bounds excludes the maximum, so adding 1 makes it inclusive: a
		/// minimum of 3 and a maximum of 5 give 3, 4 or 5.
		/// </summary>
		private void AddTypeInfo (int _typeID, ArrayList _list, string _spawnID)
		{
			AData udType = GameDataRepository.Inst.GetUDTypeTableData(_typeID);
			int lv_min = udType.GetValueInt (UnlimitedDungeonStageTableKey.level_min);
			int lv_max = udType.GetValueInt (UnlimitedDungeonStageTableKey.level_max);
			int _level = UnityEngine.Random.Range (lv_min, lv_max+1);
			
			ArrayList cIDList = new ArrayList ();
			for (int i = 1; i <= UnlimitedDungeonStageTableKey.count_cid; i ++)
			{
				int _cid = udType.GetValueInt (UnlimitedDungeonStageTableKey.cid + Define.String.ArraySep + i.ToString ("00"));
				if (_cid == 0)
					break;
				
				cIDList.Add (_cid);
			}

			// Picks one listed cid uniformly. A type row must list at least one cid, since
			// indexing an empty list throws here.
			int cID = (int)cIDList [UnityEngine.Random.Range (0, cIDList.Count)];
			_list.Add (new SpawnData (_spawnID, _level, cID));
			
			string pref = ActionAgentHelper.GetPrefabPath (cID);

			// Instances each prefab path once, before any creature using it is created.
			if (prefabPathes.Contains(pref) == false)	
			{
				prefabPathes.Add(pref);
				SceneEnvInfo.Instancing(pref);
			}
		}
	}
}
