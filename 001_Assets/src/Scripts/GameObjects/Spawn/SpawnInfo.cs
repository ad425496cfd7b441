/*
 * Spawns creatures for one stage group at this object's child spawn points, then tracks their
 * deaths and fires the configured events. Start fires the activation events, waits, and runs
 * StartSpawn. StartSpawn pairs each stage-level row with a child transform and runs one coroutine
 * per row. Each coroutine repeatedly plays an effect and calls the instance CreateCreature, which
 * sets up level, AI, HP and a death hook. OnDied defers to OnCheckDied, which updates the shared
 * counters (remainder, deathCount, spawnCount, numEnt, richIndex) and, once nothing is left to
 * spawn and every creature has died, releases the corpses and fires funcOnAllDied. The static
 * CreateCreature overloads build creatures that no SpawnInfo tracks.
 */
using UnityEngine;
using System.Collections;
using AdvancedInspector;
using Fensanix;
using Fensanix.Action;
using static Fensanix.ANewGDR;
using static Fensanix.ABDR;
//using Fensanix.Shortcuts;

namespace Torvaria
{
[AdvancedInspector]
public class SpawnInfo : ASpawnerInterface
{
		/// <summary>
		/// Its func entries fire only when the running death count equals count exactly; for
		/// example, count 3 fires on the third death and never again.
		/// </summary>
		[System.Serializable]
		[AdvancedInspector]
		public class DeathEvent {
				public int count;
				[CreateDerived]
				public	ATemplateBaseEvent[] func;
		}

		[System.Serializable]
		[AdvancedInspector]
		public class CreatureEvent
		{
				[System.Serializable]
				[AdvancedInspector]
				public class Info {
						[Tooltip("스폰포인트(캐릭터 구분자로 사용)")]
						public Transform spawnPoint;
						[CreateDerived]
						public ATemplateBaseEvent func;
				}

				[Tooltip("스폰포인트에 캐릭터가 생성됐을 때 이벤트")]
				public Info[] funcOnSpawn;

				[Tooltip("스폰포인트에서 생성된 캐릭터가 죽었을 때 이벤트")]
				public Info[] funcOnDie;

				/// <summary>
				/// Calls every entry whose spawnPoint is null, which matches any point, or equals
				/// _sp, skipping entries without a func. For deaths, _sp is the dying agent's
				/// parent transform.
				/// </summary>
				public static void CheckCall(Transform _sp, Info[] _funcInfos) {
						if (_funcInfos == null) return;

						foreach (Info item in _funcInfos) {
								if (item.spawnPoint != null && _sp != item.spawnPoint) continue;
								if (item.func == null) continue;

								item.func.Call();
						}
				}
		}

		/// <summary>
		/// When this is null, the default spawn effect resource is used.
		/// </summary>
		public GameObject customSpawnEffect;

		public override event Util.BaseDelegateParams eventOnSpawn;

		/// <summary>
		/// 0 means the current stage: References.CurrentStageID when gamer data exists, otherwise
		/// SceneInfo's.
		/// </summary>
		[Tooltip("StageLevelTable의 Stage ID를 지정합니다.\n지정하지 않으면 Rule에 의해서 설정.")]
		public int stageID;
		/// <summary>
		/// When empty, the GameObject name is used as the group.
		/// </summary>
		[Tooltip("StageLevelTable의 Group ID를 지정합니다.\n지정하지 않으면 Rule에 의해서 설정.")]
		public string groupID = string.Empty;
		/// <summary>
		/// Counted after funcOnActivated fires and before the tables are read.
		/// </summary>
		[Tooltip("Spawn 지연시간")]
		public float delay;
		/// <summary>
		/// When false, InitAgent turns each creature toward the player. When true, that step is
		/// skipped.
		/// </summary>
		[Tooltip("스폰시, 스폰포인트의 방향으로 캐릭터를 회전시킨다.")]
		public bool manualDirection;
		[Tooltip("활성화시 이벤트")]
		[CreateDerived]
		public ATemplateBaseEvent[] funcOnActivated;
		[CreateDerived]
		[Tooltip("스폰된 모든 캐릭이 죽었을 때 이벤트\n주의:repeat가 남이있는 경우 호출되지 않는다.")]
		public ATemplateBaseEvent[] funcOnAllDied;
		[Tooltip("스폰된 캐릭이 특정 카운트 만큼 죽었을 때 이벤트")]
		public DeathEvent[] funcOnDeath;

		[Tooltip("스폰된 캐릭터에 대한 이벤트")]
		public CreatureEvent creatureEvent;

		/// <summary>
		/// Live list used by OnAppearFirstTarget and PauseAI. ReleaseAll, KillThemAll and
		/// ClearCreatures empty it.
		/// </summary>
		public ArrayList Creatures { get { return creatures; } }
		private ArrayList creatures = new ArrayList();

		/// <summary>
		/// Death ordinal (0 = first death) whose creature plays the coin effect.
		/// </summary>
		private int richIndex;
		private int numEnt;
		/// <summary>
		/// Each row coroutine adds its row's repeat at start and subtracts it at end. Above zero
		/// means a row is still spawning, which blocks funcOnAllDied.
		/// </summary>
		private int remainder; // 실행 가능한 횟수.
		private int deathCount;
		private int spawnCount;

		private void CheckCall(ATemplateBaseEvent[] _events) {
				if (_events == null) return;

				foreach (var ev in _events) {
						if (ev == null) continue;
						ev.Call();
				}
		}

		/// <summary>
		/// Adds no gauge without a collider. A null row or a non-boss row gets the normal gauge,
		/// and a boss value above 0 gets the field boss gauge.
		/// </summary>
		static private void InitHP( ActionAgent _agent, Fensanix.ANewGDR.AData _ltd ) {
			if( _agent.collider == null ) return;

			if( _ltd == null ){
				ActionAgentHelper.AttachHPGauge( _agent.gameObject );
				return;
			}

			if( _ltd.GetValueInt( StageLevelTableKey.boss ) > 0 ){
				ActionAgentHelper.AttachHPGauge( _agent.gameObject, References2D.Inst.refInGameUI.parentAttachedUI, true, Define.UIPath.FieldBossHP );
			}
			else {
				ActionAgentHelper.AttachHPGauge( _agent.gameObject );
			}
		}

		/// <summary>
		/// Activation events fire in the first frame; spawning waits for delay.
		/// </summary>
		private IEnumerator Start()
		{
				CheckCall(funcOnActivated);

				if (delay > 0f)
						yield return new WaitForSeconds(delay);

				StartSpawn();
		}

		/// <summary>
		/// Returns each distinct char_id in row order, or an empty list when there are no tables.
		/// </summary>
		public ArrayList GetTableIDs() {
				ArrayList ids = new ArrayList();
				ArrayList tables = GetStageLevelTables();

				if (tables != null) {
						for (int i = 0; i < tables.Count; ++i) {
								AData ltd = GameDataRepository.CheckStageLevelTable(i, tables[i] as AData);
								int id = ltd.GetValueInt(StageLevelTableKey.char_id);
								if(ids.Contains(id)) continue;

								ids.Add(id);
						}
				}

				return ids;
		}

		private ArrayList GetStageLevelTables() {
				int sid = stageID;
				if (sid == 0) {
						// 멀티라운지 입구에 대한 처리.
						if (References._GamerData != null)
								sid = References.CurrentStageID;
						else
								sid = SceneInfo.Inst.CurrentStageID;
				}

				string gid = groupID;
				if (gid == string.Empty) gid = base.name;

				ArrayList tables = GameDataRepository.GetStageLevelTables(sid, gid);
				return tables;
		}

		private void StartSpawn() {
				ArrayList tables = GetStageLevelTables();

				// Each row needs its own child to spawn at.
				Util.CheckCondition(tables.Count <= transform.childCount);
				Transform[] sortedSP = new Transform[transform.childCount];
				for (int i = 0; i < transform.childCount; ++i ) {
						sortedSP[i] = transform.GetChild(i);
				}

				// Row i spawns at the i-th child by name. For example, children "B" and "A" put
				// row 0 at "A", and "SP10" sorts before "SP2".
				System.Array.Sort(sortedSP, delegate(Transform x, Transform y) {
						return x.name.CompareTo(y.name);
				});

				numEnt = tables.Count;
				// With one row or none, richIndex keeps its value of 0.
				if (numEnt > 1) {
						richIndex = Random.Range(0, numEnt-1);
				}

				// One parallel coroutine per row.
				for (int i = 0; i < tables.Count; ++i) {
						StartCoroutine(StartSpawn(GameDataRepository.CheckStageLevelTable(i, tables[i] as AData), sortedSP[i]));
				}
		}

		private IEnumerator StartSpawn(AData _td, Transform _parent) {
				float delay = _td.GetValueSingle(StageLevelTableKey.delay);
				if (delay > 0f) {
						yield return new WaitForSeconds(delay);
				}

				int count = 0;
				int max = _td.GetValueInt(StageLevelTableKey.max_spawn);
				// A max_spawn of 0 means no cap.
				if (max == 0) max = int.MaxValue;

				float interval = _td.GetValueSingle(StageLevelTableKey.interval);

				int r = _td.GetValueInt(StageLevelTableKey.repeat);
				this.remainder += r;

				int cid = _td.GetValueInt(StageLevelTableKey.char_id);
				AData ctd = GameDataRepository.Inst.GetCharacterTableData(cid);

				// Pause is polled every 0.1 s, both before the effect and before the creature
				// appears.
				while (this.enabled) {
						while(InfoAgent.IsPause) yield return new WaitForSeconds(0.1f);

						if (customSpawnEffect == null) {
								Util.InstantiateResource(Define.EffectPath.SpawnEffect, _parent.position, new Quaternion());
						}
						else {
								Util.InstantiatePrefab(customSpawnEffect, _parent.position, new Quaternion());
						}

						yield return new WaitForSeconds(Define.Value.SpawnEffectDuration);
						while(InfoAgent.IsPause) yield return new WaitForSeconds(0.1f);

						CreateCreature(_td, ctd, _parent);

						count++;
						// Stops when the repeat count runs out or max is reached. For example,
						// repeat 3 with max 2 spawns 2; repeat 0 or 1 spawns 1.
						if (--r <= 0) break;
						if (count >= max) break;
						if( interval > 0f ) yield return new WaitForSeconds(interval);
				}

				// Subtracts the row's original repeat, not the decremented r, so this undoes the
				// earlier addition.
				this.remainder -= _td.GetValueInt(StageLevelTableKey.repeat);
		}


		/// <summary>
		/// A nonzero level goes through LevelTable.GetLevelAdjust. A level of 0 uses the stage's
		/// suggest_level, falling back to References.CurrentStageID when _stageID is 0, and returns
		/// 0 if both are 0; InitAgent then skips level params.
		/// </summary>
		private int GetLevel( ActionAgent _agent, int _level, int _stageID ){
			int lev = _level;

			if( lev == 0 ){
				int sid = _stageID;
				if( sid == 0 ){
					sid = References.CurrentStageID;
					if( sid == 0 ) return 0;
				}
				AData std = GameDataRepository.Inst.GetStageTableData( sid );
				lev = std.GetValueInt( StageTableKey.suggest_level );
			}
			else {
				lev = LevelTable.GetLevelAdjust( _level );
			}

			return lev;
		}

	/// <summary>
	/// The row's sight_range wins when above 0; otherwise the character's is used.
	/// </summary>
	private float GetSight( ActionAgent _agent, AData _ltd ){
		float sight = _ltd.GetValueSingle( StageLevelTableKey.sight_range );
		if( sight > 0f ) return sight;
		return _agent.TableData.GetValueSingle( CharacterTableKey.sight_range );
	}

	/// <summary>
	/// 0 means no limit. Otherwise the limit is anchored at the agent's position at creation.
	/// </summary>
	private AIController.MoveLimit GetMoveLimit( ActionAgent _agent, AData _ltd ){
		float limit = _ltd.GetValueSingle( StageLevelTableKey.move_limit );
		if( limit == 0f ) return null;
	
		return new AIController.MoveLimit( _agent.transform.position, limit );
	}

	/// <summary>
	/// Uses the row's ai, else the character's. A result of 0 returns null, so InitAgent adds no
	/// AI.
	/// </summary>
	private AData GetAITable( ActionAgent _agent, AData _ltd ){
		int a_id = _ltd.GetValueInt( StageLevelTableKey.ai );
		if( a_id == 0 ){
			a_id = _agent.TableData.GetValueInt( CharacterTableKey.ai );
		}

		if(a_id == 0 ) return null;

		return GameDataRepository.Inst.GetMonsterAITableData(a_id);
	}

	/// <summary>
	/// NPC and PC types get a HeroAIController set alone; others get an AIController. Agents on an
	/// enemy layer target the ally mask, and all others target the enemy mask.
	/// </summary>
	static private void SetAI( ActionAgent _agent, AData _aiTable, Fensanix.Util.BaseDelegateParams _firstTargetEvent, float _sightRange, AIController.MoveLimit _ml, float _aiDelay ){
		AIController ai = null;
		if( CharacterTable.GetCharacterType( _agent.TableData ) == CharacterType.NPC || CharacterTable.GetCharacterType( _agent.TableData ) == CharacterType.PC ){
			HeroAIController hai = _agent.gameObject.AddComponent<HeroAIController>();
			hai.alone = true;
			ai = hai;
		}
		else {
			ai = _agent.gameObject.AddComponent<AIController>();
		}


		if( _firstTargetEvent != null ){
			ai.eventOnFirstTarget += _firstTargetEvent;
		}

		LayerMask lm;
		if( Identifier.Instance.IsEnemy( _agent.gameObject.layer ) ){
			lm = Identifier.Instance.GetAllyLayerMask();
		}
		else {
			lm = Identifier.Instance.GetEnemyLayerMask();
		}

		ai.Init( _agent, _aiTable, lm, _sightRange, _ml, _aiDelay );
	}

	/// <summary>
	/// Raised when one creature's AI first finds a target. Gives every untargeted creature with an
	/// AIController a random agent found near that target as a forced action.
	/// </summary>
	private void OnAppearFirstTarget( object[] _params ){
		ActionAgent srcAgent = _params[0] as ActionAgent;

		// 20m 이내의 몬스터 검색.
		ArrayList searched = Utility.SearchTargets( srcAgent.Target.transform.position, 20f, srcAgent.ActionTargetLayerMask );
		if( searched.Count == 0 ) return;

		foreach( ActionAgent item in creatures ){
			if( item.Target != null ) continue;

			ArrayList action_info = new ArrayList();
			action_info.Add( (searched[Random.Range( 0, searched.Count )] as ActionAgent).gameObject );

			AIController itemAI = item.GetComponent<AIController>();
			if( itemAI == null ) continue;
			itemAI.ForceNewAction( action_info );
		}
	}

	/// <summary>
	/// Shortcut overloads take AI and sight from the character table, with no first-target handler,
	/// no move limit and 0 AI delay.
	/// </summary>
	static private void InitAgent( ActionAgent _agent, int _level, Fensanix.Util.BaseDelegateParams _deathEvent ){
		AData aid = GameDataRepository.Inst.GetMonsterAITableData( _agent.TableData.GetValueInt( CharacterTableKey.ai ) );
		float sightRange = _agent.TableData.GetValueSingle( CharacterTableKey.sight_range );

		InitAgent( _agent, _level, 0f, false, _deathEvent, aid, null, sightRange, null, 0f );
	}

	static private void InitAgent( ActionAgent _agent, int _level, float _hpRate, Fensanix.Util.BaseDelegateParams _deathEvent ){
		InitAgent( _agent, _level, _hpRate, false, _deathEvent );
	}

	static private void InitAgent( ActionAgent _agent, int _level, float _hpRate, bool _manualDirection, Fensanix.Util.BaseDelegateParams _deathEvent ){
		AData aid = GameDataRepository.Inst.GetMonsterAITableData( _agent.TableData.GetValueInt( CharacterTableKey.ai ) );
		float sightRange = _agent.TableData.GetValueSingle( CharacterTableKey.sight_range );

		InitAgent( _agent, _level, _hpRate, _manualDirection, _deathEvent, aid, null, sightRange, null, 0f );
	}

	/// <summary>
	/// HP is set after base stats, level, AI, passives and UpdateParam, so HPMax reflects them. An
	/// _hpRate of 0 or 1 gives full HP; 0.5 with HPMax 1000 gives 500.
	/// </summary>
	static private void InitAgent( ActionAgent _agent, int _level, float _hpRate, bool _manualDirection, Fensanix.Util.BaseDelegateParams _deathEvent
		, AData _aiTable, Fensanix.Util.BaseDelegateParams _firstTargetEvent, float _sightRange, AIController.MoveLimit _ml, float _aiDelay ){

		NavMeshAgent nma = _agent.gameObject.GetComponent<NavMeshAgent>();
		if( nma != null ){
			nma.enabled = true;
		}

		ActionAgentHelper.SetBaseStat( _agent );
		if( _level > 0 ) ActionAgentHelper.SetLevelParam( _agent, _level );

		if( _aiTable != null ){
			SetAI( _agent, _aiTable, _firstTargetEvent, _sightRange, _ml, _aiDelay );
		}

		_agent.SetPassiveSkills();

		Stat stat = _agent._Stat as Stat;
		stat.UpdateParam();

		if( _hpRate > 0f && _hpRate != 1f ){
			stat.InitHP( _agent._Stat.HPMax * _hpRate );
		}
		else {
			stat.InitHP();
		}

		if( !_manualDirection ){
			_agent.transform.forward = (References.Inst.pc.PlayerGameObject.transform.position - _agent.transform.position).normalized;
		}

		// hardmode 설정.
		if( Define.Value.IsHardMode() ){
			_agent.SetAbilities( new EffectData( _agent, null, GameDataRepository.Inst.GetSkillEffectTableData( Define.Value.SetEffect_HardMode ), null ) );
		}
		else if( Define.Value.IsGuildMode() ) {
				_agent.SetAbilities( new EffectData( _agent, null, GameDataRepository.Inst.GetSkillEffectTableData(Define.Value.SetEffect_GuildMode), null));
		}

		if( Identifier.Instance.IsEnemy( _agent.gameObject.layer ) ){
			GlobalEffect.SetEffectsForEnemy( _agent );
		}

		if( _deathEvent != null ){
			stat.eventOnDie += _deathEvent;
		}
	}

		/// <summary>
		/// Static death handler for callers outside this class; it sends the dead agent's object to
		/// the mortuary.
		/// </summary>
		public static void OnDieToAddCorpse(object[] _params) {
				Stat stat = _params[0] as Stat;
				AActionAgent agent = stat.Agent;
				ReleaseAgent(agent.gameObject);
		}

		public static void ReleaseAgent(GameObject _go) {
				_go.GetComponent<ABaseObjSetup>().DestroyShadow();
				References.Inst.mortuary.AddCorpse(_go);
		}

		/// <summary>
		/// Runs one frame after the death event, via OnDied.
		/// </summary>
		private void OnCheckDied(object[] _params) {
				if (this == null) return;   // the level left (a death in the frame before the scene changed)
				Stat stat = _params[0] as Stat;
				ActionAgent agent = stat.Agent;

				// Ignores the event if the agent has HP again by now.
				if (agent._Stat.HP > 0) return;

				agent.Motor.SetActive(false);
				CreatureEvent.CheckCall(agent.transform.parent, this.creatureEvent.funcOnDie);

				// Compares before the increment, so a richIndex of 0 means the first death.
				if (deathCount == richIndex) {
					References2D.Inst.battleCoinUI.PlayCoinFX( agent );
				}

				++deathCount;
				if (funcOnDeath != null) {
						foreach (var _de in funcOnDeath) {
								if (deathCount != _de.count) continue;

								CheckCall(_de.func);
						}
				}

				// Needs no pending repeats and at least as many deaths as both rows and spawns.
				// For example, 2 rows with repeat 3 and 0 give numEnt 2 and spawnCount 4, so 4
				// deaths are needed.
				if (remainder > 0) return;
				if (deathCount < numEnt || deathCount < spawnCount) return;
				ReleaseAll();
				CheckCall(funcOnAllDied);
		}

		private void ReleaseAll() {
				foreach (AActionAgent agent in creatures) {
						ReleaseAgent(agent.gameObject);
				}

				creatures.Clear();
		}

		/// <summary>
		/// Deferred to the next frame through MonoBehaviourFunctions.
		/// </summary>
		private void OnDied(object[] _params) {
				MonoBehaviourFunctions.Inst.CallFuncOnNextFrame(OnCheckDied, _params);
		}

		/// <summary>
		/// These static overloads use full HP when the rate is 0 and always the normal gauge. They
		/// add nothing to any creatures list and fire no spawn events.
		/// </summary>
		public static ActionAgent CreateCreature(int _tableID, int _level, Util.BaseDelegateParams _deathEvent, Transform _parent) {
				return CreateCreature(_tableID, _level, 0f, _deathEvent, _parent);
		}

		public static ActionAgent CreateCreature(int _tableID, int _level, float _hpRate, Util.BaseDelegateParams _deathEvent, Transform _parent) {
				return CreateCreature( GameDataRepository.Inst.GetCharacterTableData( _tableID ), _level, _hpRate, false, _deathEvent, _parent );
		}

		public static ActionAgent CreateCreature(int _tableID, int _level, float _hpRate, bool _manualDirection, Util.BaseDelegateParams _deathEvent, Transform _parent) {
				return CreateCreature(GameDataRepository.Inst.GetCharacterTableData(_tableID), _level, _hpRate, _manualDirection, _deathEvent, _parent);
		}

		public static ActionAgent CreateCreature(AData _td, int _level, Util.BaseDelegateParams _deathEvent, Transform _parent) {
				return CreateCreature(_td, _level, 0f, false, _deathEvent, _parent);
		}

		public static ActionAgent CreateCreature(AData _td, int _level, float _hpRate, bool _manualDirection, Util.BaseDelegateParams _deathEvent, Transform _parent) {
				ActionAgent agent = ActionAgentHelper.Create(_td, _parent);
				InitAgent(agent, _level, _hpRate, _manualDirection, _deathEvent);
				InitHP( agent, null );

				return agent;
		}

		/// <summary>
		/// Counts the creature before init, builds it from the row values, then fires eventOnSpawn
		/// with the agent and this spawn point's funcOnSpawn.
		/// </summary>
		private ActionAgent CreateCreature(AData _ltd, AData _ctd, Transform _parent) {
				ActionAgent agent = null;
				creatures.Add(agent = ActionAgentHelper.Create(_ctd, _parent));
				++spawnCount;

				InitAgent( agent, GetLevel( agent, _ltd.GetValueInt( StageLevelTableKey.level ), stageID), _ltd.GetValueSingle( StageLevelTableKey.hp_rate ), manualDirection, OnDied,
					GetAITable( agent, _ltd ), OnAppearFirstTarget, GetSight( agent, _ltd ), GetMoveLimit( agent, _ltd ), _ltd.GetValueSingle( StageLevelTableKey.ai_delay ) );
				InitHP( agent, _ltd );

				if (eventOnSpawn != null) eventOnSpawn(new object[] { agent });
				CreatureEvent.CheckCall(_parent, this.creatureEvent.funcOnSpawn);

				return agent;
		}

		/// <summary>
		/// Stops the row coroutines, then makes every still-active tracked creature instantly
		/// fatal. Missing or inactive ones are skipped.
		/// </summary>
		public void KillThemAll() {
				StopAllCoroutines();

				ArrayList tmp = new ArrayList(this.creatures);
				foreach (ActionAgent agent in tmp) {
						if (agent.gameObject == null) continue;
						if (!agent.gameObject.activeInHierarchy) continue;

						agent._Stat.SetInstantlyFatal();
				}

				creatures.Clear();
		}

		/// <summary>
		/// Forgets the creatures without affecting them.
		/// </summary>
		public void ClearCreatures()
		{
				creatures.Clear();
		}

		public void PauseAI(bool _pause)
		{
				foreach (ActionAgent agent in creatures)
				{
						agent.PauseAI(_pause);
				}
		}

		/// <summary>
		/// Returns [character row, level row] and requires char_id &gt; 0.
		/// </summary>
		static private object[] GetCharacterLevelTable( int _stageID, int _index, AData _td ){
			AData ltd = GameDataRepository.CheckStageLevelTable( _index, _td );
			int char_id = ltd.GetValueInt( StageLevelTableKey.char_id );
			Util.CheckCondition( char_id > 0 );
			return new object[]{ GameDataRepository.Inst.GetCharacterTableData( char_id ), ltd };
		}

		static private int GetBossValue( TableData _td ){
			if( _td == null ) return 0;
			return _td.GetValueInt( StageLevelTableKey.boss );
		}

		/// <summary>
		/// Returns { ArrayList of character ids, bool hasBoss }. Types other than MOB and BOSS and
		/// "Dummy" icons are skipped, and ids and icons are deduplicated.
		/// </summary>
		public static object[] GetMobTableIDsByIcon(int _stageID)
		{
				int bossID = 0; // 보스 캐릭터 ID;

				ArrayList tableIDs = new ArrayList();
				ArrayList prefabNames = new ArrayList();

				// IDs 3001–9999 read a character list directly; bossID stays 0 there.
				if (_stageID > 3000 && _stageID < 10000)
				{
						ArrayList list = GameDataRepository.Inst.GetOnceStageCharacterList( _stageID );
						foreach (AData ctd in list)
						{
								int tableID = ctd.GetValueInt(CharacterTableKey.id);

								switch (CharacterTable.GetCharacterType(ctd))
								{
										case CharacterType.MOB:
										case CharacterType.BOSS:
												if( ctd.GetValue(CharacterTableKey.character_icon) == "Dummy" ) continue;

												if( tableIDs.Contains( tableID ) ) continue;

												string prefabName = ctd.GetValue(CharacterTableKey.character_icon);
												if (prefabNames.Contains(prefabName)) continue;

												tableIDs.Add(tableID);
												prefabNames.Add(prefabName);
												break;
								}
						}
				}
				else
				{
						// No tables gives an empty list and false.
						ArrayList tableDatas = GameDataRepository.GetStageLevelTables(_stageID);
					if( tableDatas == null ){
						return new object[]{ new ArrayList(), false };
					}
						foreach (ArrayList list in tableDatas)
						{
								for (int i = 0; i < list.Count; i++)
								{
										object[] param = GetCharacterLevelTable(_stageID, i, list[i] as AData);

										AData ctd = param[0] as AData;
										int tableID = ctd.GetValueInt(CharacterTableKey.id);

										switch (CharacterTable.GetCharacterType(ctd))
										{
												case CharacterType.MOB:
												case CharacterType.BOSS:
														break;

												default:
														continue;
										}

										if (ctd.GetValue(CharacterTableKey.character_icon) == "Dummy") continue;
										// The boss skips icon dedupe and is removed so it can be
										// re-added last. For example, ids [7,5] with boss 7 end as
										// [5,7].
										if( GetBossValue( param[1] as TableData ) > 0 ){
												Util.CheckCondition(bossID == 0, "Multiple boss-set, Stage ID: " + _stageID );

												// 보스는 다시 등록.
												if( tableIDs.Contains( tableID ) ) {
														tableIDs.Remove( tableID );
												}

												bossID = tableID;
										}
										else {
												if (tableIDs.Contains(tableID)) continue;

												string prefabName = ctd.GetValue(CharacterTableKey.character_icon);
												if (prefabNames.Contains(prefabName)) continue;

												tableIDs.Add(tableID);
												prefabNames.Add(prefabName);
										}
								}
						}
				}

				if (bossID > 0)	tableIDs.Add(bossID);

				return new object[] { tableIDs, (bossID > 0) };
		}

}
}
