namespace Torvaria
{
    /// <summary>
    /// 핫타임 이벤트의 요일 하나: 골드, 경험치 보너스 (퍼센트)
    /// </summary>
    public class HotTimeEventInfo
    {
        public int no;
        public int gold;
        public int exp;
    }
}
