namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 뽑기 쿠폰 보상 (우편)</summary>
    public struct BoxpaperReward
    {
        public string id;

        public int count;
    }
}
