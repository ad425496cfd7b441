/*
 * Applies a stat change built from the ability's three values to the owner and reverts it on
 * release. An applied flag pairs each change with at most one revert.
 */
namespace Torvaria
{
    /// <summary>
    /// 능력치 변경. value_1 : 변화량 (음수면 디버프), value_2 : Stat.Parameter.ElementIndex, value_3 : Stat.Parameter.TypeIndex.
    /// 유지되는 동안 버프 아이콘을 단다.
    /// </summary>
    public class AbilChangeParameter : ABaseAbility
    {
        bool applied;

        public AbilChangeParameter(ActionAgent _owner, EffectData _ed, AbilityIndex _index, int _slot, float[] _values, float _growth)
            : base(_owner, _ed, _index, _slot, _values, _growth)
        {
        }

        public override void Set()
        {
            Stat stat = OwnerStat;
            // The applied flag makes a second Set a no-op, so a refreshed or repeated effect
            // cannot stack the same change twice.
            if (stat == null || applied)
            {
                return;
            }

            stat.ChangeParameter(values);
            stat.UpdateParam();
            applied = true;

            if (TextFX.Inst != null)
            {
                TextFX.Inst.SetAbilityChanging(owner.transform, values);
            }

            // A buff icon is added only for lasting effects, those with a positive tic and a
            // repeat of at most 1; one-shot changes get no icon.
            if (BuffIconSorter.Inst != null && IsLasting)
            {
                BuffIconSorter.Inst.AddBuff(owner, this);
            }
        }

        public override void Release()
        {
            if (!applied)
            {
                return;
            }
            applied = false;

            Stat stat = OwnerStat;
            if (stat != null)
            {
                // Release reverses the same values array that was given to ChangeParameter, growth
                // included.
                stat.ReleaseParameter(values);
                stat.UpdateParam();
            }

            if (BuffIconSorter.Inst != null && owner.gameObject != null)
            {
                BuffIconSorter.Inst.RemoveBuff(owner, this);
            }
        }
    }
}
