namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 영웅</summary>
    public struct Hero
    {
        public int table_id;
    }
}
