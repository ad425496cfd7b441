// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)
using System.Collections.Generic;

namespace Torvaria.Net.Request.Daily
{
    /// <summary>서버 요청 Daily.TrainingStageBegin ("/Daily/TrainingStageBegin")</summary>
    public class TrainingStageBegin : BaseData
    {
        public readonly int party_id;
        public readonly int slot;
        public readonly List<int> guardians;

        public TrainingStageBegin(int _party_id, int _slot, List<int> _guardians) : base(ID.Daily_TrainingStageBegin)
        {
            party_id = _party_id;
            slot = _slot;
            guardians = _guardians;
            AddField("party_id", _party_id);
            AddField("slot", _slot);
            AddField("guardians", _guardians);
        }
    }
}
