// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Friend
{
    /// <summary>서버 요청 Friend.ReceiveTicket ("/Friend/ReceiveTicket")</summary>
    public class ReceiveTicket : BaseData
    {
        public readonly string gift;

        public ReceiveTicket(string _gift) : base(ID.Friend_ReceiveTicket)
        {
            gift = _gift;
            AddField("gift", _gift);
        }
    }
}
