// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Daily
{
    /// <summary>서버 요청 Daily.BounsStageReset ("/Daily/BounsStageReset")</summary>
    public class BounsStageReset : BaseData
    {
        public readonly int party_id;

        public BounsStageReset(int _party_id) : base(ID.Daily_BounsStageReset)
        {
            party_id = _party_id;
            AddField("party_id", _party_id);
        }
    }
}
