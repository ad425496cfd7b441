/*
 * Turns a table index into the ability object that handles it, passing every argument on
 * unchanged. Several indexes share one class.
 */
namespace Torvaria
{
    /// <summary>
    /// AbilityIndex 로 능력을 만든다.
    /// </summary>
    public static class Ability
    {
        public static ABaseAbility Create(ActionAgent _owner, EffectData _ed, int _index, int _slot, float[] _values, float _growth)
        {
            AbilityIndex index = (AbilityIndex)_index;
            switch (index)
            {
                case AbilityIndex.Damage:
                    return new AbilDamage(_owner, _ed, index, _slot, _values, _growth);
                case AbilityIndex.Healing:
                case AbilityIndex.BloodSucking:
                    return new AbilHealing(_owner, _ed, index, _slot, _values, _growth);
                case AbilityIndex.ChangeParameter:
                case AbilityIndex.Aura:
                case AbilityIndex.EnhanceSkill:
                    return new AbilChangeParameter(_owner, _ed, index, _slot, _values, _growth);
                case AbilityIndex.Incapacitation:
                    return new AbilIncapacitation(_owner, _ed, index, _slot, _values, _growth);
                case AbilityIndex.Resurrection:
                    return new AbilResurrection(_owner, _ed, index, _slot, _values, _growth);
                default:
                    // Every index without its own case ends here, including values outside the
                    // enum such as 0. AbilState's default branch then does nothing but mark itself
                    // applied.
                    return new AbilState(_owner, _ed, index, _slot, _values, _growth);
            }
        }
    }
}
