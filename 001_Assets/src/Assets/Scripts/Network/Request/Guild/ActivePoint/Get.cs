// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Guild.ActivePoint
{
    /// <summary>서버 요청 Guild.ActivePoint.Get ("/Guild/ActivePoint/Get")</summary>
    public class Get : BaseData
    {
        public readonly int reward_id;

        public Get(int _reward_id) : base(ID.Guild_ActivePoint_Get)
        {
            reward_id = _reward_id;
            AddField("reward_id", _reward_id);
        }
    }
}
