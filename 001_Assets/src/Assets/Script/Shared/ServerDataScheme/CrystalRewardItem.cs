namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 크리스탈 이벤트 보상 아이템</summary>
    public struct CrystalRewardItem
    {
        public int item_no;

        public int item_count;
    }
}
