// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Daily
{
    /// <summary>서버 요청 Daily.TrainingStageFail ("/Daily/TrainingStageFail")</summary>
    public class TrainingStageFail : BaseData
    {
        public readonly string uuid;

        public TrainingStageFail(string _uuid) : base(ID.Daily_TrainingStageFail)
        {
            uuid = _uuid;
            AddField("uuid", _uuid);
        }
    }
}
