namespace Torvaria
{
    /// <summary>
    /// 캐릭터 테이블의 class_type 값. (CharacterTable.GetClassType)
    /// ServantTable.GetTypeByClassType 이 이것을 탱커(1), 딜러(2), 서포터(3) 로 묶는다.
    /// </summary>
    public enum ClassType
    {
        None = 0,
        PhyiscalTanker = 1,         // 물리 탱커
        /// <summary>
        /// This is the same value 1 as PhyiscalTanker. Both names compare equal.
        /// </summary>
        PhysicalTanker = PhyiscalTanker,
        MagicTanker = 2,            // 마법 탱커
        PhyiscalShortDealer = 3,    // 물리 근거리 딜러
        PhyiscalLongDealer = 4,     // 물리 원거리 딜러
        MagicDealer = 5,            // 마법 딜러
        Supporter = 6,              // 서포터
    }
}
