/*
 * Runs automatic combat for one agent. Update does nothing until Init has run and the start delay
 * has passed. After that it calls Think once every ThinkInterval seconds, or on the next frame
 * when forceThink is set. Think waits while an action is playing and walks back to the MoveLimit
 * center when the agent has strayed. Otherwise it picks a target (prior object, then aggro, then
 * the current target if still in sight, then the nearest in sight) and starts a table skill or the
 * default attack through the agent's action controller. The public Force* methods break into this
 * loop from outside, and every state change goes through SetState, which raises eventOnAction.
 */
using UnityEngine;
using System.Collections;

using Fensanix;
using Fensanix.Action;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    /// <summary>
    /// 몬스터/동료의 자동 전투.
    /// 일정 간격으로 대상을 고르고(우선 대상 -> 어그로 -> 시야 안의 가장 가까운 적),
    /// AI 테이블(AIDataKey)의 확률과 조건으로 스킬을 골라 ActionController 에 맡긴다.
    /// (달려가서 때리는 것은 ActionController.Play(target, data) 가 한다.)
    /// </summary>
    public class AIController : MonoBehaviour
    {
        /// <summary>
        /// AI 의 현재 행동 상태. (eventOnAction 으로 (bool 행동중, (int)상태) 를 알린다)
        /// </summary>
        public enum ActionState
        {
            /// <summary>
            /// None is the starting state and is set again on disable and in InitActionState.
            /// SetState ignores repeats, so resetting to None makes the next Idle or Chase raise
            /// eventOnAction again.
            /// </summary>
            None,
            Idle,       // 대상 없음
            Chase,      // 대상에게 이동 중 (무브 인게이지)
            Action,     // 공격/스킬 사용 중
            Return,     // 이동 제한 밖으로 나가 제자리로 돌아가는 중
            Follow,     // 지킬 대상(guardTarget)을 따라가는 중
        }

        /// <summary>
        /// 이동 제한: 중심에서 limit 보다 멀리 나가면 돌아온다.
        /// </summary>
        public class MoveLimit
        {
            public readonly Vector3 center;
            public readonly float limit;

            public MoveLimit(Vector3 _center, float _limit)
            {
                center = _center;
                limit = _limit;
            }

            /// <summary>
            /// Only horizontal distance counts, because y is zeroed. With center (0,0,0) and limit
            /// 5, position (3,10,4) gives a diff of (3,0,4), whose length is exactly 5, so it is
            /// not out.
            /// </summary>
            public bool IsOut(Vector3 _pos)
            {
                Vector3 diff = _pos - center;
                diff.y = 0f;
                return diff.magnitude > limit;
            }
        }

        // 생각하는 주기.
        public static float ThinkInterval = 0.2f;

        /// <summary>
        /// The bool is true for both Action and Chase, so listeners see running toward a target as
        /// active too.
        /// </summary>
        public event Util.BaseDelegateParams eventOnAction;         // (bool _active, int _state)
        public event Util.BaseDelegateParams eventOnEnable;         // (bool _enabled)
        /// <summary>
        /// Raised at most once per component instance, the first time Think settles on a target,
        /// because firstTargetNotified is never cleared.
        /// </summary>
        public event Util.BaseDelegateParams eventOnFirstTarget;    // (ActionAgent _self)

        /// <summary>
        /// 지켜야 할 대상. 있으면 그 주변(SightRange)에서 싸운다.
        /// </summary>
        public GameObject guardTarget;

        /// <summary>
        /// Stays null until Init, so the public entry points return early when called before Init.
        /// </summary>
        protected ActionAgent agent;
        protected AData aiTable;
        protected LayerMask targetLayer;
        protected float sightRange;
        protected MoveLimit moveLimit;

        ActionState state = ActionState.None;
        /// <summary>
        /// Holds GameObjects that IsValidTarget and SelectTarget's prior-object check both reject;
        /// AddExclusion also passes them to the aggro system.
        /// </summary>
        ArrayList exclusion = new ArrayList();
        bool initialized;
        bool firstTargetNotified;
        /// <summary>
        /// Skips the nextThink wait but not the startTime delay, which Update checks first.
        /// </summary>
        bool forceThink;
        float startTime;
        float nextThink;

        /// <summary>
        /// 다른 대상보다 먼저 노리는 대상.
        /// </summary>
        public ActionAgent PriorObject { get; set; }

        /// <summary>
        /// true 면 새 행동을 시작하지 않는다. (사용자가 직접 이동시키는 동안)
        /// </summary>
        public bool SkipAction { get; set; }

        /// <summary>
        /// 공격/스킬 중이면 true, 이동 중이거나 쉬는 중이면 false.
        /// </summary>
        public bool Action
        {
            // Chase does not count here, even though eventOnAction reports it as active.
            get { return state == ActionState.Action; }
        }

        public ActionState State
        {
            get { return state; }
        }

        public float SightRange
        {
            get { return sightRange; }
            set { sightRange = value; }
        }

        public ActionAgent Agent
        {
            get { return agent; }
        }

        public void Init(ActionAgent _agent, AData _aiTable, LayerMask _targetLayer, float _sightRange, MoveLimit _ml)
        {
            Init(_agent, _aiTable, _targetLayer, _sightRange, _ml, 0f);
        }

        /// <summary>
        /// Init must be called before Update does anything. Example: a delay of 1.5 at Time.time 10
        /// means no thinking until 11.5, and the first Think runs then because nextThink equals
        /// startTime. OnInit runs last, so overrides see every field set.
        /// </summary>
        public void Init(ActionAgent _agent, AData _aiTable, LayerMask _targetLayer, float _sightRange, MoveLimit _ml, float _delay)
        {
            agent = _agent;
            aiTable = _aiTable;
            targetLayer = _targetLayer;
            sightRange = _sightRange;
            moveLimit = _ml;
            startTime = Time.time + _delay;
            nextThink = startTime;
            initialized = true;

            OnInit();
        }

        protected virtual void OnInit()
        {
        }

        public void SetEnabled(bool _enabled)
        {
            SetEnabled(_enabled, true);
        }

        /// <summary>
        /// AI 를 켜고 끈다. _stopAction 이면 끌 때 하던 행동도 멈춘다.
        /// </summary>
        public void SetEnabled(bool _enabled, bool _stopAction)
        {
            // The running action and movement are stopped only when disabling with _stopAction and
            // an agent exists; otherwise the agent keeps its current action.
            if (!_enabled && _stopAction && agent != null)
            {
                agent.GetAC().StopAIUR();
                agent.GetAC().Stop();
                agent.Motor.Stop();
            }

            // Setting enabled to false stops Unity from calling Update. forceThink follows
            // _enabled, so re-enabling makes the AI think on the next frame instead of waiting out
            // nextThink.
            enabled = _enabled;
            forceThink = _enabled;

            if (!_enabled)
            {
                // (int)None is 0, so listeners receive (false, 0), unless the state was already
                // None, in which case nothing is raised.
                SetState(ActionState.None);
            }

            if (eventOnEnable != null)
            {
                eventOnEnable(_enabled);
            }
        }

        /// <summary>
        /// 행동 상태를 처음으로 되돌린다. (다음 생각에서 대상을 새로 고른다)
        /// </summary>
        public void InitActionState()
        {
            SetState(ActionState.None);
            forceThink = true;
        }

        /// <summary>
        /// 지금 바로 다음 행동을 고르게 한다.
        /// </summary>
        public void ForceActionState()
        {
            if (agent == null)
            {
                return;
            }

            // Think runs right away rather than on the next Update, but it still stops early if
            // the agent cannot act or an action is still playing.
            agent.GetAC().StopAIUR();
            InitActionState();
            Think();
        }

        /// <summary>
        /// _info[0] 의 GameObject 를 대상으로 새 행동을 시작한다.
        /// </summary>
        public void ForceNewAction(ArrayList _info)
        {
            if (agent == null || _info == null || _info.Count == 0)
            {
                return;
            }

            // Anything that is not a GameObject turns into null through the cast and is ignored.
            GameObject target = _info[0] as GameObject;
            if (target == null || !ActionAgent.IsTargetable(target))
            {
                return;
            }

            agent.Target = target;
            PlayDefault(target);
        }

        public void AddExclusion(ActionAgent _target)
        {
            // Duplicates are ignored. If the agent is not set yet, only the local list records the
            // exclusion.
            if (_target == null || exclusion.Contains(_target.gameObject))
            {
                return;
            }

            exclusion.Add(_target.gameObject);
            if (agent != null)
            {
                agent._AggroSystem.AddExclusion(_target.gameObject);
            }
        }

        /// <summary>
        /// 궁극기를 지금 자리에서 바로 쓴다.
        /// </summary>
        public void ForceUltimateSkill()
        {
            if (agent == null)
            {
                return;
            }

            AData data = CharacterTable.GetUltimateSkill(agent.TableData);
            if (data == null || !(agent.GetAC() as ActionController).CheckCoolTime(data))   // cooling: started already (a second start would only stop the first)
            {
                return;
            }

            // With no usable prior object, the agent's existing target is left as it is.
            GameObject target = GetPriorTarget();
            if (target != null)
            {
                agent.Target = target;
            }

            agent.GetAC().StopAIUR();
            agent.GetAC().Stop();
            // Played with no target, so it starts in place and the state is Action rather than
            // Chase.
            if (agent.GetAC().Play(data))
            {
                SetState(ActionState.Action);
            }
        }

        /// <summary>
        /// 우선 대상(PriorObject)에게 달려가서 궁극기를 쓴다.
        /// </summary>
        public void SetTargetBasedUltimateSkill()
        {
            if (agent == null)
            {
                return;
            }

            AData data = CharacterTable.GetUltimateSkill(agent.TableData);
            GameObject target = GetPriorTarget();
            // The fallback checks the cooldown again. While the skill is cooling nothing happens;
            // otherwise it is used in place with no prior target.
            if (data == null || target == null || !(agent.GetAC() as ActionController).CheckCoolTime(data))
            {
                ForceUltimateSkill();
                return;
            }

            agent.Target = target;
            agent.GetAC().StopAIUR();
            agent.GetAC().Stop();
            // Playing with a target makes the controller run to it first, hence Chase.
            if (agent.GetAC().Play(target, data))
            {
                SetState(ActionState.Chase);
            }
        }

        /// <summary>
        /// _index 번째 액티브 스킬을 _target 에게 쓴다 (_target 이 자신이면 (단축키가 고른 영웅) 대상 없이).
        /// </summary>
        public void ForceActiveSkill(ActionAgent _target, int _index)
        {
            if (agent == null)
            {
                return;
            }

            AData data = CharacterTable.GetActiveSkill(agent.TableData, _index);
            if (data == null || !(agent.GetAC() as ActionController).CheckCoolTime(data))
            {
                return;
            }

            agent.GetAC().StopAIUR();
            agent.GetAC().Stop();

            // Passing the agent itself or null, or a target that cannot be targeted, uses the
            // skill in place without a target.
            if (_target != null && _target != agent && _target.IsTargetable())
            {
                agent.Target = _target.gameObject;
                if (agent.GetAC().Play(_target.gameObject, data))
                {
                    SetState(ActionState.Chase);
                }
            }
            else if (agent.GetAC().Play(data))
            {
                SetState(ActionState.Action);
            }
        }

        protected void SetState(ActionState _state)
        {
            if (state == _state)
            {
                return;
            }

            state = _state;

            if (eventOnAction != null)
            {
                // Listeners get (true, 2) for Chase and (true, 3) for Action.
                eventOnAction(state == ActionState.Action || state == ActionState.Chase, (int)state);
            }
        }

        protected virtual void Update()
        {
            if (!initialized || agent == null || agent.gameObject == null)
            {
                return;
            }

            if (Time.time < startTime)
            {
                return;
            }

            if (!forceThink && Time.time < nextThink)
            {
                return;
            }

            Think();
        }

        void Think()
        {
            forceThink = false;
            // The timer is reset before the gates below, so a failed check still waits a full
            // interval. Example: a Think at 5.0 with an interval of 0.2 sets the next one to 5.2.
            nextThink = Time.time + ThinkInterval;

            if (!agent.IsActable() || !agent.CheckStateForAction())
            {
                return;
            }

            ActionController ac = agent.GetAC() as ActionController;

            // 행동 중이면 끝날 때까지 기다린다.
            if (agent.PlayingData != null || ac.ActionActive || ac.GoAction)
            {
                // After a Chase turns into a playing action, the next Think moves the state to
                // Action here.
                SetState(ActionState.Action);
                return;
            }

            // This comes after the playing check, so Action is still reported while SkipAction
            // holds back new actions.
            if (SkipAction)
            {
                return;
            }

            // 이동 제한 밖이면 돌아간다.
            if (moveLimit != null && moveLimit.IsOut(agent.transform.position))
            {
                // The destination is issued again on every Think for as long as the agent is
                // outside the limit.
                agent.Target = null;
                agent.GetAC().StopAIUR();
                agent.Go(moveLimit.center);
                SetState(ActionState.Return);
                return;
            }
            // Back inside the limit, the agent waits until its speed drops to 0.1 or less before
            // it looks for targets again.
            if (state == ActionState.Return && agent.Motor.Velocity.magnitude > 0.1f)
            {
                return;
            }

            GameObject target = SelectTarget();
            if (target == null)
            {
                // Follow means OnNoTarget started a move toward guardTarget; otherwise the agent
                // rests in Idle.
                agent.Target = null;
                if (OnNoTarget())
                {
                    SetState(ActionState.Follow);
                }
                else
                {
                    SetState(ActionState.Idle);
                }
                return;
            }

            if (agent.Target != target)
            {
                // Only a change of target interrupts the previous AI action.
                agent.GetAC().StopAIUR();
            }
            agent.Target = target;

            if (!firstTargetNotified)
            {
                firstTargetNotified = true;
                if (eventOnFirstTarget != null)
                {
                    eventOnFirstTarget(agent);
                }
            }

            // 이미 그 대상에게 달려가는 중이면 그대로 둔다.
            if (state == ActionState.Chase && agent.Motor.Velocity.magnitude > 0.1f)
            {
                return;
            }

            AData skill = SelectSkill(target);
            // A table skill is tried first and the default attack is the fallback. PlayDefault
            // already sets Chase, so the SetState below is then a no-op.
            bool played = skill != null ? agent.GetAC().Play(target, skill) : false;
            if (!played)
            {
                played = PlayDefault(target);
            }

            if (played)
            {
                SetState(ActionState.Chase);
            }
        }

        bool PlayDefault(GameObject _target)
        {
            // Example: a combo probability of 0.7 means the combo restarts from its first hit
            // about 30% of the time. With SkipSkill set, the combo is never reset here.
            if (agent.SkipSkill == false && UnityEngine.Random.value > GetComboProb())
            {
                // 콤보를 이어가지 않을 때는 처음부터.
                (agent.GetAC() as ActionController)._ComboDatas.Reset();
            }

            if (agent.GetAC().Play(_target))
            {
                SetState(ActionState.Chase);
                return true;
            }
            return false;
        }

        float GetComboProb()
        {
            if (aiTable == null)
            {
                return 1f;
            }

            // Values above 1 are read as percentages, so 70 becomes 0.7. Zero or negative values
            // become 1, and because Random.value never exceeds 1, the combo is then never reset.
            float prob = aiTable.GetValueSingle(AIDataKey.combo_prob);
            if (prob > 1f)
            {
                prob *= 0.01f;
            }
            return prob > 0f ? prob : 1f;
        }

        /// <summary>
        /// 대상이 없을 때. 지킬 대상이 있으면 그 곁으로 간다.
        /// </summary>
        protected virtual bool OnNoTarget()
        {
            if (guardTarget == null)
            {
                return false;
            }

            Vector3 diff = guardTarget.transform.position - agent.transform.position;
            diff.y = 0f;
            // Example: a sight range of 10 gives a threshold of 5, while a sight range of 3 gives
            // 1.5, which is raised to 2. Only horizontal distance counts.
            if (diff.magnitude > Mathf.Max(2f, sightRange * 0.5f))
            {
                agent.Go(guardTarget.transform.position);
                return true;
            }

            // Close enough: the agent stops, and returning false lets Think report Idle.
            agent.Motor.Stop();
            return false;
        }

        protected GameObject GetPriorTarget()
        {
            // A prior object is usable only while it can be targeted; otherwise callers fall back
            // to other targets.
            if (PriorObject != null && PriorObject.gameObject != null && PriorObject.IsTargetable())
            {
                return PriorObject.gameObject;
            }
            return null;
        }

        bool IsValidTarget(GameObject _go)
        {
            if (_go == null || _go == agent.gameObject)
            {
                return false;
            }

            if (exclusion.Contains(_go))
            {
                return false;
            }

            if (!ActionAgent.IsTargetable(_go))
            {
                return false;
            }

            // The layer passes if its bit is in targetLayer or the agent can attack that layer.
            // Example: layer 8 is tested against bit 256.
            return (targetLayer.value & (1 << _go.layer)) != 0 || agent.IsAttackable(_go.layer);
        }

        /// <summary>
        /// 기준 위치. 지킬 대상이 있으면 그 위치에서 시야를 잰다.
        /// </summary>
        protected Vector3 GetSightCenter()
        {
            if (guardTarget != null)
            {
                // When a guard target exists, sight checks and the nearest-target search are
                // measured from the guard rather than from the agent.
                return guardTarget.transform.position;
            }
            return agent.transform.position;
        }

        protected virtual GameObject SelectTarget()
        {
            GameObject prior = GetPriorTarget();
            // A prior object skips the sight and layer checks; only exclusion and targetability
            // apply.
            if (prior != null && !exclusion.Contains(prior))
            {
                return prior;
            }

            // 지금 대상 유지 / 어그로가 더 높은 대상으로 교체.
            GameObject current = IsValidTarget(agent.Target) ? agent.Target : null;
            // An aggro result wins even outside sight range, because InSight is not applied to it.
            GameObject aggro = agent._AggroSystem.Check(current);
            if (IsValidTarget(aggro))
            {
                return aggro;
            }

            if (current != null && InSight(current))
            {
                return current;
            }

            // 시야 안의 가장 가까운 적.
            if (!IsHostile() && agent._AggroSystem.Targets.Count == 0)
            {
                return null;
            }

            return SearchNearest();
        }

        bool IsHostile()
        {
            if (aiTable == null)
            {
                return true;
            }
            // hostile_check : 1 이면 시야 안의 적을 스스로 찾는다. 0 이면 공격받기 전까지 가만히 있는다.
            return aiTable.GetValueInt(AIDataKey.hostile_check) != 0;
        }

        bool InSight(GameObject _go)
        {
            // A sightRange of 0 or less falls back to the agent's own sight range. This distance
            // is full 3D, unlike MoveLimit.IsOut.
            float range = sightRange > 0f ? sightRange : agent.GetSightRange();
            return (_go.transform.position - GetSightCenter()).magnitude <= range;
        }

        GameObject SearchNearest()
        {
            GameObject nearest = null;
            float min = float.MaxValue;
            Vector3 center = GetSightCenter();

            // Scans every active container on each call. Only a strictly smaller distance replaces
            // the best so far, so on ties the first one found is kept.
            foreach (ActionAgentContainer aac in Object.FindObjectsOfType<ActionAgentContainer>())
            {
                if (aac == null || aac.Agent == null)
                {
                    continue;
                }

                GameObject go = aac.Agent.gameObject;
                if (!IsValidTarget(go) || !InSight(go))
                {
                    continue;
                }

                float dist = (go.transform.position - center).magnitude;
                if (dist < min)
                {
                    min = dist;
                    nearest = go;
                }
            }

            return nearest;
        }

        /// <summary>
        /// AI 테이블의 스킬 슬롯(1~count_skill)마다 조건과 확률을 보고 쓸 스킬을 고른다.
        /// skill_condition_type : 0 조건 없음, 1 내 HP 비율 이하, 2 대상 HP 비율 이하, 3 대상과의 거리 이하.
        /// (HP 비율은 0~1, 1 보다 크면 퍼센트로 본다)
        /// </summary>
        protected virtual AData SelectSkill(GameObject _target)
        {
            if (aiTable == null || agent.SkipSkill)
            {
                return null;
            }

            ActionController ac = agent.GetAC() as ActionController;

            // Slots are checked in order and the first that passes every check wins, so earlier
            // slots have priority. Example: if slots 1 and 2 both have 50% and are eligible, slot
            // 1 is picked 50% of the time, slot 2 25%, and neither 25%.
            for (int i = 1; i <= AIDataKey.count_skill; ++i)
            {
                float prob = aiTable.GetValueSingle(AIDataKey.skill_prob + Define.String.ArraySep + i);
                if (prob <= 0f)
                {
                    continue;
                }
                if (prob > 1f)
                {
                    prob *= 0.01f;
                }

                AData skill = CharacterTable.GetActiveSkill(agent.TableData, i);
                if (skill == null)
                {
                    continue;
                }

                // 파티(영웅/가디언)는 서번트가 배운 스킬만 쓴다 (스킬 레벨을 서번트에서 읽는다).
                if (CharacterTable.IsParty(agent.gameObject, agent.TableData) && agent._Servant.GetSkill(skill.GetValueInt(SkillTableKey.act_id)) == null)
                {
                    continue;
                }

                if (!ac.CheckCoolTime(skill))
                {
                    continue;
                }

                int condType = aiTable.GetValueInt(AIDataKey.skill_condition_type + Define.String.ArraySep + i);
                float condValue = aiTable.GetValueSingle(AIDataKey.skill_condition_value + Define.String.ArraySep + i);
                if (!CheckCondition(condType, condValue, _target))
                {
                    continue;
                }

                // The random roll comes last, so only slots that pass the cooldown and condition
                // checks use up a roll.
                if (UnityEngine.Random.value > prob)
                {
                    continue;
                }

                return skill;
            }

            return null;
        }

        bool CheckCondition(int _type, float _value, GameObject _target)
        {
            // The percentage scaling applies to the HP conditions only. Type 3 compares the raw
            // value as a distance, so 30 means 30% HP for types 1 and 2 but 30 units for type 3.
            float rate = _value > 1f ? _value * 0.01f : _value;
            switch (_type)
            {
                case 1:
                    return agent._Stat.HPRate <= rate;
                case 2:
                    {
                        ActionAgent ta = ActionAgent.Get(_target);
                        return ta != null && ta._Stat.HPRate <= rate;
                    }
                case 3:
                    return (_target.transform.position - agent.transform.position).magnitude <= _value;
            }
            // Type 0 and any unlisted type always pass.
            return true;
        }

        protected virtual void OnEnable()
        {
            // Covers enabling through the component's enabled flag as well as SetEnabled, so the
            // AI thinks again on the next frame.
            forceThink = true;
        }
    }
}
