namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 채팅 한 줄</summary>
    public class ChatData
    {
        public string nickname;

        public string msg;

        public int lastmodified;
    }
}
