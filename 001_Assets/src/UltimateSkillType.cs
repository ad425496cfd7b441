namespace Torvaria
{
    /// <summary>
    /// 캐릭터 테이블의 ultimate_skill_type 값. (CharacterTable.GetUltimateSkillType)
    /// </summary>
    public enum UltimateSkillType
    {
        Immediately = 0,            // 즉시 발동
        /// <summary>
        /// Aliases share the value of the name they copy, so a switch can only list one of each
        /// pair.
        /// </summary>
        Instant = Immediately,
        TerrainTarget = 1,          // 지형(영역) 지정
        AreaTarget = TerrainTarget,
        ObjectTarget = 2,           // 대상 지정
    }
}
