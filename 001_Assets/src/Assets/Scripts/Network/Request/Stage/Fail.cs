// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Stage
{
    /// <summary>서버 요청 Stage.Fail ("/Stage/Fail")</summary>
    public class Fail : BaseData
    {
        public readonly string uuid;

        public Fail(string _uuid) : base(ID.Stage_Fail)
        {
            uuid = _uuid;
            AddField("uuid", _uuid);
        }
    }
}
