// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Event
{
    /// <summary>서버 요청 Event.Server ("/Event/Server")</summary>
    public class Server : BaseData
    {
        public readonly int version;
        public readonly int event_id;

        public Server(int _version, int _event_id) : base(ID.Event_Server)
        {
            version = _version;
            event_id = _event_id;
            AddField("version", _version);
            AddField("event_id", _event_id);
        }
    }
}
