// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Server
{
    /// <summary>서버 요청 Server.Select ("/Server/Select")</summary>
    public class Select : BaseData
    {
        public readonly int gid;

        public Select(int _gid) : base(ID.Server_Select)
        {
            gid = _gid;
            AddField("gid", _gid);
        }
    }
}
