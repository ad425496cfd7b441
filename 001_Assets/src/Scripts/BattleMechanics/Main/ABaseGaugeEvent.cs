/*
 * Tracks an ultimate-skill gauge for one agent and reports when it becomes full. Init hooks the
 * agent's damaged, hit and per-frame update events, and Release unhooks them. Damage taken and
 * hits landed both go through FillGauge, which caps the gauge at Define.Value.GaugeEventMax and
 * raises OnFullGauge and eventOnFullGauge once each time the gauge reaches the cap. DecGauge
 * lowers the gauge and re-arms that notice. Subclasses add their UI and behaviour through OnInit,
 * OnClear, OnFillGauge, OnFullGauge, Update and PostEffectPos.
 */
using UnityEngine;

using Fensanix;
using Fensanix.Action;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    /// <summary>
    /// 궁극기 게이지. (영웅: DevilTrigger, 파수병: ServantUltimateSkill)
    /// 맞으면(받은 피해 비율만큼) 그리고 때리면(스킬의 gauge_up 만큼) 차고,
    /// Define.Value.GaugeEventMax 에 이르면 OnFullGauge / eventOnFullGauge.
    /// </summary>
    public abstract class ABaseGaugeEvent
    {
        protected ActionAgent agent;
        protected float gauge;

        /// <summary>
        /// Latch for the full notice: set when the gauge reaches the cap, and cleared by FillGauge
        /// or DecGauge whenever the gauge is below the cap.
        /// </summary>
        bool full;

        public event Util.BaseDelegate eventOnFullGauge;

        public ActionAgent Agent
        {
            get { return agent; }
        }

        public float Gauge
        {
            get { return gauge; }
        }

        public bool FullGauge
        {
            get { return gauge >= Define.Value.GaugeEventMax; }
        }

        /// <summary>
        /// 게이지가 찰 때 FX 를 붙이는 곳.
        /// </summary>
        public virtual Transform PostEffectPos
        {
            get { return null; }
        }

        /// <summary>
        /// _params : 하위 클래스가 쓰는 UI (게이지 스프라이트, ..., FX 위치)
        /// </summary>
        public void Init(AActionAgent _agent, params object[] _params)
        {
            // Unhooks the previous agent before a new one is assigned; without this, a second Init
            // on the same agent would subscribe every handler twice and fill the gauge twice per
            // event.
            Release();

            agent = _agent as ActionAgent;
            gauge = 0f;
            full = false;

            if (agent != null)
            {
                agent.eventOnDamaged += OnDamagedEvent;
                agent.eventOnHit += OnHitEvent;
                if (agent.MBEvents != null)
                {
                    agent.MBEvents.AddEvent(MonoBehaviourEvents.UpdateEvent, OnUpdateEvent);
                }
            }

            // Subclasses never receive a null array from Init; a missing argument list arrives as
            // an empty one.
            OnInit(_params == null ? new object[0] : _params);
        }

        public void Clear()
        {
            Release();
            OnClear();
            // Only Clear drops outside subscribers of eventOnFullGauge; Init keeps them.
            eventOnFullGauge = null;
        }

        /// <summary>
        /// Leaves the agent field set, so Agent still returns the old agent after Clear.
        /// </summary>
        void Release()
        {
            if (agent == null)
            {
                return;
            }

            agent.eventOnDamaged -= OnDamagedEvent;
            agent.eventOnHit -= OnHitEvent;
            if (agent.MBEvents != null)
            {
                agent.MBEvents.RemoveEvent(MonoBehaviourEvents.UpdateEvent, OnUpdateEvent);
            }
        }

        protected virtual void OnInit(params object[] _params)
        {
        }

        protected virtual void OnClear()
        {
        }

        void OnDamagedEvent(params object[] _params)
        {
            OnDamaged(_params);
        }

        void OnHitEvent(params object[] _params)
        {
            OnHit(_params);
        }

        void OnUpdateEvent(params object[] _params)
        {
            Update(Time.deltaTime);
        }

        /// <summary>
        /// 맞았을 때: 최대 HP 에 대한 받은 피해 비율만큼 찬다.
        /// </summary>
        protected virtual void OnDamaged(object[] _params)
        {
            // A dead or non-actable agent gains no gauge from hits taken.
            if (agent == null || !agent.IsActable())
            {
                return;
            }

            Stat stat = agent._Stat as Stat;
            if (stat == null || stat.HPMax <= 0f)
            {
                return;
            }

            // Example: HPMax 1000 and LastDamage 100 give a rate of 0.1, so the fill is 0.1 ×
            // GaugeEventMax × realGaugeEventOnDamaged. HPMax of 0 or less returns earlier, which
            // avoids dividing by zero.
            float rate = stat.LastDamage / stat.HPMax;
            FillGauge(rate * Define.Value.GaugeEventMax * Define.Value.realGaugeEventOnDamaged);
        }

        /// <summary>
        /// 때렸을 때: 쓰고 있는 스킬의 gauge_up 만큼 찬다.
        /// </summary>
        protected virtual void OnHit(object[] _params)
        {
            if (agent == null || !agent.IsActable())
            {
                return;
            }

            // (bool _cri, GameObject _target, AData _skillData)
            AData skillData = _params != null && _params.Length > 2 ? _params[2] as AData : null;
            // If the hit carries no skill data in the third parameter, the skill the agent is
            // currently playing is used instead.
            if (skillData == null)
            {
                skillData = agent.PlayingData;
            }
            if (skillData == null)
            {
                return;
            }

            // 궁극기 자신으로는 차지 않는다.
            if (skillData == CharacterTable.GetUltimateSkill(agent.TableData))
            {
                return;
            }

            // The fill is the skill table's gauge_up value scaled by realGaugeEventOnSkill. A zero
            // or negative result adds nothing, because FillGauge ignores it.
            FillGauge(skillData.GetValueSingle(SkillTableKey.gauge_up) * Define.Value.realGaugeEventOnSkill);
        }

        /// <summary>
        /// 게이지를 채운다.
        /// </summary>
        public void FillGauge(float _amount)
        {
            // FillGauge only ever raises the gauge. For amounts of zero or less, OnFillGauge is
            // not called either.
            if (_amount <= 0f)
            {
                return;
            }

            // Example: with a cap of 100, gauge 90 and amount 30, the gauge becomes 100, not 120.
            gauge = Mathf.Min(Define.Value.GaugeEventMax, gauge + _amount);
            OnFillGauge();

            if (!FullGauge)
            {
                full = false;
                return;
            }

            // Further fills while the gauge is already capped return here, so the full notice is
            // not repeated until the gauge has dropped below the cap.
            if (full)
            {
                return;
            }

            full = true;
            OnFullGauge();
            if (eventOnFullGauge != null)
            {
                eventOnFullGauge();
            }
        }

        /// <summary>
        /// Floors at 0 and does not call OnFillGauge. Dropping below the cap re-arms the full
        /// notice for the next FillGauge.
        /// </summary>
        protected virtual void DecGauge(float _amount)
        {
            gauge = Mathf.Max(0f, gauge - _amount);
            if (!FullGauge)
            {
                full = false;
            }
        }

        protected virtual void OnFillGauge()
        {
        }

        protected virtual void OnFullGauge()
        {
        }

        /// <summary>
        /// 매 프레임. (에이전트의 Update 이벤트로 불린다)
        /// </summary>
        public virtual void Update(float _delta)
        {
        }

        /// <summary>
        /// 게이지가 가득 찼을 때의 FX : [0] 찰 때 한 번, [1] 가득 찬 동안.
        /// </summary>
        protected string[] GetUltimateSkillFullFX()
        {
            // Index 0 is the one-shot effect and index 1 is the looping effect, which is the same
            // path with "_Loop" appended.
            return new string[]
            {
                Define.EffectPath.UI_UltimateHeroGauge,
                Define.EffectPath.UI_UltimateHeroGauge + "_Loop",
            };
        }

        /// <summary>
        /// 게이지를 채울 때의 FX.
        /// </summary>
        public string GetFillGaugeFX()
        {
            return Define.EffectPath.UI_UltimateHeroGauge;
        }
    }
}
