namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 이벤트 참여 정보</summary>
    public struct EventData
    {
        public int version;

        public int event_id;

        public int count;
    }
}
