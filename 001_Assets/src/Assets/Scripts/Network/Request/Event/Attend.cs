// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Event
{
    /// <summary>서버 요청 Event.Attend ("/Event/Attend")</summary>
    public class Attend : BaseData
    {
        public Attend() : base(ID.Event_Attend)
        {
        }
    }
}
