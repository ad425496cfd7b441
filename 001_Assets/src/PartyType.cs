namespace Torvaria
{
    /// <summary>
    /// 파티 번호 = 컨텐츠 정보 테이블(ContentsInfo)의 id. (GamerData.selectPartyID)
    /// </summary>
    public enum PartyType
    {
        /// <summary>
        /// Each value must stay equal to its ContentsInfo id. The numbers have gaps, so never
        /// assume values are consecutive or use them as array positions.
        /// </summary>
        Campaign = 1,               // 스테이지
        ArenaDefense = 3,           // 아레나 방어팀
        ArenaAttack = 4,            // 아레나 공격팀
        /// <summary>
        /// This alias has the same value 4 as ArenaAttack, so both names compare equal and one
        /// switch cannot have a case for each.
        /// </summary>
        pvp_offense = ArenaAttack,
        ClassPvP = 5,               // 클래스 대전 (아레나 친선전 스테이지)
        AvoidTrap = 6,              // 보너스 이벤트 (ContentsInfoTableKey.bonus)
        DefenseCrystal = 7,
        SecretBox = 8,
        Daily = 9,                  // 요일 던전 (ContentsInfoTableKey.daily, 7개)
        DimensionDoor = 16,         // 무한 던전 (Define.ID.InfiniteDungeon)
        SuperiorArenaDefense1 = 18, // 상위 아레나 방어팀 (ContentsInfoTableKey.SuperPvPDefend)
        SuperiorArenaAttack1 = 21,  // 상위 아레나 공격팀 (ContentsInfoTableKey.SuperPvPAttack)
        WorldBoss = 24,             // Define.ID.WorldBoss
        GuildDungeon = 25,
        TerritoryWar = 26,          // 길드 영토전
        Expedition = 28,            // 원정 (ExpeditionPartyUI)
    }
}
