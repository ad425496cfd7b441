namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 친구 한 명 (send_no: 선물을 보낸 번호)</summary>
    public struct Friend
    {
        public int user_no;
        public int send_no;
        public string nick;
        public int level;
        public int lastmodified;
        public string icon;
    }
}
