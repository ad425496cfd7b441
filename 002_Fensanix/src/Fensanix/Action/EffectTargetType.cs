namespace Fensanix.Action
{
    /// 이펙트 대상 (skill_effect 의 target)
    public enum EffectTargetType
    {
        None = -1,
        Self = 0,
        Hostile = 1,
        All = 2,
        Friend = 3,
    }
}
