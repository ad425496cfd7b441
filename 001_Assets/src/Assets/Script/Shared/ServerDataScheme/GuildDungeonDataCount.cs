namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 길드 던전 입장 횟수</summary>
    public struct GuildDungeonDataCount
    {
        public int count;
    }
}
