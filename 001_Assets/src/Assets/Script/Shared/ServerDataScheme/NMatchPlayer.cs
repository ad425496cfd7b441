namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 리그 상대</summary>
    public struct NMatchPlayer
    {
        public int user_no;

        public int rank_no;
    }
}
