/*
 * Numbers the ability kinds read from the skill effect table. Members after Damage count up by one
 * to Reflection at 22, and Resurrection is pinned at 25, so inserting or reordering members
 * changes which ability a table number selects.
 */
namespace Torvaria
{
    /// 스킬 이펙트가 거는 능력의 종류 (Table_SkillEffect 의 index_N, 0 은 없음)
    public enum AbilityIndex
    {
        Damage = 1,
        RemoveCollider,
        Healing,
        Invincible,
        ChangeParameter,
        DecreaseCoolTime,
        BloodSucking,
        Aura,
        DecreaseDamage,
        EnhanceSkill,
        SetAbnormalState,
        OccurEffect,
        Provocation,
        ReleaseAllAbnormalStates,
        AddAggro,
        MoveDisabled,
        Paralysis,
        Stun,
        DevilTrigger,
        Incapacitation,
        Absorb,
        Reflection,
        Resurrection = 25,      // 부활 (EffectData.IsAbilResurrection)
    }
}
