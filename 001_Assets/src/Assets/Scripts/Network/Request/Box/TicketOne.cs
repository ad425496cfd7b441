// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Box
{
    /// <summary>서버 요청 Box.TicketOne ("/Box/TicketOne")</summary>
    public class TicketOne : BaseData
    {
        public readonly string mail_id;

        public TicketOne(string _mail_id) : base(ID.Box_TicketOne)
        {
            mail_id = _mail_id;
            AddField("mail_id", _mail_id);
        }
    }
}
