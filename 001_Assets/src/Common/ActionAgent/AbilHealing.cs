/*
 * Heals on Set and again on each Reset. For BloodSucking the healed agent is the effect's caster
 * instead of the owner the effect landed on.
 */
namespace Torvaria
{
    /// <summary>
    /// 회복. value_1 : 기본 회복량, value_2 : 마법 공격력 계수, value_3 : 1 이면 value_1 은 최대 HP 비율.
    /// (흡혈은 시전자가 회복한다)
    /// </summary>
    public class AbilHealing : ABaseAbility
    {
        public AbilHealing(ActionAgent _owner, EffectData _ed, AbilityIndex _index, int _slot, float[] _values, float _growth)
            : base(_owner, _ed, _index, _slot, _values, _growth)
        {
        }

        ActionAgent Target
        {
            get
            {
                // If the effect has no casting agent, BloodSucking falls back to healing the
                // owner.
                if (index == AbilityIndex.BloodSucking && ed.actionAgent != null)
                {
                    return ed.actionAgent;
                }
                return owner;
            }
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
            ActionAgent target = Target;
            // A target that fails IsActable gets no healing.
            if (target == null || !target.IsActable())
            {
                return;
            }

            Stat stat = target._Stat as Stat;
            if (stat != null)
            {
                stat.SetHealing(ed, values);
            }
        }
    }
}
