namespace Torvaria
{
    /// <summary>
    /// 기간 동안 우편으로 주는 이벤트 보상 하나
    /// </summary>
    public class MailEventInfo
    {
        public int no;
        public string name = string.Empty;
        public string desc = string.Empty;
        public int begin_time;
        public int end_time;
        public EventReward reward = new EventReward();
    }
}
