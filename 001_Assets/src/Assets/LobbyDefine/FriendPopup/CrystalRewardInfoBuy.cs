namespace Torvaria
{
    /// <summary>
    /// 크리스탈 구매 이벤트의 한 단계: buy 개를 사면 reward
    /// </summary>
    public class CrystalRewardInfoBuy
    {
        public int no;
        public int buy;
        public EventReward reward = new EventReward();
    }
}
