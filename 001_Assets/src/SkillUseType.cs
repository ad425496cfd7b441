namespace Torvaria
{
    /// <summary>
    /// 스킬 테이블의 use_type 값. (SkillTable.UseType 과 같은 값)
    /// </summary>
    public enum SkillUseType
    {
        NormalAttack = 0,   // 평타 (콤보)
        Active = 1,         // 액티브 (버튼)
        Passive = 2,        // 패시브
    }
}
