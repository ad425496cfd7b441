// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Daily
{
    /// <summary>서버 요청 Daily.BounsStageFail ("/Daily/BounsStageFail")</summary>
    public class BounsStageFail : BaseData
    {
        public readonly string uuid;

        public BounsStageFail(string _uuid) : base(ID.Daily_BounsStageFail)
        {
            uuid = _uuid;
            AddField("uuid", _uuid);
        }
    }
}
