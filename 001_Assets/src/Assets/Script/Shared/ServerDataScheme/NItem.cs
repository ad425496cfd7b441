namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 아이템과 개수</summary>
    public struct NItem
    {
        public int item_no;

        public int count;
    }
}
