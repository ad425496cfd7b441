//using SerializedData;
using System;
using UnityEngine;
using System.Collections;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	/// <summary>
	/// Static helper that loads, instantiates, registers, pauses and sets up ActionAgents, and runs
	/// the doppelganger and strand mechanics. Its registry and mechanic tables are static, so every
	/// caller in a stage shares them, and InitManagement must run first to create them.
	/// </summary>
	public static class ActionAgentHelper
	{
		//////////////////////////////////////////////////////////////////////////
		// pause all actionAgent
		//////////////////////////////////////////////////////////////////////////
		private static bool pause = false;	// Pause state
		/// <summary>
		/// Clears only the stored flag. Agents that are already paused stay paused until Pause or
		/// PauseAgents(false, ...) runs for them. The flag decides whether Create pauses agents it
		/// registers later.
		/// </summary>
		public static void ReleasePause()
		{
			ActionAgentHelper.pause = false;
		}
		/// <summary>
		/// While true, IsEnemy returns false for every GameObject, whatever its layer.
		/// </summary>
		public static bool NoEnemy = false;

		// Container :: ActionAgents
		static Hashtable actionAgents = null;
		/// <summary>
		/// Handler for Stat.globalEventOnDie. _params[0] is taken as the dying Stat, and its
		/// GameObject is dropped from the registry so PauseAgents no longer visits it. Removing a
		/// key that is not present does nothing.
		/// </summary>
		public static void OnDie(object[] _params)
		{
			ActionAgentHelper.actionAgents.Remove((_params[0] as Stat)._GameObject);
		}
		/// <summary>
		/// Resets every static table and counter for a new run. The -= before += keeps OnDie
		/// subscribed exactly once, even when this is called for every stage.
		/// </summary>
		public static void InitManagement()
		{
			// Actually, This Initialization should be executed in before Running a stage.
			//  * If not so, the pausing mechanism would be collapsed.
			ActionAgentHelper.actionAgents = new Hashtable();

            // Doppelganger Init.
            doppelgangers = new Hashtable();
            // Effect ID 0 means doppelganger deaths trigger no party effect (see OnDoppelgangerDie
            // and CreateDoppelganger).
            globalDoppelgangerEffectID = 0;
            globalDoppelgangerFX = null;

            // Strand Init.
            strandOwner = null;
            // strandReminder counts strands still to be spawned by CouroutineStrand.
            // OnDestroyStrand kills strandOwner only once this counter and the strands table are
            // both empty.
            strandReminder = 0;
            strands = new Hashtable();

			// Death event observing.
			Stat.globalEventOnDie -= ActionAgentHelper.OnDie;
			Stat.globalEventOnDie += ActionAgentHelper.OnDie;
		}

		/// <summary>
		/// Pause / Unpause specific ActionAgent.
		/// </summary>
		public static void Pause(GameObject _go, bool _pause)
		{
			// ActionAgent.Get resolves the agent component from the GameObject, and the overload
			// below does the work.
			ActionAgentHelper.Pause(ActionAgent.Get(_go), _pause);
		}

		/// <summary>
		/// Set pause state.
		/// </summary>
		public static void Pause(ActionAgent _agent, bool _pause)
		{
			// Set enabled AIController.
			AIController ai = _agent.gameObject.GetComponent<AIController>();
			// The null check lets agents that have no AIController (only Spawn<T> adds one here)
			// be paused as well.
			if (ai != null)
				ai.enabled = !_pause;

			// Anim pausing.
			// ActionAgent works only on _SkillAnim dependent on its WrapMode.
			// So, using animation.enabled or GlobalObjectSpeed doesn't affect on it.
			_agent.animation.SetActive(!_pause);

            // Set disabled motor.
			_agent.Motor.SetDisabled(_pause);
		}

		/// <summary>
		/// Hashtable.Add throws on a key that is already present. Agents built by Create already
		/// register themselves when the registry exists, so adding them again here fails.
		/// </summary>
		public static void AddAgent(GameObject _go, bool _add)
		{
			if (_add)
				ActionAgentHelper.actionAgents.Add(_go, ActionAgent.Get(_go));
			else
				ActionAgentHelper.actionAgents.Remove(_go);
		}

		/// <summary>
		/// Pauses or resumes every registered agent that is not excluded and returns how many it
		/// changed. For example, 5 registered agents with 2 excluded GameObjects gives 3. If
		/// InitManagement has not run, it returns 0 and leaves the global flag unchanged.
		/// </summary>
		public static int PauseAgents(bool _pause, ArrayList _exclusions)
		{
			if (ActionAgentHelper.actionAgents == null)
				return 0;

			// The Exclusions check delegate.
			Fensanix.Util.CheckerDelegateParams check_isExclusions;
			// Exclusions are matched against the registry keys, which are GameObjects, using
			// ArrayList.Contains.
			if (_exclusions != null && _exclusions.Count > 0)
			{
				// The predicate returns true when an agent should be processed and false when it
				// should be skipped.
				check_isExclusions = delegate(object[] args)
				{
					if (_exclusions.Contains(args[0]))
						return false;
					else
						return true;
				};
			}
			else
				check_isExclusions = delegate(object[] args)
				{
					return true; ;
				};

            int _ret = 0;
			foreach (DictionaryEntry entry in actionAgents)
			{
				// entry.Key arrives in the predicate as args[0].
				if (false == check_isExclusions(entry.Key))
					continue;

				ActionAgent agent = entry.Value as ActionAgent;

				// Checks that the registered agent's GameObject still exists before touching its
				// components.
				Fensanix.Util.CheckCondition(agent.gameObject != null);

				ActionAgentHelper.Pause(agent, _pause);
                _ret++;
			}

			// The flag is stored even when some agents were excluded, so it reflects only the most
			// recent call. Create then uses it for new agents.
			ActionAgentHelper.pause = _pause;
            return _ret;
		}

		//////////////////////////////////////////////////////////////////////////
		// BaseData setup
		//////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Set layer for input-masking.
		/// </summary>
		public static void SetLayerMask(GameObject _dest, AData _td)
		{
			// Hero, Guardian and NPC go to the ally layer, and MOB and BOSS go to the enemy layer.
			// Any other character type throws, so a new type must be added to one of these groups.
			CharacterType charType = CharacterTable.GetCharacterType(_td);
			switch (charType)
			{
				case CharacterType.Hero:
				case CharacterType.Guardian:
				case CharacterType.NPC:
					_dest.layer = Identifier.Instance.GetAllyLayerIndex();
					break;
				case CharacterType.MOB:
				case CharacterType.BOSS:
					_dest.layer = Identifier.Instance.GetEnemyLayerIndex();
					break;
				default:
					throw new System.Exception();
			}
		}

		public static bool IsMob(AData _td)
		{
			return CharacterTable.GetCharacterType(_td) == CharacterType.MOB;
		}

		/// <summary>
		/// Enemy status depends only on the object's current layer, such as the one set by
		/// SetLayerMask.
		/// </summary>
		public static bool IsEnemy(GameObject _go)
		{
            if (ActionAgentHelper.NoEnemy)
                return false;

			return Identifier.Instance.IsEnemy(_go.layer);
		}

		//////////////////////////////////////////////////////////////////////////
		// Step1. Load Resource (Creation)
		//////////////////////////////////////////////////////////////////////////		

		public static string GetPrefabPath(int _tableID)
		{
			AData td = GameDataRepository.Inst.GetCharacterTableData(_tableID);
            Fensanix.Util.CheckCondition(td != null, "Invalid character id: " + _tableID);
			return ActionAgentHelper.GetPrefabPath(td);
		}

		public static string GetPrefabPath(AData _td)
		{
			// Joins two table columns with a slash. For example, reference_path "Chars/Mob" and
			// prefab_name "Slime" give "Chars/Mob/Slime".
			return (_td.GetValue(CharacterTableKey.reference_path) + "/" + _td.GetValue(CharacterTableKey.prefab_name));
		}

		public static GameObject GetPrefab(int _tableID)
		{
			AData td = GameDataRepository.Inst.GetCharacterTableData(_tableID);
			Fensanix.Util.CheckCondition(td != null, "Invalid Table ID: " + _tableID);
			return ActionAgentHelper.GetPrefab(td);
		}

		public static GameObject GetPrefab(AData _td)
		{
			string prefabPath = GetPrefabPath(_td);
			// The NavMeshAgent is disabled on the loaded object, so instances made from it start
			// with navigation off. Spawn turns it back on after stats are set.
			GameObject prefab = ResourcesLoader.Load<GameObject>(prefabPath);

            // NavMeshAgent disable.
			NavMeshAgent nma = prefab.GetComponent<NavMeshAgent>();
			if (nma != null)
				nma.enabled = false;

			return prefab;
		}

        // for Preview
        public static GameObject GetPrefabUnLoad(int _tableID)
        {
            // Performs the same lookup and load as GetPrefab(int).
            AData td = GameDataRepository.Inst.GetCharacterTableData(_tableID);
            Fensanix.Util.CheckCondition(td != null, "Invalid Table ID: " + _tableID);
            return ActionAgentHelper.GetPrefab(td);
        }

		//////////////////////////////////////////////////////////////////////////
		// Step2. Set parameter by Level
		//////////////////////////////////////////////////////////////////////////

		public static void SetBaseStat(ActionAgent _agent)
		{
			// The base parameter row is keyed by the character table id.
			AData tdBaseParam = GameDataRepository.Inst.GetBaseParamTableData(_agent.TableData.GetValueInt(CharacterTableKey.id));
			ActionAgentHelper.SetBaseStat(tdBaseParam, _agent._Stat as Stat);
		}

		public static void SetBaseStat(int _tableID, Stat _dest)
		{
			AData tdBaseParam = GameDataRepository.Inst.GetBaseParamTableData(_tableID);
            ActionAgentHelper.SetBaseStat(tdBaseParam, _dest);
		}

		public static void SetBaseStat(AData _tdBaseParam, Stat _dest)
		{
			// Stat.GetParameters converts a table row into the parameter array used by all the
			// Set/Add parameter calls in this class.
			float[] param = Stat.GetParameters(_tdBaseParam);
			Stat stat = _dest as Stat;
			stat.SetBaseParameter(param);
		}

		public static void SetBaseGradeStat(ActionAgent _agent)
		{
			// Grades of 1 or lower add nothing. Higher grades add the level-param row for grade ×
			// GradeCorrectLV on top of the base stats; for example, if GradeCorrectLV were 10,
			// grade 3 would add the row for level 30. This reads _agent._Servant, which Spawn sets
			// through SetServant before calling this.
			if (_agent._Servant.grade <= 1)
				return;

            AData tdLevelParam = LevelTable.GetLevelParamTable(_agent.TableData, _agent._Servant.grade * Define.Value.GradeCorrectLV);
            float[] param = Stat.GetParameters(tdLevelParam);
			(_agent._Stat as Stat).AddBaseParameter(param);
		}

		//──────────────────────────────────────
		// Set Level Param
		//──────────────────────────────────────
		public static void SetLevelParam(ActionAgent _agent, int _lv)
		{
			// Resolves the character's level row from its table data, then applies it.
			ActionAgentHelper.SetLevelParam(_agent.TableData, _agent._Stat as Stat, _lv);
		}

		public static void SetLevelParam(AData _charTable, Stat _target, int _lv)
		{
			// Get leveling data from table.
			AData tdLevelParam = LevelTable.GetLevelParamTable(_charTable, _lv);

			// Set level param.
			ActionAgentHelper.SetLevelParam(_target, _lv, tdLevelParam);
		}

		public static void SetLevelParam(Stat _target, int _lv, AData _tdLevelParam)
		{
			// Set level param.
			float[] param = Stat.GetParameters(_tdLevelParam);
			// After the level parameters, the owning agent, if any, gets AtkAdjust from the level
			// table row for the same level.
			_target.SetLevelParameter(_lv, param);
            var agent = _target.Agent;
            if(agent != null)
                agent.AtkAdjust = GameDataRepository.Inst.GetLevelTableData(_lv).GetValueSingle(LevelTableKey.atk_adjust);
		}

		//////////////////////////////////////////////////////////////////////////
		// Step3. Set Trail FX enable? (in prefab)
		//////////////////////////////////////////////////////////////////////////
		//
		// <Note>
		// Massive composite effect decreases performance.
		// So, it coulde be treated when ActionAgent is created or about to be attached.
		//

		private static void ShowTrailFX(GameObject _go, bool _show)
		{
			// Switches Emit on every MeleeWeaponTrail found under the object.
			MeleeWeaponTrail[] components = _go.GetComponentsInChildren<MeleeWeaponTrail>();
			foreach (MeleeWeaponTrail component in components)
				component.Emit = _show;
		}

		public static void ShowTrailFX(GameObject _go)
		{
			ActionAgentHelper.ShowTrailFX(_go, true);
		}

		public static void HideTrailFX(GameObject _go)
		{
			ActionAgentHelper.ShowTrailFX(_go, false);
		}

		public static void ApplyScale(GameObject _inst, int _tableID)
		{
			ActionAgentHelper.ApplyScale(_inst, GameDataRepository.Inst.GetCharacterTableData(_tableID));
		}

		public static void ApplyScale(GameObject _inst, AData _ctd)
		{
			// A scale of 0 or 1 leaves the object unchanged. Any other value multiplies the
			// current local scale, so calling this twice compounds: 2 and then 2 gives 4×.
			float scale = _ctd.GetValueSingle(CharacterTableKey.prefab_scale);
			if (scale == 0 || scale == 1)
				return;

			_inst.transform.localScale *= scale;
		}

		//////////////////////////////////////////////////////////////////////////
        //						Common-wrapping-interface
		//////////////////////////////////////////////////////////////////////////

		public static GameObject CreatePrefab(GameObject _prefab, Transform _parent)
		{
            // Every instance starts with trail FX hidden, and ShowTrailFX must be called to turn
            // them on.
            var prefab = Fensanix.Util.InstantiatePrefab(_prefab, _parent);

			// Hide trail FX.
			ActionAgentHelper.HideTrailFX(prefab);

			return prefab;
		}

		/// <summary>
		/// with Init property.
		/// </summary>
		public static GameObject CreatePrefabIP(AData _td, Transform _parent, string _startAnimName)
		{
            // Loads the prefab (with NavMeshAgent disabled), instantiates it, then passes the
            // character id to AInitProperty if the instance has one.
            var prefab = ActionAgentHelper.GetPrefab(_td);
            var result = ActionAgentHelper.CreatePrefab(prefab, _parent, _startAnimName);
            AInitProperty init = result.GetComponent<AInitProperty>();
            if (init != null)
            {
                init.Do(_td.GetValueInt(CharacterTableKey.id));
            }

			return result;
		}

		public static GameObject CreatePrefab(GameObject _prefab, Transform _parent, string _startAnimName)
		{
            var prefab = ActionAgentHelper.CreatePrefab(_prefab, _parent);

			// _startAnimName DefaultValue string.Empty
			if(_startAnimName != string.Empty && prefab.animation != null)
            {
				// <!Warning>
				// Need Exceptional processing.
				// Animation type : legacy not supported.
				// Possible risk, Anim field isn't available.
				string animName = _startAnimName;

				if(null == prefab.animation[animName])
					animName = Define.AnimName.Idle;

				prefab.animation[animName].wrapMode = WrapMode.Loop;
				prefab.animation.Play(animName);
			}

			return prefab;
		}

		/// <summary>
		/// Step4. Create a /*Legacy Anim*/ AActionAgent class.
		/// </summary>
		public static ActionAgent Create(int _tableID, Transform _parent)
		{
			// All Create overloads lead to Create(AData, Transform, bool, int). The defaults are
			// motorActive false and forceLayer 0.
			ActionAgent agent = ActionAgentHelper.Create(GameDataRepository.Inst.GetCharacterTableData(_tableID), _parent);

			return agent;
		}
		public static ActionAgent Create(AData _td, Transform _parent)
		{
			ActionAgent agent = ActionAgentHelper.Create(_td, _parent, false);

			return agent;
		}

		public static ActionAgent Create(int _tableID, Transform _parent, bool _motorActive)
		{
			ActionAgent agent = ActionAgentHelper.Create(GameDataRepository.Inst.GetCharacterTableData(_tableID), _parent, _motorActive);

			return agent;
		}

		public static ActionAgent Create(AData _td, Transform _parent, bool _motorActive)
		{
			ActionAgent agent = ActionAgentHelper.Create(_td, _parent, _motorActive, 0);

			return agent;
		}

		public static ActionAgent Create(int _tableID, Transform _parent, bool _motorActive, int _forceLayer)
		{
			ActionAgent agent = ActionAgentHelper.Create(GameDataRepository.Inst.GetCharacterTableData(_tableID), _parent, _motorActive, _forceLayer);

			return agent;
		}

        public static void SetScale(GameObject _go, AData _td)
        {
            float scale = _td.GetValueSingle(CharacterTableKey.prefab_scale);

            if (scale == 0 || scale == 1)
                return;

            // Uses the same rule as ApplyScale(AData): 0 and 1 are skipped, and any other value
            // multiplies each axis.
            _go.transform.localScale = new Vector3(_go.transform.localScale.x * scale, _go.transform.localScale.y * scale, _go.transform.localScale.z * scale);
        }

		public static ActionAgent Create(AData _td, Transform _parent, bool _motorActive, int _forceLayer)
		{
			// Steps in order: instantiate with trails hidden, make the name unique, scale, attach
			// the agent components, configure from ABaseObjSetup, then register and apply any
			// global pause.
			GameObject go = ActionAgentHelper.CreatePrefab(ActionAgentHelper.GetPrefab(_td), _parent);
			// Appends the instance ID so copies of one prefab get distinct names; for example,
			// "Slime" with ID 5120 becomes "Slime5120".
			go.name += go.GetInstanceID();

            SetScale(go, _td);
			// Step5. Attach component for ActionAgent.
			ActionAgent agent = null;
            agent = ActionAgent.Attach(new ActionAgent.AttachParam(go, _td, _motorActive, _forceLayer));
			// The prefab must carry ABaseObjSetup. A Fixed attribute turns off hit rotation and
			// turns on FixedMove.
			ABaseObjSetup.ABaseAttrInfo attrInfo = agent.GetComponent<ABaseObjSetup>().GetAttrInfo();
			agent.HitRotation	= !attrInfo.Fixed;
			agent.FixedMove		= attrInfo.Fixed;
			// Without MoveAnim, a DummyMA is set as the moving animation instead of the default
			// one.
			if (attrInfo.MoveAnim)
				agent.GetAC().SetDefaultMovingAnimation();
			else
				agent.GetAC().SetMovingAnimation(new Fensanix.Action.DummyMA(agent));

            // Register
			if (ActionAgentHelper.actionAgents != null)
			{
				ActionAgentHelper.actionAgents.Add(go, agent);
            
				if (ActionAgentHelper.pause == true)
				{
					ActionAgentHelper.Pause(agent, true);
				}
			}

			return agent;
		}

		/// <summary>
		/// _Mobs Only.
		/// </summary>
		public static ActionAgent Spawn<T>(int _tableID, Transform _parent, bool _motorActive, int _forceLayer, Servant _servant, int _level, bool _applyGradeCorrect)
			where T : AIController
		{
            // The Servant overloads pass servant.tableID and servant.level and turn grade
            // correction on by default. Every path ends at the AData version.
            AData td = GameDataRepository.Inst.GetCharacterTableData(_tableID);
            return ActionAgentHelper.Spawn<T>(td, _parent, _motorActive, _forceLayer, _servant, _level, _applyGradeCorrect);
		}

		public static ActionAgent Spawn<T>(Servant _servant, Transform _parent, bool _motorActive, int _forceLayer)
			where T : AIController
		{
			return Spawn<T>(_servant, _parent, _motorActive, _forceLayer, true);
		}

		public static ActionAgent Spawn<T>(Servant _servant, Transform _parent, bool _motorActive, int _forceLayer, bool _applyGradeCorrect)
			where T : AIController
		{
            return Spawn<T>(_servant.tableID, _parent, _motorActive, _forceLayer, _servant, _servant.level, _applyGradeCorrect);
		}

		public static ActionAgent Spawn<T>(AData _td, Transform _parent, bool _motorActive, int _forceLayer, Servant _servant, int _level, bool _applyGradeCorrect)
			where T : AIController
		{
            #region Agent and info setup
			// Setup order: create, attach servant gear, set base stats, optionally add grade
			// stats, enable navigation, add AI, apply level and passives. UpdateParam and InitHP
			// come last so they see every earlier change.
			ActionAgent mob = ActionAgentHelper.Create(_td, _parent, _motorActive, _forceLayer);

            ActionAgentHelper.SetServant(mob, _servant);

			// Setup stat.
			ActionAgentHelper.SetBaseStat(mob);
            if(_applyGradeCorrect)
				ActionAgentHelper.SetBaseGradeStat(mob);

			// NavMeshAgent component enable.
			NavMeshAgent nma = mob.gameObject.GetComponent<NavMeshAgent>();
			if (nma != null)
				nma.enabled = true;
            #endregion

			// Get monster's ai-table id from table.
			int aiTableID = mob.TableData.GetValueInt(CharacterTableKey.ai);
            // Every spawned character needs an ai column greater than 0 in its table row.
            Fensanix.Util.CheckCondition(aiTableID > 0);
			AData mobAITables = GameDataRepository.Inst.GetMonsterAITableData(aiTableID);

            #region AI setup
			// AI initialization.
			AIController ai = mob.gameObject.AddComponent<T>() as AIController;
			LayerMask enemyLayer;
			if (Identifier.Instance.IsEnemy(mob.gameObject.layer))
				enemyLayer = Identifier.Instance.GetAllyLayerMask();
			else
				enemyLayer = Identifier.Instance.GetEnemyLayerMask();

            float sight = mob.TableData.GetValueSingle(CharacterTableKey.sight_range);
            // Table sight range is scaled by the global factor; for example, 8 × sightScale 1.5
            // gives 12. The start delay also comes from the global factor, and no move limit is
            // passed.
            ai.Init(mob, mobAITables, enemyLayer, sight * _SpawnGlobalFactor.sightScale, null/*moveLimit*/, _SpawnGlobalFactor.aiStartDelay);
            #endregion

            #region Param setup
            // Set level.
			// Level Setter
			//  * BaseStat = ( MinBaseStat + ( ( GradeLevel * LevelPerGrade)-1 )* TableOffset )
			//  * LevelStat = ( MinLevelStat + (( Level ) * TableOffset) ) * BaseStat
			if (mob._Servant != null)
				ActionAgentHelper.SetLevelParam(mob, mob._Servant.level);
			else if (_level > 0)
				ActionAgentHelper.SetLevelParam(mob, _level);

			// Set All Passive skill
			mob.SetPassiveSkills();

			Stat stat = mob._Stat as Stat;
			// After setting stat-level, should be calculate total stat value.
			stat.UpdateParam();
			// Runs after UpdateParam so HP is initialised from the recalculated totals.
			stat.InitHP();
			#endregion

			return mob;
		}

		/// <summary>
		/// Make an object an /*Legacy Anim*/ AActionAgent class.
		/// </summary>
		public static ActionAgent AttachAgent(GameObject _go, int _tableID, ABaseObjSetup.ABaseAttrInfo _attrInfo)
		{
            AData td = GameDataRepository.Inst.GetCharacterTableData(_tableID);
            return ActionAgentHelper.AttachAgent(_go, td, _attrInfo);
		}

		/// <summary>
		/// Make an object an /*Legacy Anim*/ AActionAgent class.
		/// </summary>
		public static ActionAgent AttachAgent(GameObject _go, AData _td, ABaseObjSetup.ABaseAttrInfo _attrInfo)
		{
            // attach components.
			ActionAgent agent = ActionAgent.Attach(new ActionAgent.AttachParam(_go, _td));
			agent.HitRotation	= !_attrInfo.Fixed;
			if (_attrInfo.MoveAnim)
				agent.GetAC().SetDefaultMovingAnimation();
			else
				agent.GetAC().SetMovingAnimation(new Fensanix.Action.DummyMA(agent));

			return agent;
		}

		//////////////////////////////////////////////////////////////////////////
        //                      UI Attachment symphony.
		//////////////////////////////////////////////////////////////////////////
        public static HPBar RegenHPGauge(GameObject _target)
        {
            // The existing bar is deactivated before Destroy so it disappears immediately. Unity
            // defers the actual destruction to the end of the frame. A fresh bar is then attached
            // with the default parent and auto-destroy on.
            HPBar hpBar = HPBar.Get(_target);
            hpBar.gameObject.SetActive(false);
            GameObject.Destroy(hpBar.gameObject);

            return AttachHPGauge( _target);
        }

        public static HPBar AttachHPGauge(GameObject _target)
        {
            // The default parent is the in-game UI's parentAttachedUI, with auto-destroy enabled.
            return ActionAgentHelper.AttachHPGauge(_target, References2D.Inst.refInGameUI.parentAttachedUI, true);
        }

		public static HPBar AttachHPGauge(GameObject _target, Transform _parentUI)
		{
			return ActionAgentHelper.AttachHPGauge(_target, _parentUI, true);
		}

        public static string GetHPPrefabPath(ActionAgent _agent)
        {
            // Enemy-layer agents use the mob bar. Allies use the guardian bar if their type is
            // Guardian and the hero bar otherwise.
            if (Identifier.Instance.IsEnemy(_agent.gameObject.layer))
            {
                return Define.UIPath.MobHP;
            }
            else
            {
                if(CharacterTable.GetCharacterType(_agent.TableData) == CharacterType.Guardian)
                    return Define.UIPath.GuardianHP;
                else
                    return Define.UIPath.HeroHP;
            }
        }

		/// <summary>
		/// Extension-method form. An empty path lets GetHPPrefabPath pick the bar prefab.
		/// </summary>
		public static HPBar AttachHPGauge(this GameObject _target, Transform _parentUI, bool _autoDestroyUI)
		{
			return ActionAgentHelper.AttachHPGauge(_target, _parentUI, _autoDestroyUI, string.Empty);
		}

        public static HPBar AttachHPGauge(GameObject _target, Transform _parentUI, bool _autoDestroyUI, string _hpBarPath)
        {
            ActionAgent agent = ActionAgent.Get(_target);
            Stat stat = agent._Stat as Stat;
			// An explicit _hpBarPath overrides the layer- and type-based choice. The instantiated
			// resource must carry an HPBar component.
			HPBar result = Fensanix.Util.InstantiateResource(_hpBarPath == string.Empty ? GetHPPrefabPath(agent) : _hpBarPath, _parentUI).GetComponent<HPBar>();
			result.Init(stat, string.Empty, _autoDestroyUI);

			return result;
        }

        public static AttachedName AttachName(GameObject _target, Transform _parent, string _name, Color _color, bool _autoDestroyUI)
        {
            Fensanix.Action.AActionAgent agent = ActionAgent.Get(_target);
            // The name label is bound to the agent's Stat, with the given text, colour and
            // auto-destroy setting.
            AttachedName result = Fensanix.Util.InstantiateResource(Define.UIPath.AttachedName, _parent).GetComponent<AttachedName>();
            result.Init(agent._Stat as Stat, _name, _color, _autoDestroyUI);
            return result;
        }

        public static AttachedTimer AttachTimer(GameObject _target, Transform _parent, float _time, Color _color, float _offset)
		{
			Fensanix.Action.AActionAgent agent = ActionAgent.Get(_target);
			// The timer is bound to the target's Stat with its duration, colour and offset.
			AttachedTimer result = Fensanix.Util.InstantiateResource(Define.UIPath.AttachedTimer, _parent).GetComponent<AttachedTimer>();
            result.Init(agent._Stat as Stat, _time, _color, _offset);

			return result;
		}

        #region ItemData setup
        public static void SetItemParam(Stat _dest, int _tableID)
        {
            ActionAgentHelper.SetItemParam(_dest, GameDataRepository.Inst.GetItemParamTableData(_tableID));
        }
        public static void SetItemParam(Stat _dest, AData _td)
        {
            // Applies one item-param table row to the Stat through SetItemParameter.
            _dest.SetItemParameter(Stat.GetParameters(_td));
        }

        public static float[] GetItemParam(int _tableID)
        {
            return Stat.GetParameters(GameDataRepository.Inst.GetItemParamTableData(_tableID));
        }
        #endregion

        #region ServantSkill setup

        private static void ChangeParameter(Stat _dest, int _skillTableID)
        {
            AData skillData = GameDataRepository.Inst.GetSkillTableData(_skillTableID);

            ChangeParameter(_dest, skillData);
        }

        private static void ChangeParameter(Stat _dest, AData _st)
        {
			// Reads effect_id<sep>1, effect_id<sep>2, and so on, up to count_effect, and stops at
			// the first id of 0. Later columns are ignored even if they are filled.
			for (int idx1=0; idx1<SkillTableKey.count_effect; ++idx1)
            {
                int effectId = _st.GetValueInt(SkillTableKey.effect_id + Define.String.ArraySep + (idx1 + 1));
                if (effectId == 0)
                    break;

                // Set the skill effect.
                AData effect = GameDataRepository.Inst.GetSkillEffectTableData(effectId);
				for (int idx2=0; idx2<SkillEffectKey.count_affect; ++idx2)
                {
                    int affectIndex = effect.GetValueInt(SkillEffectKey.index + Define.String.ArraySep + (idx2 + 1));
					// Only affect slots whose index equals 5 are applied, and all other slots are
					// skipped.
					if (affectIndex != 5)
                        continue;

					// Builds the slot's values from keys value<sep>slot<sep>1 up to
					// value<sep>slot<sep>count_affect_value; for slot 2 these are
					// value<sep>2<sep>1, value<sep>2<sep>2, and so on.
					float[] paramValue = new float[SkillEffectKey.count_affect_value];
                    for (int idx3=0; idx3<SkillEffectKey.count_affect_value; ++idx3)
                        paramValue[idx3] = effect.GetValueSingle(
																SkillEffectKey.value + Define.String.ArraySep + (idx2 + 1) +
																Define.String.ArraySep + (idx3 + 1));

					// Each matching slot calls ChangeParameter separately, so an effect with two
					// matching slots changes the Stat twice.
					_dest.ChangeParameter(paramValue);
                }
            }
        }

		#endregion

		#region about ServantSkill, Item

		public static void SetServant(ActionAgent _agent, Servant _servant)
		{
			ActionAgentHelper.SetServant(_agent._Stat as Stat, _servant);
		}

		public static void SetServant(Stat _stat, Servant _servant)
		{
			// A null servant leaves the Stat untouched. Otherwise the servant is stored, then gear
			// and super-gear parameters are applied in that order.
			if (_servant == null)
				return;

			_stat._Servant = _servant;
            float[] param = _servant.GetGearParam();
            _stat.SetItemParameter(param);
            param = _servant.GetSuperGearParam();
			_stat.SetItemParameter(param);
		}

        public static void SetItemParameterByLevel(ActionAgent _target, int _level)
        {
            Stat stat = _target._Stat as Stat;
            // Applies one item-level row for each gear slot from 1 to gear_count, keyed by
            // character type, class type, level and slot number.
            for (int i = 1; i <= ServantSlotTableKey.gear_count; ++i)
            {
                AData itemLevelTableData = GameDataRepository.Inst.GetItemLevelTableData(
                                                _target.TableData.GetValueInt(CharacterTableKey.character_type),
                                                _target.TableData.GetValueInt(CharacterTableKey.class_type),
                                                _level,
                                                i);
				float[] param = Stat.Parameter.CreateEmptyElements();
				param = Stat.GetParameters(itemLevelTableData);	// for Default-Gear
				stat.SetItemParameter(param);
            }
        }
		#endregion

		//////////////////////////////////////////////////////////////////////////
		// Doppelganger
		//////////////////////////////////////////////////////////////////////////

		private static int globalDoppelgangerEffectID = 0;
        private static GameObject globalDoppelgangerFX = null;
        private static Hashtable doppelgangers = null;
		/// <summary>
		/// When an originator dies, every copy it owns is killed and released. The effect ID and FX
		/// are cleared while this happens, so any OnDoppelgangerDie that runs meanwhile sees ID 0
		/// and spawns no FX or party effect. Both values are restored afterwards for later
		/// doppelgangers.
		/// </summary>
		private static void OnOrgDoppelgangerDie(object[] _params)
		{
			ActionAgent deadAgent = (_params[0] as Stat).Agent;
            int effectID = ActionAgentHelper.globalDoppelgangerEffectID;
            GameObject prefabFX = ActionAgentHelper.globalDoppelgangerFX;
			ActionAgentHelper.globalDoppelgangerEffectID = 0;
            ActionAgentHelper.globalDoppelgangerFX = null;

			if (ActionAgentHelper.doppelgangers.Contains(deadAgent))
			{
				ArrayList listAgent = ActionAgentHelper.doppelgangers[deadAgent] as ArrayList;
				foreach (ActionAgent agent in listAgent)
				{
                    agent._Stat.SetInstantlyFatal();
                    SpawnInfo.ReleaseAgent(agent.gameObject);
				}

				ActionAgentHelper.doppelgangers.Remove(deadAgent);
			}

            ActionAgentHelper.globalDoppelgangerEffectID = effectID;
            ActionAgentHelper.globalDoppelgangerFX       = prefabFX;
		}

		public static void SetGlobalDoppelgangerEffect(int _id, GameObject _fx)
		{
			globalDoppelgangerEffectID	= _id;
            globalDoppelgangerFX        = _fx;
		}

		private static void OnDoppelgangerDie(object[] _params)
		{
			ActionAgent deadAgent = (_params[0] as Stat).Agent;
			// The handler unsubscribes itself first, so one subscription triggers it at most once.
			deadAgent._Stat.eventOnDie -= OnDoppelgangerDie;
            
			if (ActionAgentHelper.globalDoppelgangerEffectID == 0)
				return; // basic

			// The FX spawns at ABaseObjSetup.center when that exists, and at the agent's own
			// transform otherwise, using a default Quaternion.
			if (ActionAgentHelper.globalDoppelgangerFX != null)
			{
                Transform trans = null;

                ABaseObjSetup ao = deadAgent.GetComponent<ABaseObjSetup>();
                if (ao != null)
                    trans = ao.center;

                if (trans == null)
                    trans = deadAgent.transform;

                Fensanix.Util.InstantiatePrefab(ActionAgentHelper.globalDoppelgangerFX, trans.position, new Quaternion());
			}

			// Sends the effect ID to the party by calling the named function "Party_SetEffect".
			TorvariaFunctions.Call("Party_SetEffect", new object[] { ActionAgentHelper.globalDoppelgangerEffectID });
		}

		/// <summary>
		/// Every copy in the list gets a permanent blue tint at 0.35 alpha and the given HP, and
		/// SkipSkill is set to true.
		/// </summary>
		private static void InitDoppelganger(ArrayList _list, float _hp)
		{
			Color blendingColor = Color.blue;
			blendingColor.a = 0.35f;

			foreach (ActionAgent agent in _list)
			{
				GlobalFunctions.Inst.ChangeColorBlendingForever(agent.gameObject, blendingColor);
				(agent._Stat as Stat).InitHP(_hp);
				agent.SkipSkill = true;
			}
		}

		private static void CreateDoppelganger(AData _td, int _level, Transform _parent, ArrayList/*<ActionAgent>*/ _list)
		{
            ActionAgent temp = SpawnInfo.CreateCreature(_td, _level, null, _parent);

			// The death handler is attached only if an effect ID above 0 is already set when the
			// copy is created.
			if (ActionAgentHelper.globalDoppelgangerEffectID > 0)
				temp._Stat.eventOnDie += OnDoppelgangerDie;

			_list.Add(temp);
		}

		/// <summary>
		/// 1. Management
		/// 2. Originator Death event.
		/// </summary>
		public static void SetDoppelganger(ActionAgent _target, int _num, float _hpRate)
		{
			// 분신이 새로 생기고 기존 Doppelganger는 죽을 때 같이 죽는다.
			Stat targetStat = _target._Stat as Stat;
			// The Hashtable indexer returns null for a missing key, so the first call creates the
			// list. Later calls for the same originator append to it.
			ArrayList list = doppelgangers[_target] as ArrayList;
			if (list == null)
				doppelgangers.Add(_target, (list = new ArrayList()));
            
			for (int iCount = 0; iCount < _num; ++iCount)
				ActionAgentHelper.CreateDoppelganger(_target.TableData, targetStat.LV, _target.transform.parent, list);

			// A rate of 0 falls back to 0.2, so an originator with 1000 HP gives each copy 200 HP.
			// The whole list is reinitialised, so copies from earlier calls also get their HP
			// reset.
			float hpRate = _hpRate;
			if (hpRate == 0)
				hpRate = 0.2f;
			ActionAgentHelper.InitDoppelganger(list, targetStat.HP * hpRate);

			// The originator's death kills its copies through OnOrgDoppelgangerDie.
			targetStat.eventOnDie += OnOrgDoppelgangerDie;
		}

		//////////////////////////////////////////////////////////////////////////
		// Strand
		//////////////////////////////////////////////////////////////////////////

		private static void OnDestroyStrand(object[] _params)
		{
			// deadAgent is the strand creature, and strands maps it to the ally it trapped.
			// Multiplying scale by 100 undoes the ×0.01 shrink from CreateStrand, and the collider
			// and AI are turned back on.
			ActionAgent deadAgent = (_params[0] as Stat).Agent;
			ActionAgent targetAgent = strands[deadAgent] as ActionAgent;

			targetAgent.transform.localScale = targetAgent.transform.localScale * 100;
			targetAgent.collider.enabled = true;
			targetAgent.GetComponent<AIController>().SetEnabled(true);

			int currentIndex = Summoner.GetGuardianIndex(targetAgent.gameObject);
			// GetGuardianIndex returns a negative value for the hero, which uses the main lock
			// icon. Other values index the guardian port locks.
			if (currentIndex < 0) // hero
				References2D.Inst.refInGameUI.mainCharacterLock.SetActive(false);
			else              // NPC
				References2D.Inst.refInGameUI.summonerinfo.portLocks[currentIndex].SetActive(false);

			strands.Remove(deadAgent);

			// Fresh_Effect
			GameObject temp = Fensanix.Util.InstantiateResource(Define.EffectPath.Torvaria_Trap_Broken);
			temp.transform.position = deadAgent.transform.position;

			// 이 Mob(originator)은 너무 갑작스럽게 사라지면 안되서 그 효과를 준다... 아래는 해당 처리...
			deadAgent.gameObject.SetActive(false);
            Fensanix.Util.BaseDelegateParams deleteTemp = delegate(object[] _p)
			{
				UnityEngine.Object.Destroy((_p[0] as GameObject));
				return;
			};
            Fensanix.MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(0.5f, deleteTemp, new object[] { deadAgent.gameObject });

			// The owner dies only when no strand is alive and none are left to spawn.
			if (strands.Count == 0 && strandReminder == 0)	// Why not _InstantlyFatal? => event len >12, 5
				strandOwner._Stat.SetInstantlyFatal();
		}
		public static bool IsStrand(ActionAgent _agent)
		{
			// Trapped allies are detected by scale: a unit scale (magnitude about 1.732) shrunk to
			// 1% gives about 0.017, which is below 0.1.
			return ((_agent.transform.localScale.magnitude) < 0.1f);
		}
		private static ArrayList GetValidAlly()
		{
			// Collects party members that can act and are not trapped.
			ArrayList list = new ArrayList();
            ArrayList party = Summoner.GetParty();
            foreach (ActionAgent agent in party)
            {
                if (agent.IsActable() && false == ActionAgentHelper.IsStrand(agent))
                    list.Add(agent);
            }

			return list;
		}

        // 만약 캐릭터 HP가 0으로 떨어지고 게임오버까지 처리하기 위해 한프레임을 기다려야 캐릭터 상태를 보고
        //              판단을 할 수 있음.
		private static void _CheckGameOver(object[] _params)
		{
			if (GetValidAlly().Count > 0)
				return;
			// Game over is triggered only when no ally can act.
			TorvariaFunctions.Call("GameOver", null);
		}
		public static void CheckGameOver()
		{
            // Deferred by one frame so the characters' death state has settled before the check.
            Fensanix.MonoBehaviourFunctions.Inst.CallFuncOnNextFrame(new Fensanix.Util.BaseDelegateParams(_CheckGameOver), null);
		}

        private static void _CheckGameClear(object[] _params)
        {
            if (GetValidAlly().Count > 0)
                return;
            // Uses the same no-valid-ally test as _CheckGameOver before calling SetGameClear.
            TorvariaFunctions.SetGameClear();
        }
		public static void CheckGameClear()
		{
            Fensanix.MonoBehaviourFunctions.Inst.CallFuncOnNextFrame(new Fensanix.Util.BaseDelegateParams(_CheckGameClear), null);
		}

        /// <summary>
        /// Builds a Servant for the agent's table id, level and grade. The rarity type comes from
        /// the mob rarity row for the level. Skills are the ultimate plus skill_id&lt;sep&gt;1 up
        /// to skill_id&lt;sep&gt;rarityType, so rarity type 2 gives 3 skills, all raised to the
        /// servant's level.
        /// </summary>
        public static Servant CreateServantByLevel(ActionAgent _agent, int _level, int _grade)
        {
            Servant servant = new Servant();

            servant.tableID = _agent.TableData.GetValueInt(CharacterTableKey.id);
            servant.level = _level;
            servant.grade = _grade;

            int rarityType = GameDataRepository.Inst.GetMobRarityTable(servant.level).GetValueInt(ServantRarityTableKey.rarity_type);
            servant.rarityId = ServantRarityTable.GetRarityID(rarityType);

            ArrayList skillList = new ArrayList();
            skillList.Add(new Skill(_agent.TableData.GetValueInt(CharacterTableKey.ultimate_skill_id), 1));
            for(int i=1; i<=rarityType; ++i)
                skillList.Add(new Skill(_agent.TableData.GetValueInt(CharacterTableKey.skill_id + Define.String.ArraySep + i), 1));

            servant.skillList = ((Skill[])skillList.ToArray(typeof(Skill)));
            for (int i = 0; i < servant.skillList.Length; ++i)
            {
                servant.skillList[i].level = servant.level;
            }
            servant.InitServantGear();
            // After InitServantGear, the first four gear entries get their level and maxLevel set
            // to the servant's level.
            for (int i = 0; i < 4; ++i )
            {
                servant.servantGear[i].maxLevel = servant.servantGear[i].level = servant.level;
            }

            return servant;
        }

        private static void CreateStrand(int _num, int _tableID)
		{
			// Picks a random acting, untrapped ally; Random.Range with ints excludes the upper
			// bound. If no ally qualifies, it only schedules the game-over check.
			ArrayList alivelist = ActionAgentHelper.GetValidAlly();
			if (ActionAgentHelper.GetValidAlly().Count == 0)
			{
				CheckGameOver();
				return;
			}
            ActionAgent target = alivelist[UnityEngine.Random.Range(0, alivelist.Count)] as ActionAgent;

            // A target that is the ultimate-skill shooter has its ultimate cancelled and its
            // camera FX released first.
            if (target == UltimateSkillCamFX.Shooter)
            {
                UltimateSkillProcessFacade.Cancel();
                UltimateSkillCamFX.ReleaseUltimateSkillCamFX(new object[] { target.gameObject });
            }

            // If the target is selected, selection moves to the first other ally whose collider is
            // still enabled.
            if (target == NewBattleInputSystem.Selected)
            {
                foreach (ActionAgent agent in alivelist)
                {
                    if (target != agent && agent.collider != null && agent.collider.enabled == true)
                    {
                        NewBattleInputSystem.SelectCharacter(agent);
                        break;
                    }
                }
            }

            // The strand creature uses the owner's level, is parented under the owner's parent and
            // appears at the target's position. OnDestroyStrand is passed to CreateCreature and
            // reads _params[0] as a Stat.
            ActionAgent temp = SpawnInfo.CreateCreature(_tableID, strandOwner.LV, new Fensanix.Util.BaseDelegateParams(OnDestroyStrand), strandOwner.transform.parent);
            temp.transform.position = target.transform.position;

            // Shrinking to 1% makes IsStrand treat the target as trapped, and its collider and AI
            // are turned off. OnDestroyStrand reverses all three.
            target.transform.localScale = target.transform.localScale * 0.01f;
            target.collider.enabled = false;
            target.GetComponent<AIController>().SetEnabled(false);
			// 캐릭터의 고유 id(or index)를 통해서 분신에 대한 처리가 가능하다.
			ActionAgentHelper.strands.Add(temp, target);

			int currentIndex = Summoner.GetGuardianIndex(target.gameObject);
			if( currentIndex < 0 ) // hero
				References2D.Inst.refInGameUI.mainCharacterLock.SetActive(true);
			else              // NPC
				References2D.Inst.refInGameUI.summonerinfo.portLocks[currentIndex].SetActive(true);

			// Trapping the last free ally leaves none valid, so the game-over check is scheduled
			// here.
			CheckGameOver();
        }

		private static IEnumerator CouroutineStrand(float _interval, int _num, int _tableID)
		{
			// The remaining count is set before the first spawn, so OnDestroyStrand cannot kill
			// the owner in between.
			ActionAgentHelper.strandReminder = _num;
			CreateStrand(_num, _tableID);
			--ActionAgentHelper.strandReminder;
			// Spawns the first strand now and one more each time _interval elapses on
			// InfoAgent._Time until _num are made. For example, _num 3 and interval 5 spawn at t,
			// t+5 and t+10, and a _num of 1 or less spawns only the first.
			float timer = InfoAgent._Time + _interval;
			while (ActionAgentHelper.strandReminder > 0)
			{
				yield return null;
            
				float curTime = timer - InfoAgent._Time;
				if ((curTime) > 0)
				{
					continue;
				}

				CreateStrand(_num, _tableID);
				--ActionAgentHelper.strandReminder;
				timer = InfoAgent._Time + _interval;
			}
		}
		
		private static int strandReminder = 0;
		private static ActionAgent strandOwner = null;
		private static Hashtable strands = null;
		/// <summary>
		/// The coroutine runs on the owner, so Unity stops it if the owner is disabled or
		/// destroyed. Only one owner is stored, so a new call replaces it for OnDestroyStrand.
		/// </summary>
		public static void SetStrand(ActionAgent _owner, float _interval, int _num, int _tableID)
		{
			ActionAgentHelper.strandOwner = _owner;
			ActionAgentHelper.strandOwner.StartCoroutine(CouroutineStrand(_interval, _num, _tableID));
		}

        /// <summary>
        /// Global tuning read by Spawn: sightScale multiplies each table sight range, and
        /// aiStartDelay is passed to ai.Init. Init restores 1 and 0.
        /// </summary>
        public class SpawnGlobalFactor
        {
            public float sightScale = 1;
            public float aiStartDelay;

            public SpawnGlobalFactor()
            {

            }

            public void Init()
            {
                this.sightScale = 1;
                this.aiStartDelay = 0;
            }
        }
        /// <summary>
        /// A single shared instance, so changes apply to every later Spawn until Init is called.
        /// </summary>
        public static SpawnGlobalFactor _SpawnGlobalFactor = new SpawnGlobalFactor();
	}
}
