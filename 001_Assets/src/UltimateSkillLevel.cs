namespace Torvaria
{
    /// <summary>
    /// 궁극기 스킬 레벨.
    /// </summary>
    public enum UltimateSkillLevel
    {
        /// <summary>
        /// Starts at 1. default(UltimateSkillLevel) is 0, which has no name.
        /// </summary>
        lv1 = 1,
        lv2 = 2,
        lv3 = 3,
    }
}
