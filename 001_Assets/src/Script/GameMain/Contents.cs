namespace Torvaria
{
    /// <summary>
    /// 파티 번호로 쓰는 콘텐츠 번호 (ContentsInfo 테이블)
    /// </summary>
    public enum Contents
    {
        Campaign = 1,
        /// 차원의 탑
        InfinityDungeon = 16,
        /// 차원의 탑 레이드 (2파티)
        InfinityDungeonRaid = 17,
        /// 임무
        Mission = 27,
        /// 보물 탐색 (원정)
        TreasureHunt = 28,
    }
}
