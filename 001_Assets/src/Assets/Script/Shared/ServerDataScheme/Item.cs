namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 인벤토리 아이템</summary>
    public struct Item
    {
        public int item_no;

        public int count;
    }
}
