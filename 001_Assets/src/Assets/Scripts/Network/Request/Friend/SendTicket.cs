// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Friend
{
    /// <summary>서버 요청 Friend.SendTicket ("/Friend/SendTicket")</summary>
    public class SendTicket : BaseData
    {
        public readonly int friend_no;

        public SendTicket(int _friend_no) : base(ID.Friend_SendTicket)
        {
            friend_no = _friend_no;
            AddField("friend_no", _friend_no);
        }
    }
}
