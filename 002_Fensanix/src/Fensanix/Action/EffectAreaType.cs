namespace Fensanix.Action
{
    /// 이펙트 범위 (skill_table 의 area_type)
    public enum EffectAreaType
    {
        Circle = 0,
        Semicircle = 1,
        Rectangle = 2,
        Semirectangle = 3,
        Sector = 4,
        RectCenter = 5,
        RectEnd = 6,
    }
}
