// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Stage
{
    /// <summary>서버 요청 Stage.End ("/Stage/End")</summary>
    public class End : BaseData
    {
        public readonly string uuid;
        public readonly int die_count;

        public End(string _uuid, int _die_count) : base(ID.Stage_End)
        {
            uuid = _uuid;
            die_count = _die_count;
            AddField("uuid", _uuid);
            AddField("die_count", _die_count);
        }
    }
}
