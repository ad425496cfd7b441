namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 결제 자원 (크리스탈 등)</summary>
    public struct Payment
    {
        public int count;

        public VipData vip;
    }
}
