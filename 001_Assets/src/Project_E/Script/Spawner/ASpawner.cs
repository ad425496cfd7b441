/*
 * Spawns creatures from subclass-supplied spawn points and tracks them until all are dead. Start,
 * and each later OnEnable, runs Go, which arms the optional time trigger and calls OnStart.
 * StartSpawn then runs one CoroutineSpawn per point; each waits out delays and the spawn effect,
 * then calls CreateCreatures in one or more batches. Each creature's Stat is a key in creatures,
 * and its HP and death events feed OnChangeHP and OnDie. When creatures is empty and waitSPs holds
 * no pending point, OnKilledAll sends the destroy signals, activates nextSpawner and deactivates
 * this object after the mob fade time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;
using static Fensanix.Util;
using Fensanix.Action;

namespace Torvaria
{
	abstract public class ASpawner : ASpawnerInterface{
		
		abstract public System.Collections.IEnumerable GetSpawnPoints();
		abstract protected float GetSight(ASpawner.ASpawnPoint _sp);
		
		[System.Serializable]
		abstract public class ASpawnPoint : ABaseSpawnPoint
		{
			//Common
			public int tableID;
			public float delay;
			public float interval;
			public float duration;
			public bool disableSpawnEffect;
			public int num = 1;
			public string spawnAnimName = string.Empty;
			
			//GUI
			public string nameUI = string.Empty;
			public Color colorName = new Color(1f, 1f, 1f, 1f);
			public float timerUI;
			public Color colorTimer = new Color(1f, 1f, 1f, 1f);
			public float heightTimer;
			
			//Move Limit
			public float moveLimit;
			
			//Signal on Spawn
			public FCHelperEX signalOnSpawn;
			public FCHelperEX signalOnDie;
			
			public ASpawner[] killThemAll;

			abstract public Transform GetTransform();
			
			public override int TableID {
				get {
					return tableID;
				}
			}
		}
		
		[System.Serializable]
		public class SignalOnChangeHP{
			public float hp;
			public FCHelperEX signals;
		}
		
		public Spawner nextSpawner;
		public FCHelperEX signalOnDestroy;
		public GameObject killAllOnDestroy;
		public SignalOnChangeHP[] signalOnChangeHP;
		public int maxSpawn;
		public GameObject agroTarget;
		public float agroPoint;
		public float timeTrigger;
		public FCHelperEX signalOnTime;
		public FollowTargetCameraModifier ftcModifier;
		public bool detachHPGauge;
		public bool manualDirection;
		public LayerMask forceLayer;
		
		/// <summary>
		/// Set by OnKilledAll; makes KillThemAll a no-op afterwards.
		/// </summary>
		private bool killedAll;
		/// <summary>
		/// False until the first Start, so the OnEnable that comes before it does not run Go a
		/// second time.
		/// </summary>
		private bool init;
		
		public int NumCreatures{
			get{return creatures.Count;}
		}
		
		public event BaseDelegateParams eventOnPrevSpawn;
		
		public override event BaseDelegateParams eventOnSpawn;
		
		public static event BaseDelegateParams globalEventOnSpawn;
		
		/// <summary>
		/// Maps each live creature's Stat to its CreatureInfo; entries are removed through
		/// SendSignalOnDie.
		/// </summary>
		private Hashtable creatures = new Hashtable();
		/// <summary>
		/// Spawn points whose CoroutineSpawn is still running. This keeps OnDie from ending the
		/// spawner while more creatures are due.
		/// </summary>
		private ArrayList waitSPs = new ArrayList();

		virtual protected void OnStart()
		{
			StartSpawn();
		}
		
		virtual protected int GetLevel(ASpawnPoint _sp)
		{
			AData data = GameDataRepository.Inst.GetCharacterTableData(_sp.tableID);
			return data.GetValueInt(CharacterTableKey.base_lv);
		}
		
		virtual protected int GetAI(ASpawnPoint _sp)
		{
			return 0;
		}
		
		virtual protected void SendSignalOnDie(CreatureInfo _ci, Stat _s)
		{
			_ci.sp.signalOnDie.Call();
			creatures.Remove(_s);
		}
		
		private void KillAll()
		{
			if(killAllOnDestroy == null)	return;
			
			ASpawner[] sps = killAllOnDestroy.GetComponentsInChildren<ASpawner>();
			foreach(ASpawner sp in sps)
			{
				sp.KillThemAll();
			}
		}
		
		virtual protected void SendSignalOnDestroy()
		{
			signalOnDestroy.Call();
			KillAll();
			
			if(ftcModifier != null)
				ftcModifier.SetOrgData();
			
			if(nextSpawner != null)
				nextSpawner.gameObject.SetActive(true);
		}
		
		virtual protected void OnKilledAll()
		{
			killedAll = true;
			SendSignalOnDestroy();
			// Division binds first, so the wait is StartFadeMobOut plus twice LengthFadeMobOut /
			// SpeedFadeMobOut; for example, 1 + 2 / 4 * 2 = 2 seconds.
			StartCoroutine(CoroutineInactiveGameObject(Define.Value.StartFadeMobOut + Define.Value.LengthFadeMobOut / Define.Value.SpeedFadeMobOut * 2));
		}
		
		private IEnumerator CoroutineInactiveGameObject(float _delay)
		{
			yield return new WaitForSeconds(_delay);
			gameObject.SetActive(false);
		}
		
		private void OnChangeHP(object[] _params)
		{
			AActionAgent agent = _params[1] as AActionAgent;
			
			//Check.
			if(!creatures.Contains(agent._Stat))
				return;
			
			float delta = (float)_params[2];
			
			Stat s = agent._Stat as Stat;
			
			// A threshold fires when it lies between the two percentages. With HPMax 200, HP 80
			// and delta -40, they are 40 and 60, so a threshold of 50 fires. The range is empty
			// unless delta is zero or negative.
			float hpPercentPrev = s.HP / s.HPMax * 100f;
			float hpPercent = (s.HP - delta) / s.HPMax * 100f;
			
			for(int i = 0; i < signalOnChangeHP.Length; i ++)
			{
				if(signalOnChangeHP[i].hp < hpPercentPrev)	continue;
				if(signalOnChangeHP[i].hp > hpPercent)	continue;
				
				signalOnChangeHP[i].signals.Call();
			}
		}
		
		void CheckKillThemAll(CreatureInfo _ci)
		{
			if(_ci.sp.killThemAll == null || _ci.sp.killThemAll.Length == 0)
				return;
			
			foreach(ASpawner each in _ci.sp.killThemAll)
			{
				// A spawner may not list itself in killThemAll.
				Util.CheckCondition(each != this);
				each.KillThemAll();
			}
		}
		
		public void KillThemAll()
		{
			if(killedAll)
				return;
			
			// Iterates a copy, because a death handler running during the loop would remove
			// entries from creatures.
			ArrayList repo = new ArrayList(creatures.Values);
			// Pending points are dropped and StopAllCoroutines ends their coroutines, so no new
			// creatures appear and waitSPs cannot block completion.
			waitSPs.Clear();
			
			StopAllCoroutines();
			
			foreach(CreatureInfo c in repo)
			{
				ActionAgent.Get(c.go)._Stat.SetInstantlyFatal();
			}
			
			// Checked again because the deaths above can reach OnKilledAll through OnDie once
			// creatures and waitSPs are both empty.
			if(!killedAll)
			{
				OnKilledAll();
			}
		}
		
		private void OnDie(object[] _params)
		{
			Stat s = _params[0] as Stat;
			// Shadow removal and the hand-off to the mortuary happen before the lookup, so they
			// apply even when no CreatureInfo is found.
			s._GameObject.GetComponent<ABaseObjSetup>().DestroyShadow();
			
			References.Inst.mortuary.AddCorpse(s._GameObject);
			
			CreatureInfo ci = creatures[s] as CreatureInfo;
			if(ci == null)
			{
				Debug.LogWarning(s._GameObject.name + ": No Creature Info ");
				return;
			}
			
			SendSignalOnDie(ci, s);
			
			// Completion needs both conditions: no living creatures and no spawn point still
			// waiting to spawn.
			if(creatures.Count == 0 && waitSPs.Count == 0)
			{
				OnKilledAll();
			}
			
			// Runs after the completion check, so this spawner can finish before it kills the
			// spawners it lists.
			CheckKillThemAll(ci);
		}
		
		static private void SetCharacterType(ActionAgent _agent, int _aiID, float _sight, AIController.MoveLimit _ml)
		{
			// The AI targets allies by default; an agent that is not on an enemy layer targets
			// enemies instead.
			LayerMask target = Fensanix.Identifier.Instance.GetAllyLayerMask();
			
			if(!Fensanix.Identifier.Instance.IsEnemy(_agent.gameObject.layer))
			{
				target = Fensanix.Identifier.Instance.GetEnemyLayerMask();
			}
			
			int id = _aiID;
			
			if(id == 0)
			{
				id = _agent.TableData.GetValueInt(CharacterTableKey.ai);
			}
			
			// With no AI id from either the point or the table, no AIController is added.
			if(id == 0)
				return;
			
			AData data = GameDataRepository.Inst.GetMonsterAITableData(id);
			AIController agent = _agent.gameObject.AddComponent<AIController>();
			agent.Init(_agent, data, target, _sight, _ml);
		}
		
		private AIController.MoveLimit GetMoveLimit(ASpawnPoint _sp)
		{
			if(_sp.moveLimit > 0)
			{
				return new AIController.MoveLimit(_sp.GetTransform().position, _sp.moveLimit);
			}
			
			return null;
		}
		
		//=============================================================
		// CreateCreature
		//=============================================================

		int GetSpawnPointIndex(ASpawnPoint _sp)
		{
			// Linear search giving _sp's position in GetSpawnPoints order; throws when _sp is
			// absent.
			int i = 0;
			foreach(ASpawnPoint each in GetSpawnPoints())
			{
				if(each == _sp)
				{
					return i;
				}
				
				i ++;
			}
			
			throw new Exception();
		}
		
		private ActionAgent CreateCreature(ASpawnPoint _sp)
		{
			int layer = 0;
			// Converts a single-bit layer mask to its layer number; for example, mask 512 gives
			// layer 9. A zero mask keeps layer 0.
			if(forceLayer > 0)	layer = (int)Math.Log(forceLayer.value, 2);
			
			ActionAgent aa = ActionAgentHelper.Create(_sp.tableID, _sp.GetTransform(), true, layer);
			ActionAgentHelper.SetBaseStat(aa);
			
			AIController.MoveLimit ml = null;
			if(_sp.moveLimit > 0)
			{
				// The move limit is centred on the spawned agent's position.
				ml = new AIController.MoveLimit(aa.transform.position, _sp.moveLimit);
			}
			
			// Levels of zero or less leave the base stats from SetBaseStat untouched.
			if(GetLevel(_sp) > 0)
			{
				ActionAgentHelper.SetLevelParam(aa, GetLevel(_sp));
			}
			
			SetCharacterType(aa, GetAI(_sp), GetSight(_sp), ml);
			
			if(_sp.spawnAnimName != string.Empty)
				aa.animation.Play(_sp.spawnAnimName);
			
			if(_sp.nameUI != string.Empty)
			{
				ActionAgentHelper.AttachName(aa.gameObject, References2D.Inst.refInGameUI.parentAttachedUI, _sp.nameUI, _sp.colorName, true);
			}
			
			if(_sp.timerUI > 0)
			{
				ActionAgentHelper.AttachTimer(aa.gameObject, References2D.Inst.refInGameUI.parentAttachedUI, _sp.timerUI, _sp.colorTimer, _sp.heightTimer);
			}
			
			aa.SetPassiveSkills();

			// Stats are recalculated after the level and passive skills are applied, and InitHP
			// runs last.
			Stat stat = aa._Stat as Stat;
			stat.UpdateParam();
			stat.InitHP();

			return aa;
		}
		
		private void CreateCreatures(ASpawnPoint _sp, int _index)
		{
			for(int i = 0; i < _sp.num; i ++)
			{
				// Fires once per slot, even when tableID is 0 and no creature is created.
				if(eventOnPrevSpawn != null)
					eventOnPrevSpawn(_sp, i);
				
				if(_sp.tableID == 0)	continue;
				
				ActionAgent aa = CreateCreature(_sp);
				Stat aaStat = aa._Stat as Stat;
				
				aaStat.eventOnChangeHP += OnChangeHP;
				aaStat.eventOnDie += OnDie;
				
				if(agroTarget != null)
				{
					ActionAgentContainer[] aacs = agroTarget.GetComponentsInChildren<ActionAgentContainer>();
					
					foreach(ActionAgentContainer aac in aacs)
					{
						aa.SetAggro(aac.gameObject, agroPoint);
					}
				}
				
				if(!detachHPGauge)
				{
					if(aa.collider != null)
					{
						ActionAgentHelper.AttachHPGauge(aa.gameObject);
					}
				}
				
				// Registered before the spawn events fire, so handlers see the creature counted in
				// NumCreatures.
				creatures.Add(aaStat, new CreatureInfo(aa.gameObject, _sp));
				
				if(!manualDirection)
				{
					// Unless manualDirection is set, each creature turns to face the player.
					aa.transform.forward = (References.Inst.pc.PlayerGameObject.transform.position - aa.transform.position).normalized;
				}

				if(globalEventOnSpawn != null)
				{
					globalEventOnSpawn(gameObject.name, GetSpawnPointIndex(_sp), aa.gameObject);
				}
				
				_sp.signalOnSpawn.Call();
				
				if(eventOnSpawn != null)
				{
					eventOnSpawn(aa);
				}	
			}
		}
		
		private IEnumerator CoroutineSpawn(ASpawnPoint _sp, int _index)
		{
			// Registered before any wait, so the point counts as pending through its whole delay
			// and spawn effect.
			waitSPs.Add(_sp);
			
			if(_sp.delay > 0)
			{
				yield return new WaitForSeconds(_sp.delay);
			}
			
			if(!_sp.disableSpawnEffect)
			{
				Util.InstantiateResource(Define.EffectPath.SpawnEffect, _sp.GetTransform().position, new Quaternion());
				yield return new WaitForSeconds(Define.Value.SpawnEffectDuration);
			}
			
			// With interval 2 and duration 5, the loop spawns three batches as time goes 3, 1, -1.
			// An interval of 0 spawns one batch.
			float time = _sp.duration;

			while(true)
			{			
				CreateCreatures(_sp, _index);
				
				if(_sp.interval > 0)
				{
					yield return new WaitForSeconds(_sp.interval);
				}else{
					break;
				}

				time -= _sp.interval;

				if(time <= 0)
				{
					break;
				}
			}
			
			waitSPs.Remove(_sp);
		}
		
		protected void StartSpawn()
		{
			// The cap compares against the creatures alive now; maxSpawn 0 means no cap.
			if(maxSpawn > 0 && creatures.Count > maxSpawn)
				return;
			
			int i = 0;
			foreach(ASpawnPoint sp in GetSpawnPoints())
			{
				StartCoroutine(CoroutineSpawn(sp, i ++));
			}
		}
		
		//=============================================================
		
		private IEnumerator CoroutineUpdateTimeTrigger()
		{
			yield return new WaitForSeconds(timeTrigger);
			signalOnTime.Call();
		}
		
		private void CheckTimeTrigger()
		{
			// A zero or negative timeTrigger disables signalOnTime.
			if(timeTrigger <= 0)	return;
			
			StartCoroutine(CoroutineUpdateTimeTrigger());
		}
		
		private void Go()
		{
			CheckTimeTrigger();
			OnStart();
		}

		private void Start()
		{
			Go();
			init = true;
		}
		
		private void OnEnable()
		{
			if(init)
				Go();
		}
		
		/// <summary>
		/// Returns the point at _index in GetSpawnPoints order; throws when the index is past the
		/// end.
		/// </summary>
		private ASpawnPoint GetSP(int _index)
		{
			int i = 0;
			foreach(ASpawnPoint each in GetSpawnPoints())
			{
				if(i == _index)
				{
					return each;
				}
				
				i ++;
			}
			
			throw new Exception();
		}
		
		//-------------------------------
		
		protected class CreatureInfo
		{
			public GameObject go;
			public ASpawnPoint sp;
			
			public CreatureInfo(GameObject _go, ASpawnPoint _sp)
			{
				go = _go;
				sp = _sp;
			}
		}
	}
}
