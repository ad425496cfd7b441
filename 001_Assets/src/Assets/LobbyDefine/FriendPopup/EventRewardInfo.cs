namespace Torvaria
{
    /// <summary>
    /// 출석(접속, 서버 오픈) 이벤트의 하루치 보상
    /// </summary>
    public class EventRewardInfo
    {
        public int no;
        public EventReward reward = new EventReward();
    }
}
