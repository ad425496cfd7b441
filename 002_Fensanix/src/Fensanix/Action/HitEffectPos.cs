namespace Fensanix.Action
{
    /// 히트 이펙트를 붙이는 위치
    public enum HitEffectPos
    {
        Target,
        Ground,
    }
}
