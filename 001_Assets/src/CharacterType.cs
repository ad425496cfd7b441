namespace Torvaria
{
    /// <summary>
    /// 캐릭터 테이블의 character_type 값. (CharacterTable.GetCharacterType)
    /// 0 은 영웅(주인공), 1 은 파수병(가디언); 나머지는 레벨에 배치되는 캐릭터.
    /// </summary>
    public enum CharacterType
    {
        Hero = 0,                   // 영웅
        Main = Hero,                // 주인공
        /// <summary>
        /// Main and Servant are aliases of Hero (0). A switch cannot list them as separate cases.
        /// </summary>
        Servant = Hero,
        Guardian = 1,               // 파수병
        MOB = 2,                    // 몬스터
        BOSS = 3,                   // 보스
        NPC = 4,                    // 아군 NPC
        PC = 5,                     // 아군 플레이어 캐릭터 (AI 로 움직이는)
    }
}
