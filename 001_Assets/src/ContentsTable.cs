namespace Torvaria
{
    /// <summary>
    /// 컨텐츠 정보 테이블(Table_ContentsInfo). 행의 id 가 곧 파티 번호다. (PartyType)
    /// </summary>
    public static class ContentsTable
    {
        public enum ContentsType
        {
            /// <summary>
            /// The values are row ids of the table, so they must not be renumbered. Gaps such as 5,
            /// 17 and 19 have no name here.
            /// </summary>
            Campaign = 1,           // 스테이지
            HardMode = 2,           // 하드 모드
            PvPDefense = 3,         // 리그 방어
            PvP = 4,                // 리그 공격
            Bonus = 6,              // 보너스 (6 ~ 8)
            Daily = 9,              // 요일 (9 ~ 15)
            DimensionDoor = 16,     // 차원의 탑
            SuperiorPvPDefense = 18,
            SuperiorPvP = 21,
            WroldBoss = 24,         // 월드 보스
            GuildDungeon = 25,      // 길드 던전
            Quest = 27,             // 미션
            TreasureHunt = 28,      // 보물 사냥 (원정)
        }
    }
}
