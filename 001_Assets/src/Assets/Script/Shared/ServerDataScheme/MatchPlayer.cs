namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 리그 순위</summary>
    public struct MatchPlayer
    {
        public int rank_no;
    }
}
