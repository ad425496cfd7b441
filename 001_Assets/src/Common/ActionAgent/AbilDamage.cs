/*
 * Deals one hit of damage to the owner on Set and again on every Reset. It then raises a Damaged
 * event on the owner and, for skill hits from another agent, a Hit event on the attacker.
 */
using Fensanix.Action;

namespace Torvaria
{
    /// <summary>
    /// 피해. value_1 : 기본 피해, value_2 : 공격력 계수 (고정 피해면 퍼센트 여부), value_3 : 0 물리, 1 마법, 2 고정.
    /// 반복 이펙트면 틱마다(Reset) 다시 준다.
    /// </summary>
    public class AbilDamage : ABaseAbility
    {
        public AbilDamage(ActionAgent _owner, EffectData _ed, AbilityIndex _index, int _slot, float[] _values, float _growth)
            : base(_owner, _ed, _index, _slot, _values, _growth)
        {
        }

        public override void Set()
        {
            Apply();
        }

        public override void Reset()
        {
            Apply();
        }

        void Apply()
        {
            Stat stat = OwnerStat;
            // No damage and no events happen when the owner cannot be targeted or is invincible,
            // so an Invincible ability set by AbilState blocks every tick.
            if (stat == null || !owner.IsTargetable() || owner.Invincible)
            {
                return;
            }

            bool cri = false;
            // The damage kind is the third value truncated to int: 1 is magical, 2 is fixed, and
            // anything else, including 0 or 3, is physical. Fixed damage never reports a critical.
            switch ((int)values[2])
            {
                case 1:
                    cri = stat.SetMagicalDamage(ed, values);
                    break;
                case 2:
                    stat.SetFixedDamage(ed, values);
                    break;
                default:
                    cri = stat.SetPhysicalDamage(ed, values);
                    break;
            }

            UnityEngine.GameObject attacker = ed.actionAgent != null ? ed.actionAgent.gameObject : null;
            owner.NotifyEvent(AActionAgent.NotifyEventID.Damaged, cri, attacker);
            // Self-hits and effects without skill data leave LastHitInfo unchanged and send no Hit
            // event to the caster.
            if (ed.actionAgent != null && ed.actionAgent != owner && ed.skillData != null)
            {
                ed.actionAgent.LastHitInfo = new ActionAgent.HitInfo(cri, owner, ed);
                ed.actionAgent.NotifyEvent(AActionAgent.NotifyEventID.Hit, cri, owner.gameObject, ed.skillData);
            }
        }
    }
}
