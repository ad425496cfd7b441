/*
 * Turns a GameObject into a combat agent. Attach adds an ActionAgentContainer and calls Init,
 * which finds the animation and setup component, then builds the Stat, a NavMesh or dummy motor,
 * the effect, aggro, abnormal-state and passive-skill subsystems and the ActionController, and
 * finally picks the layer and opposing target mask. The static Get helpers find an agent again
 * through that container. SetAbilities turns the rows of a skill effect table into abilities,
 * skipping those the source has marked as incapacitated, and files them under finite or repeating
 * effects. Effects registered per skill with AttachEffect are replayed in OnHit. Death starts a
 * coroutine that waits one frame and may unfreeze the rigidbody if no terrain lies beneath it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Fensanix;
using Fensanix.Action;
using static Fensanix.ANewGDR;
using static Fensanix.Util;
using System;

namespace Torvaria
{
    public class ActionAgent : AActionAgent, IActionFuncExt
    {
        /// <summary>
        /// Maps a skill's table data to an ArrayList of skill effect table rows. AttachEffect fills
        /// it, and OnHit reads it when that skill lands a hit.
        /// </summary>
        private Hashtable attachedEffects = new Hashtable();
        private bool overPowered;

        public bool OverPowered { get { return overPowered; } set { overPowered = value; } }

        protected IAnimation anim;

        public CharacterType customCharacterType = CharacterType.Nothing;

        RepeatEffects repeatEffects;
        FiniteEffects finiteEffects;
        AggroSystem aggroSystem;
        AbnormalStates abnormalStates;
        PassiveSkillSystem passiveSkillSystem;
        protected Stat stat;
        IActionMotor motor;
        ActionController actionController;
        ABaseObjSetup bos;
        /// <summary>
        /// Set in SetLayerMask to the layers that oppose this object's current layer, so it follows
        /// any forced layer.
        /// </summary>
        LayerMask actionTargetLayerMask;

        public float AtkAdjust { get; set; }

        /// <summary>
        /// Backing field for Target. PauseAI(true) and InitActionState clear it without going
        /// through the setter's check.
        /// </summary>
        GameObject target;

        bool paralysis;

        /// <summary>
        /// Passes null for both the skill table data and the hit effect info. This skips the aggro
        /// branch in the instance SetAbilities, which needs skill data. GetAbilGrowth also returns
        /// the raw growth unless the level-scaling cases apply first.
        /// </summary>
        public static BaseEffectInstance SetAbilities(ActionAgent _owner,  int _effectID)
        {
            return _owner.SetAbilities(new EffectData(_owner, null, GameDataRepository.Inst.GetSkillEffectTableData(_effectID), null));
        }

        /// <summary>
        /// While true, InitAdditionalComps does not subscribe OnDie, so no fall-off check runs on
        /// death. It only affects agents initialised after it is set.
        /// </summary>
        public static bool NoFallOff = false;

        /// <summary>
        /// Null-safe wrapper: a null object, or an object with no agent on it or in its children,
        /// counts as not actable.
        /// </summary>
        public static bool IsActable(GameObject _go)
        {
            if (_go == null)
                return false;

            ActionAgent aa = Get(_go);
            if (aa == null)
                return false;

            return aa.IsActable();
        }

        /// <summary>
        /// Same lookup as IsActable, but it defers to the instance IsTargetable, which ignores
        /// DeathAction.
        /// </summary>
        public static bool IsTargetable(GameObject _go)
        {
            if ( _go == null )
            {
                return false;
            }

            ActionAgent aa = Get( _go );
            if ( aa == null )
            {
                return false;
            }

            return aa.IsTargetable();
        }

        public HitInfo LastHitInfo { get; set; }

        /// <summary>
        /// Immutable record of one hit: whether it was critical, the agent that was hit and the
        /// effect data used. It is stored through LastHitInfo.
        /// </summary>
        public class HitInfo
        {
            public readonly bool cri;
            public readonly ActionAgent target;
            public readonly EffectData ed;

            public HitInfo(bool _c, ActionAgent _t, EffectData _e)
            {
                cri = _c;
                target = _t;
                ed = _e;
            }
        }

        public enum CharacterType
        {
            Nothing,
            Boss
        }

        /// <summary>
        /// Bundles the arguments for Attach. The constructors that take no agent create a fresh
        /// ActionAgent and default motorActive to false and forceLayer to 0, and 0 means the layer
        /// comes from table data.
        /// </summary>
        public class AttachParam
        {
            public readonly ActionAgent agent;
            public readonly GameObject go;
            public readonly AData td;
            public readonly bool motorActive;
            public readonly int forceLayer;

            public AttachParam( GameObject _go, AData _td ) : this( new ActionAgent(), _go, _td, false, 0 )
            {

            }

            public AttachParam( GameObject _go, AData _td, bool _motorActive ) : this( new ActionAgent(), _go, _td, _motorActive, 0 )
            {
            }

            public AttachParam(GameObject _go, AData _td, bool _motorActive, int _forceLayer)
                : this( new ActionAgent(), _go, _td, _motorActive, _forceLayer)
            {
            }

            public AttachParam( ActionAgent _agent, GameObject _go, AData _td, bool _motorActive, int _forceLayer )
            {
                agent = _agent;
                go = _go;
                td = _td;
                motorActive = _motorActive;
                forceLayer = _forceLayer;
            }
        }

        /// <summary>
        /// Adds a new ActionAgentContainer to the object on every call and then runs the
        /// two-argument Attach on it.
        /// </summary>
        public static ActionAgent Attach(AttachParam _param)
        {
            ActionAgentContainer aac = _param.go.AddComponent<ActionAgentContainer>();  

            ActionAgent.Attach(_param, aac);

            return _param.agent;
        }

        /// <summary>
        /// Assigns the agent to the container before Init, because Init then reads gameObject and
        /// its components.
        /// </summary>
        public static ActionAgent Attach(AttachParam _param, ActionAgentContainer _aac)
        {
            _aac.Assign(_param.agent);
            _param.agent.Init(_param.td, _param.motorActive, _param.forceLayer);

            return _param.agent;
        }

        public static ActionAgent Get(Transform _t)
        {
           return Get(_t.gameObject);
        }

        /// <summary>
        /// Looks for the container on the object itself first, then falls back to its children. It
        /// returns null if none is found, or if the stored agent is not an ActionAgent.
        /// </summary>
        public static ActionAgent Get(GameObject _go)
        {
            ActionAgentContainer aac = _go.GetComponent<ActionAgentContainer>();
            if (aac == null)
            {
                return GetInChildren( _go );
            }

            return aac.Agent as ActionAgent;
        }

        public static ActionAgent GetInChildren(GameObject _go)
        {
            ActionAgentContainer aac = _go.GetComponentInChildren<ActionAgentContainer>();
            if ( aac == null )
            {
                return null;
            }

            return aac.Agent as ActionAgent;
        }


        public bool FixedMove { get; set; }

        public override IAnimation animation
        {
            get { return anim; }
        }

        public override bool RotateImmediately
        {
            get { return bos.rotateImmediately; }
        }

        public Servant _Servant
        {
            get { return stat._Servant; }
        }

        public bool SkipSkill { get; set; }

        public bool SkipFillGauge { get; set; }

        public AggroSystem _AggroSystem
        {
            get { return aggroSystem; }
        }

        public override IActionController GetAC()
        {
            return actionController;
        }

        public ABaseObjSetup ObjectInfo
        {
            get { return bos; }
        }

        /// <summary>
        /// The setup component is optional. When it is missing, OnInitAgent and the culling type
        /// are skipped. A CorrectMoveSpeed of, say, 1.2 sets the Run clip's base speed to 1.2, and
        /// the value 1 leaves the clip untouched.
        /// </summary>
        void InitDefaultComps()
        {
            if(gameObject == null)
            {
                return;
            }

            bos = GetComponent<ABaseObjSetup>();
            if(bos != null)
            {
                bos.OnInitAgent();
            }

            anim = GetAnimation();
            if(anim != null)
            {
                if (Define.Value.CorrectMoveSpeed != 1f)
                {
                    anim.SetAnimOrgSpeed(Define.AnimName.Run, Define.Value.CorrectMoveSpeed);
                }

                if(bos != null)
                {
                    anim.SetCullingType(bos.GetAttrInfo().animCullingType);
                }
            }
        }

        /// <summary>
        /// Reads the combo_id slots 1 to count_combo_id and stops at the first zero. For slots
        /// holding 101, 102, 0, 105 it returns [101, 102], and 105 is never read.
        /// </summary>
        ArrayList GetComboDatas()
        {
            ArrayList comboList = new ArrayList();
            for (int i = 1; i <= CharacterTableKey.count_combo_id; i++)
            {
                int comboID = TableData.GetValueInt( CharacterTableKey.combo_id + Define.String.ArraySep + i );
                if (comboID == 0)
                {
                    break;
                }

                comboList.Add( comboID );
            }

            return comboList;
        }

        /// <summary>
        /// Does nothing without an AIController. Pausing stops the AI update and the current
        /// action, drops the target and disables the controller. Resuming only re-enables it and
        /// does not restore the target.
        /// </summary>
        public void PauseAI(bool _p)
        {
            AIController aiCon = GetComponent<AIController>();
            if(aiCon == null)
            {
                return;
            }

            if(_p)
            {
                actionController.StopAIUR();
                actionController.Stop();
                target = null;

                aiCon.SetEnabled(false, false);
            }
            else
            {
                aiCon.SetEnabled(true);
            }
        }

        /// <summary>
        /// Stops the same way as PauseAI(true) but leaves the AIController enabled, only resetting
        /// its action state.
        /// </summary>
        public void InitActionState()
        {
            actionController.StopAIUR();
            actionController.Stop();
            target = null;

            AIController aiCon = GetComponent<AIController>();
            if ( aiCon != null )
            {
                aiCon.InitActionState();
            }
        }

        /// <summary>
        /// Runs only for NavMesh-driven agents that have been initialised. The cast is valid
        /// because InitAdditionalComps creates an NMAActionMotor whenever a NavMeshAgent is
        /// present. Passing 0 to SetLayerMask takes the layer from table data again.
        /// </summary>
        protected override void OnResetGameObject()
        {
            if (motor == null)
            {
                return;
            }

            if (GetComponent<UnityEngine.NavMeshAgent>() == null)
            {
                return;
            }

            (motor as NMAActionMotor).ResetGameObject();
            anim.ResetGameObject(gameObject);

            SetLayerMask(0);
        }

        /// <summary>
        /// Stat must be built and given its table data first, because TableData reads through stat
        /// and GetComboDatas reads TableData. The motor type depends on whether a NavMeshAgent is
        /// present. Each subsystem receives this agent, and the ActionController also gets the
        /// combo list.
        /// </summary>
        void InitAdditionalComps(AData _ctd)
        {
            stat = new Stat(this);
            stat.TableData = _ctd;

            if (!NoFallOff)
            {
                stat.eventOnDie += OnDie;
            }

            if (GetComponent<UnityEngine.NavMeshAgent>() != null)
            {
                motor = new NMAActionMotor(this);
            }
            else
            {
                motor = new DummyActionMotor();
            }

            repeatEffects = AddInstance<RepeatEffects>(this);
            finiteEffects = AddInstance<FiniteEffects>(this);
            aggroSystem = AddInstance<AggroSystem>(this);
            abnormalStates = AddInstance<AbnormalStates>(this);
            passiveSkillSystem = AddInstance<PassiveSkillSystem>(this);
            actionController = AddInstance<ActionController>(this, GetComboDatas());
        }

        /// <summary>
        /// Casts a ray down from 5 units above the body, shifted back along its forward axis by
        /// _backOffset, for 10 units. That covers from 5 above to 5 below the body. If no ground is
        /// hit, it clears the position freeze bits so physics can drop the body, and it returns
        /// true.
        /// </summary>
        bool CheckFallOff(Rigidbody _target, LayerMask _ground, float _backOffset)
        {
            Vector3 start = _target.transform.position + Vector3.up * 5f;
            if(_backOffset > 0f)
            {
                start -= _target.transform.forward * _backOffset;
            }

            RaycastHit hit;
            if(Physics.Raycast(start, -Vector3.up, out hit, 10f, _ground))
            {
                return false;
            }
            else
            {
                // Clears only the X, Y and Z position freezes; any rotation freezes stay.
                _target.constraints &= ~(RigidbodyConstraints.FreezePosition);

                return true;
            }
        }

        /// <summary>
        /// Probes every 0.1 s, starting at about the rear edge of the collider bounds because
        /// backDist is half their z size. It ends early on the first fall-off or if the object is
        /// gone.
        /// </summary>
        IEnumerator CoroutineCheckFallOff( int _count )
        {
            if(rigidbody == null || collider == null)
            {
                Debug.Log("( rigidbody == null ) || ( collider == null )");
                yield break;
            }

            Bounds bounds = collider.bounds;
            float backDist = bounds.extents.z;
            LayerMask ground = Fensanix.Util.ToLayerMask(Define.LayerName.Terrain);

            int count = 0;
            // The post-increment runs the loop body _count times. With 5, that means 5 probes over
            // about 0.5 s.
            while( count++ < _count )
            {
                yield return new WaitForSeconds(0.1f);

                if(this.gameObject == null)
                {
                    yield break;
                }

                if(CheckFallOff( rigidbody, ground, backDist ))
                {
                    yield break;
                }
            }
        }
        /// <summary>
        /// The die event can arrive before the agent is fully set up, so the work waits a frame.
        /// After that, only an HP strictly below zero continues; an HP of exactly 0 returns here.
        /// </summary>
        IEnumerator CoroutineOnCheckDie(object[] _params)
        {
            // Status가 생성되기 전에 Die 이벤트가 발생할 수 있기에 
            // 이벤트 등록을 하는 이벤트 중복 틱 이후로 미룬다.
            yield return null;
            
            if(stat.HP >= 0f)
            {
                yield break;
            }

            // Unsubscribing keeps later die events from starting another check. Agents with a
            // fixed motor never get the fall-off probe.
            stat.eventOnDie -= OnDie;

            if (!Motor.IsFixed())
            {
                StartCoroutine(CoroutineCheckFallOff(5));
            }
        }
        void OnDie(object[] _params)
        {
            StartCoroutine( CoroutineOnCheckDie( _params ) );
        }

        /// <summary>
        /// A positive _forceLayer wins; otherwise the helper sets the layer from table data. Layer
        /// 0 therefore can never be forced. The target mask is always rebuilt from whatever layer
        /// results.
        /// </summary>
        private void SetLayerMask( int _forceLayer )
        {
            if ( _forceLayer > 0 )
            {
                gameObject.layer = _forceLayer;
            }
            else
            {
                ActionAgentHelper.SetLayerMask(gameObject, TableData);
            }

            actionTargetLayerMask = Fensanix.Identifier.Instance.GetOppositionLayerMask(gameObject.layer);
        }

        public void Init(AData _ctd, bool _motorActive)
        {
            Init(_ctd, _motorActive, 0);
        }

        /// <summary>
        /// The order matters. SetLayerMask needs TableData, which exists only after
        /// InitAdditionalComps. Setting Paralysis to false only clears the flag, so the controller
        /// is not stopped here. The motor is left untouched unless _motorActive is set.
        /// </summary>
        public void Init(AData _ctd, bool _motorActive, int _forceLayer)
        {
            InitDefaultComps();
            InitAdditionalComps(_ctd);
            SetLayerMask(_forceLayer);

            PC = false;
            Target = null;

            Invincible = false;
            Paralysis = false;

            HitRotation = false;
            
            if (_motorActive)
            {
                motor.SetActive(true);
            }
        }

        /// <summary>
        /// A positive DeathAction keeps the agent actable even at zero or negative HP, so it can
        /// still play a death action. Otherwise HP must be above zero.
        /// </summary>
        public override bool IsActable()
        {
            if (stat.DeathAction > 0)
            {
                return true;
            }

            if (stat.HP <= 0f)
            {
                return false;
            }

            return true;
        }

        public override bool IsTargetable()
        {
            if (stat.HP <= 0f)
            {
                return false;
            }

            return true;
        }

        public override LayerMask ActionTargetLayerMask
        {
            get { return actionTargetLayerMask; }
        }

        public override IActionMotor Motor
        {
            get { return motor; }
        }

        public override IStat _Stat
        {
            get { return stat; }
        }

        public override AData TableData
        {
            get { return stat.TableData; }
        }

        public override AData PlayingData
        {
            get { return actionController.PlayingData; }
        }

        public override int LV { get { return stat.LV; } }

        public override float LastDamage { get { return stat.LastDamage; } }

        public override bool PC { get; set; }

        /// <summary>
        /// The setter checks that the agent is not being made its own target. Null is accepted,
        /// which Init relies on.
        /// </summary>
        public override GameObject Target 
        { 
            get { return target; }

            set
            {
                CheckCondition( value != this.gameObject );
                target = value;
            }
        }

        public override bool HitRotation { get; set; }

        public override bool Invincible { get; set; }

        /// <summary>
        /// Only the transition to true has side effects: the current action stops and the AI action
        /// state resets. Clearing the flag does not restart anything.
        /// </summary>
        public override bool Paralysis
        {
            get
            {
                return paralysis;
            }

            set
            {
                paralysis = value;

                if( paralysis)
                {
                    // Paralysis중일때는 Agent만 멈추지 않기 때문에 Action도 Stop시킨다.
                    actionController.Stop();

                    AIController aiCon = GetComponent<AIController>();
                    if ( aiCon != null )
                    {
                        aiCon.InitActionState();
                    }
                }
            }

        }

        public override bool IsAttackable(int _layer)
        {
            return Fensanix.Identifier.Instance.IsOpposition(_layer, this.gameObject.layer);
        }

        /// <summary>
        /// True while the controller reports super armor, or when the table iron value is positive.
        /// IsSolid treats 1 as solid and IsSuperArmor treats 2 as super armor.
        /// </summary>
        public override bool IsIron()
        {
            if(actionController.SuperArmor)
            {
                return true;
            }

            return TableData.GetValueInt(CharacterTableKey.iron) > 0;
        }

        public override float GetSightRange()
        {
            return TableData.GetValueSingle(CharacterTableKey.sight_range);
        }

        protected virtual void OnCreateAbil(ABaseAbility _abil)
        {

        }

        /// <summary>
        /// Growth is read from the effect's slot _index, and zero short-circuits. Enemies,
        /// level-based characters, or the case with no gamer data scale it by the source agent's
        /// LV. Effects without skill data stay unscaled. Otherwise the source servant's skill level
        /// for act_id is used: growth 0.5 at skill level 4 gives 2.
        /// </summary>
        float GetAbilGrowth(EffectData _ed, int _index)
        {
            float growth = _ed.skillEffectData.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + _index);
            if(growth == 0)
            {
                return growth;
            }

            if (ActionAgentHelper.IsEnemy(_ed.actionAgent.gameObject) || CharacterTable.IsLevel(_ed.actionAgent.TableData))
            {
                return growth * (_ed.actionAgent._Stat as Stat).LV;
            }

            if (References._GamerData == null)
            {
                return growth * (_ed.actionAgent._Stat as Stat).LV;
            }

            if (_ed.skillData == null)
            {
                return growth;
            }

            Servant sv = _ed.actionAgent._Servant;

            Skill skill = sv.GetSkill(_ed.skillData.GetValueInt(SkillTableKey.act_id));

            return growth * skill.level;
        }

        /// <summary>
        /// Builds abilities on this agent from the effect of ed.actionAgent, the source. Aggro for
        /// ed.owner is agro × this agent's LV for normal attacks. Otherwise it is agro × the level
        /// of the matching skill on this agent's own servant. If the source is not actable, no
        /// incapacitation check is made.
        /// </summary>
        public override BaseEffectInstance SetAbilities(IEffectData _ed)
        {
            IActionFuncExt checkIncapacitation = null;
            EffectData ed = _ed as EffectData;

            if(ed.actionAgent.IsActable())
            {
                checkIncapacitation = ed.actionAgent;
            }

            float agro = ed.skillEffectData.GetValueSingle(SkillEffectKey.agro);
            if(agro > 0f && ed.skillData != null)
            {
                if ( SkillTable.IsNormalAttack( ed.skillData ) )
                {
                    SetAggro(ed.owner, agro * stat.LV);
                }
                else
                {
                    // Skill 계수를 반영하기 위해 추가.
                    Skill skill = stat._Servant.GetSkill( ed.skillData.GetValueInt( SkillTableKey.act_id ) );
                    CheckCondition( skill != null );

                    SetAggro(ed.owner, agro * skill.level);
                }
            }

            CheckerDelegateParams checker = (_params) =>
            {
                return false;
            };
            if( checkIncapacitation != null )
            {
                checker = (_params) =>
                {
                    return checkIncapacitation.IsIncapacitation((int)_params[0]);
                };
            }

            List<IAbility> abiles = new List<IAbility>();
            // Walks the affect slots until the first index of zero. A slot whose index the source
            // has marked incapacitated shows text FX and creates no ability. Other slots read
            // count_affect_value values keyed by slot i and value j.
            for (int i = 1; i <= SkillEffectKey.count_affect; ++i)
            {
                int index = ed.skillEffectData.GetValueInt(SkillEffectKey.index + Define.String.ArraySep + i);
                if (index == 0)
                {
                    break;
                }

                if(checker(index))
                {
                    AbilIncapacitation.SetTextFX(transform, (AbilityIndex)index);
                }
                else
                {
                    float[] values = new float[ SkillEffectKey.count_affect_value ];
                    for (int j = 1; j <= SkillEffectKey.count_affect_value; ++j)
                    {
                        values[j - 1] = ed.skillEffectData.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + Define.String.ArraySep + j);
                    }

                    float growth = GetAbilGrowth(ed, i);

                    ABaseAbility abil = Ability.Create(this, _ed as EffectData, index, i, values, growth);

                    abiles.Add( abil );
                    OnCreateAbil(abil);
                }
            }

            if ( abiles.Count == 0 )
            {
                // Incapacitation 만 발생했을 경우에는 Effect 관련 처리를 하지 않는다.
                return null;
            }

            // A finite effect is tried first, and a null result falls back to a repeating effect.
            // Abilities are Set only after they have been filed in a container.
            BaseEffectInstance bei = finiteEffects.New(_ed, abiles);
            if(bei == null)
            {
                bei = repeatEffects.New(_ed, abiles);
            }

            foreach(ABaseAbility abil in abiles)
            {
               abil.Set();
            }
            
            return bei;
        }

        /// <summary>
        /// Removes the instance from whichever container holds it. An instance found in neither is
        /// ignored.
        /// </summary>
        public override void ReleaseAbilities(BaseEffectInstance _bi)
        {
            if(finiteEffects.Contains(_bi))
            {
                finiteEffects.Remove(_bi);
            }
            else if(repeatEffects.Contains(_bi))
            {
                repeatEffects.Remove(_bi);
            }
        }

        /// <summary>
        /// The repeating container is searched only when the finite one reports no removal, so an
        /// ID present in both only leaves the finite one.
        /// </summary>
        public override void ReleaseAbilities(int _effID)
        {
            if(!finiteEffects.Remove( _effID ))
            {
                repeatEffects.Remove(_effID);
            }
        }

        /// <summary>
        /// Treats any speed under 0.1 as standing still and stops the motor.
        /// </summary>
        void CheckMotor()
        {
            if(motor.Velocity.magnitude < 0.1f)
            {
                motor.Stop();
            }
        }

        /// <summary>
        /// Skipped when the knockback key is empty, the target has no agent, or the target has
        /// FixedMove, solid iron (1) or Invincible. Super armor (2) does not block it here. The
        /// vector passed points from the target toward this agent. An AnimEventTrigger is expected
        /// on this object.
        /// </summary>
        public override void Knockback(GameObject _target, IEffectData _ed)
        {
            EffectData ed = _ed as EffectData;
            if(ed.hitEffectInfo.knockBackKey == string.Empty)
            {
                return;
            }

            ActionAgent targetAgent = ActionAgent.Get( _target);
            if(targetAgent == null)
            {
                return;
            }

            if (targetAgent.FixedMove)
            {
                return;
            }

            if (targetAgent.IsSolid())
            {
                return;
            }

            if (targetAgent.Invincible)
            {
                return;
            }

            AnimEventTrigger aet = GetComponent<AnimEventTrigger>();
            aet.MoveTo(targetAgent, (transform.position - _target.transform.position).normalized, ed.hitEffectInfo.knockBackKey);
        }

        /// <summary>
        /// The rarity type bounds how many skill slots are read. Rarity 3 checks slots 1 to 3 and
        /// stops early at a zero ID. Non-passive skills are skipped rather than ending the loop.
        /// </summary>
        public void SetPassiveSkills()
        {
            int rarity = ServantRarityTable.GetRarityType(this);

            for (int i = 1; i <= rarity; ++i)
            {
                int skillID = TableData.GetValueInt(CharacterTableKey.skill_id + Define.String.ArraySep + i);
                if (skillID == 0)
                {
                    break;
                }

                AData skillTD = GameDataRepository.Inst.GetSkillTableData(skillID);
                if (!SkillTable.IsPassive(skillTD))
                {
                    continue;
                }

                SetPassiveSkill(skillTD);
            }
        }

        public void SetPassiveSkill(int _sid)
        {
            SetPassiveSkill(GameDataRepository.Inst.GetSkillTableData(_sid));
        }

        public void SetPassiveSkill(AData _td)
        {
            passiveSkillSystem.Attach(_td);
        }

        public bool IsSolid()
        {
            return TableData.GetValueInt(CharacterTableKey.iron) == 1;
        }

        public bool IsSuperArmor()
        {
            return TableData.GetValueInt(CharacterTableKey.iron) == 2;
        }

        public void SetAbnormalState(EffectData _ed, int _id)
        {
            abnormalStates.SetState(_ed, _id);
        }

        public void ClearAbnormalStates()
        {
            abnormalStates.ClearAllStates();
        }

        public void ClearAbnormalState(int _type)
        {
            abnormalStates.ClearState(_type);
        }

        public void ClearAbnormalFX()
        {
            abnormalStates.ClearFX();
        }

        public void SetAggro(GameObject _target, float _a)
        {
            aggroSystem.SetAggro(_target, _a);
        }

        public void SetAggroInc(float _scale)
        {
            aggroSystem.SetAggroInc(_scale);
        }

        /// <summary>
        /// A positive substitute skill ID takes priority over the playing action. Otherwise a
        /// playing action must exist, and the object name is reported with the check.
        /// </summary>
        public override AData GetActionData(IHitEffectInfo _hei)
        {
            EffectData.HitEffectInfo hitEffectInfo = _hei as EffectData.HitEffectInfo;
            if(hitEffectInfo.substituteSkillID > 0)
            {
                return GameDataRepository.Inst.GetSkillTableData(hitEffectInfo.substituteSkillID);
            }

            CheckCondition( (actionController.PlayingData != null), gameObject.name);

            return actionController.PlayingData;
        }

        /// <summary>
        /// Effect rows are grouped per skill table data, and each skill's list is created on first
        /// use. Attaching the same effect row twice to one skill fails the check before it is
        /// added.
        /// </summary>
        public void AttachEffect(int _sid, int _eid)
        {
            CheckCondition(_eid > 0, "Skill ID: " + _sid + ", Effect ID: " + _eid);

            AData skillTD = GameDataRepository.Inst.GetSkillTableData(_sid);

            ArrayList list = null;
            if (attachedEffects.Contains(skillTD))
            {
                list = attachedEffects[skillTD] as ArrayList;
            }
            else
            {
                attachedEffects.Add(skillTD, list = new ArrayList());
            }

            AData skillEffectTD = GameDataRepository.Inst.GetSkillEffectTableData(_eid);

            CheckCondition(!list.Contains(skillEffectTD));
            list.Add(skillEffectTD);
        }

        /// <summary>
        /// Only skills that have attached effects react. Each attached effect is applied with this
        /// agent as source, using the skill's table data.
        /// </summary>
        protected override void OnHit(AData _std, IHitEffectInfo _hei)
        {
            if (!attachedEffects.Contains(_std))
            {
                return;
            }

            ArrayList effects = attachedEffects[_std] as ArrayList;
            foreach (AData skillEffectData in effects)
            {
                // Taken afresh for each effect, so a global override picked by one effect's key
                // does not carry over to the next. An empty or unknown key keeps the incoming hit
                // info.
                EffectData.HitEffectInfo hitEffectInfo = (_hei as EffectData.HitEffectInfo);

                string key = skillEffectData.GetValue(SkillEffectKey.effect_key);
                if (key != string.Empty)
                {
                    EffectData.HitEffectInfo globalInfo = GlobalHitEffectInfos.Inst.Get(key);
                    if (globalInfo != null)
                    {
                        hitEffectInfo = globalInfo;
                    }
                }
                SetEffect(new EffectData(this, _std, skillEffectData, hitEffectInfo), null);
            }
        }

        public void ResetComboDatas(int _startIndex, int _num)
        {
            (GetAC() as ActionController)._ComboDatas.ResetData(_startIndex, _num);
        }

        public override bool Go(Vector3 _dest)
        {
            return actionController.Go(_dest);
        }

        /// <summary>
        /// Ability IDs this agent blocks when it is the source of SetAbilities. Duplicates are
        /// ignored on insert.
        /// </summary>
        ArrayList incapacitationList = new ArrayList();
        public void SetIncapacitation(int _abilityID)
        {
            if (incapacitationList.Contains(_abilityID))
            {
                return;
            }

            incapacitationList.Add(_abilityID);
        }

        public bool IsIncapacitation( int _abilityID )
        {
            return incapacitationList.Contains( _abilityID );
        }

        /// <summary>
        /// Actions are refused while the controller is in the down state or the agent is paralysed.
        /// </summary>
        public bool CheckStateForAction()
        {
            if(actionController.DownState)
            {
                return false;
            }

            if(Paralysis)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks the skill's effect slots until the first zero ID. Each effect must have global hit
        /// info under its effect_key, and it is spawned through ActionEffectManager with this agent
        /// as source.
        /// </summary>
        public void CreateEffects( int _skillID )
        {
            AData skillTD = GameDataRepository.Inst.GetSkillTableData( _skillID );
            for(int i = 1; i <= SkillTableKey.count_effect; i++)
            {
                int effectID = skillTD.GetValueInt(SkillTableKey.effect_id + Define.String.ArraySep + i);
                if(effectID == 0)
                {
                    break;
                }

                AData skillEffectTD = GameDataRepository.Inst.GetSkillEffectTableData( effectID );
                EffectData.HitEffectInfo info = GlobalHitEffectInfos.Inst.Get( skillEffectTD.GetValue( SkillEffectKey.effect_key ) );
                CheckCondition(info != null);

                ActionEffectManager.Instance.CreateEffect(new EffectData(this, skillTD, skillEffectTD, info));
            }
        }

        /// <summary>
        /// Clearing aggro first means the AI does not reacquire a target from stale aggro.
        /// InitActionState then stops actions and drops the target, and the motor halts last.
        /// </summary>
        public void CancelAction()
        {
            _AggroSystem.Clear();

            InitActionState();

            Motor.Stop();
        }

        public bool IsAlly()
        {
            if(gameObject == null)
            {
                Debug.LogWarning("GameObject is null.");
                return false;
            }

            return Fensanix.Identifier.Instance.IsAlly(gameObject.layer);
        }

        /// <summary>
        /// Sums the half-depths along z of both colliders' bounds, for example 0.5 + 1.5 = 2.0, as
        /// a contact distance. A missing collider on either side adds nothing. A Target must be
        /// set.
        /// </summary>
        public float GetVolumeWithTarget()
        {
            float volume = 0f;

            if(collider != null)
            {
                volume = collider.bounds.extents.z;
            }

            if(Target.collider != null)
            {
                volume += Target.collider.bounds.extents.z;
            }

            return volume;
        }
    }
}
