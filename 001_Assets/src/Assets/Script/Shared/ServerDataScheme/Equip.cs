namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 수호자 슬롯에 낀 아이템</summary>
    public struct Equip
    {
        public int item_no;
    }
}
