// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Daily
{
    /// <summary>서버 요청 Daily.TrainingStageEnd ("/Daily/TrainingStageEnd")</summary>
    public class TrainingStageEnd : BaseData
    {
        public readonly int party_id;
        public readonly int slot;
        public readonly string uuid;

        public TrainingStageEnd(int _party_id, int _slot, string _uuid) : base(ID.Daily_TrainingStageEnd)
        {
            party_id = _party_id;
            slot = _slot;
            uuid = _uuid;
            AddField("party_id", _party_id);
            AddField("slot", _slot);
            AddField("uuid", _uuid);
        }
    }
}
