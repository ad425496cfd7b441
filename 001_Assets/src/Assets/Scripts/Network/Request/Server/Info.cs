// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Server
{
    /// <summary>서버 요청 Server.Info ("/Server/Info")</summary>
    public class Info : BaseData
    {
        public readonly int publish;

        public Info(int _publish) : base(ID.Server_Info)
        {
            publish = _publish;
            AddField("publish", _publish);
        }
    }
}
