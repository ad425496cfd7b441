namespace Torvaria
{
    /// <summary>
    /// 크리스탈 사용 이벤트의 한 단계: use 개를 쓰면 reward
    /// </summary>
    public class CrystalRewardInfoUse
    {
        public int no;
        public int use;
        public EventReward reward = new EventReward();
    }
}
