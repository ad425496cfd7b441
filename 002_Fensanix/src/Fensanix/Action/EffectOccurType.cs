namespace Fensanix.Action
{
    /// 이펙트 발생 시점 (skill_table 의 occur_type)
    public enum EffectOccurType
    {
        eOnEvent = 0,
        Damaged = 1,
        CriDamaged = 2,
        Hit = 3,
        OnlyCri = 4,
        BelowHP = 5,
        IncludeSkill = 6,
        CheckCollider = 7,
    }
}
