namespace Torvaria
{
    /// 길드 스킬의 종류 (길드의 skill[0..2] 순서)
    public enum GuildSkillType
    {
        Exp = 1,
        Gold = 2,
        Prisoner = 3,
        /// 아이템 획득 (= Prisoner: 둘 다 "$$ItemGain")
        Item = Prisoner,
    }
}
