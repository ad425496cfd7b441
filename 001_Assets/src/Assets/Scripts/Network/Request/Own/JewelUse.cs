// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Own
{
    /// <summary>서버 요청 Own.JewelUse ("/Own/JewelUse")</summary>
    public class JewelUse : BaseData
    {
        public readonly int version;
        public readonly int event_id;
        public readonly int reward_id;

        public JewelUse(int _version, int _event_id, int _reward_id) : base(ID.Own_JewelUse)
        {
            version = _version;
            event_id = _event_id;
            reward_id = _reward_id;
            AddField("version", _version);
            AddField("event_id", _event_id);
            AddField("reward_id", _reward_id);
        }
    }
}
