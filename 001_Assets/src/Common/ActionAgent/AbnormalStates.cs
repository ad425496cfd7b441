/*
 * Tracks timed abnormal states on one agent, at most one per type, in a table keyed by type.
 * SetState reads the state's table row and scales its duration by, or rolls against, the agent's
 * resistance. It then either extends an existing state or adds a new one with its FX and applies
 * its effect. An update handler registered in Init counts each state down, clears expired ones,
 * and clears all of them once the agent can no longer act. Stun drives the agent's paralysis flag,
 * slow and cold drive its movement speed, and other types only carry FX.
 */
using System.Collections;
using UnityEngine;
using Fensanix;
using Fensanix.Action;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    /// <summary>
    /// 캐릭터에 걸린 상태이상 (Table_AbnormalState : 화상, 빙결, 감전, 둔화, 기절).
    /// 종류(status_type)마다 하나씩, 이펙트의 tic 동안 유지된다.
    /// 저항(resist_style) : 1 저항만큼 지속 시간이 줄고, 2 저항 확률로 걸리지 않는다.
    /// </summary>
    public class AbnormalStates : InstanceArchive.IInstace
    {
        public static float DefaultDuration = 3f;
        public static float SlowSpeedScale = 0.5f;
        public static float ColdSpeedScale = 0.7f;

        class State
        {
            public int id;
            public SkillTable.AbnormalStateType type;
            public float time;
            public GameObject fx;
        }

        ActionAgent agent;
        Hashtable states = new Hashtable();     // AbnormalStateType -> State

        /// <summary>
        /// Expects the owning ActionAgent as the first parameter and hooks the per-frame update.
        /// Until this runs, SetState returns at once because agent is null.
        /// </summary>
        public void Init(params object[] _params)
        {
            agent = _params[0] as ActionAgent;
            agent.MBEvents.AddEvent(MonoBehaviourEvents.UpdateEvent, OnUpdate);
        }

        public bool Contains(SkillTable.AbnormalStateType _type)
        {
            return states.Contains(_type);
        }

        /// <summary>
        /// Fire, cold, shock and slow have their own resistance; every other type, including stun,
        /// uses the stun resistance.
        /// </summary>
        static Stat.Parameter.ElementIndex GetResistIndex(SkillTable.AbnormalStateType _type)
        {
            switch (_type)
            {
                case SkillTable.AbnormalStateType.Fire: return Stat.Parameter.ElementIndex.RES_FIRE;
                case SkillTable.AbnormalStateType.Cold: return Stat.Parameter.ElementIndex.RES_COLD;
                case SkillTable.AbnormalStateType.ElectricShock: return Stat.Parameter.ElementIndex.RES_ELEC;
                case SkillTable.AbnormalStateType.Slow: return Stat.Parameter.ElementIndex.RES_SLOW;
                default: return Stat.Parameter.ElementIndex.RES_STUN;
            }
        }

        public void SetState(EffectData _ed, int _id)
        {
            if (agent == null || agent.gameObject == null || !agent.IsActable())
            {
                return;
            }

            AData td = GameDataRepository.Inst.GetSkillAbnormalStateTableData(_id);
            if (td == null)
            {
                return;
            }

            SkillTable.AbnormalStateType type = (SkillTable.AbnormalStateType)td.GetValueInt(SkillAbnormalStateKey.status_type);
            // All is the clear-everything marker for ClearState and cannot be set as a state.
            if (type == SkillTable.AbnormalStateType.All)
            {
                return;
            }

            // Without an effect, or with a tic of 0, the state lasts DefaultDuration, which is 3
            // seconds.
            float duration = _ed != null && _ed.GetTic() > 0f ? _ed.GetTic() : DefaultDuration;
            float resist = (agent._Stat as Stat).GetTotalValue(GetResistIndex(type));
            // Resistance above 1 is read as percent and then clamped to 0..1, so 25 becomes 0.25
            // and 150 becomes 1.
            if (resist > 1f)
            {
                resist *= 0.01f;
            }
            resist = Mathf.Clamp01(resist);

            switch ((SkillTable.AbnormalStateResStyle)td.GetValueInt(SkillAbnormalStateKey.resist_style))
            {
                case SkillTable.AbnormalStateResStyle.ReduceDuration:
                    // With resist 0.25 and a 4 second tic, the state lasts 3 seconds; full
                    // resistance gives 0, and the state is then dropped below.
                    duration *= 1f - resist;
                    break;
                case SkillTable.AbnormalStateResStyle.Occur:
                    // Resist 0.3 means a 30 percent chance that the state is not applied at all;
                    // on success the full duration is kept.
                    if (Random.value < resist)
                    {
                        return;
                    }
                    break;
            }

            if (duration <= 0f)
            {
                return;
            }

            State state = states[type] as State;
            if (state != null)
            {
                // 같은 종류는 시간만 갱신.
                state.time = Mathf.Max(state.time, duration);
                return;
            }

            state = new State();
            state.id = _id;
            state.type = type;
            state.time = duration;
            states.Add(type, state);

            string fxPath = td.GetValue(SkillAbnormalStateKey.fx_path);
            if (!string.IsNullOrEmpty(fxPath))
            {
                state.fx = Util.InstantiateResource(fxPath, agent.transform);
            }

            if (TextFX.Inst != null)
            {
                TextFX.Inst.SetAbnormalState(agent.transform, type);
            }

            // Apply runs after the state is in the table, so UpdateSpeed already counts it.
            Apply(type, true);
        }

        void Apply(SkillTable.AbnormalStateType _type, bool _on)
        {
            switch (_type)
            {
                case SkillTable.AbnormalStateType.Stun:
                    agent.Paralysis = _on;
                    break;
                case SkillTable.AbnormalStateType.Slow:
                case SkillTable.AbnormalStateType.Cold:
                    UpdateSpeed();
                    break;
            }
        }

        void UpdateSpeed()
        {
            // Speed is rebuilt from the original speed each time: slow alone gives 0.5, cold alone
            // 0.7, and both 0.35 times OrgSpeed. Clearing one type therefore restores the other's
            // factor alone.
            float scale = 1f;
            if (states.Contains(SkillTable.AbnormalStateType.Slow))
            {
                scale *= SlowSpeedScale;
            }
            if (states.Contains(SkillTable.AbnormalStateType.Cold))
            {
                scale *= ColdSpeedScale;
            }
            agent.Motor.SetSpeed(agent.Motor.OrgSpeed * scale);
        }

        public void ClearState(int _type)
        {
            if (_type == (int)SkillTable.AbnormalStateType.All)
            {
                ClearAllStates();
                return;
            }

            SkillTable.AbnormalStateType type = (SkillTable.AbnormalStateType)_type;
            State state = states[type] as State;
            if (state == null)
            {
                return;
            }

            // The state is removed before Apply(false) so that UpdateSpeed no longer counts it.
            // The effect is not reverted when the agent's object is gone.
            states.Remove(type);
            DestroyFX(state);
            if (agent.gameObject != null)
            {
                Apply(type, false);
            }
        }

        public void ClearAllStates()
        {
            // Keys are copied first because ClearState removes entries from the table being
            // walked.
            foreach (SkillTable.AbnormalStateType type in new ArrayList(states.Keys))
            {
                ClearState((int)type);
            }
        }

        public void ClearFX()
        {
            // Only the FX objects are destroyed; the states themselves and their timers stay.
            foreach (State state in states.Values)
            {
                DestroyFX(state);
            }
        }

        static void DestroyFX(State _state)
        {
            if (_state.fx != null)
            {
                Object.Destroy(_state.fx);
                _state.fx = null;
            }
        }

        void OnUpdate(object[] _params)
        {
            if (states.Count == 0)
            {
                return;
            }

            // The first event parameter is the elapsed time. Expired types are collected and
            // cleared after the loop, because clearing inside it would change the table while it
            // is being enumerated.
            float delta = (float)_params[0];
            ArrayList ends = new ArrayList();
            foreach (State state in states.Values)
            {
                state.time -= delta;
                if (state.time <= 0f)
                {
                    ends.Add(state.type);
                }
            }

            foreach (SkillTable.AbnormalStateType type in ends)
            {
                ClearState((int)type);
            }

            // Once the agent stops being actable, every remaining state and its effect is cleared,
            // even if time is left.
            if (!agent.IsActable())
            {
                ClearAllStates();
            }
        }
    }
}
