// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Cheat
{
    /// <summary>서버 요청 Cheat.AddTicket ("/Cheat/AddTicket")</summary>
    public class AddTicket : BaseData
    {
        public readonly int count;

        public AddTicket() : base(ID.Cheat_AddTicket)
        {
        }

        /// 개발용: 티켓을 count 장 더한다 (SevantTestMobileCheat)
        public AddTicket(int _count) : base(ID.Cheat_AddTicket)
        {
            count = _count;
            AddField("count", _count);
        }
    }
}
