// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Guild.WorldBoss
{
    /// <summary>서버 요청 Guild.WorldBoss.reward ("/Guild/WorldBoss/reward")</summary>
    public class reward : BaseData
    {
        public readonly int guild_no;
        public readonly int boss_no;

        public reward(int _guild_no, int _boss_no) : base(ID.Guild_WorldBoss_reward)
        {
            guild_no = _guild_no;
            boss_no = _boss_no;
            AddField("guild_no", _guild_no);
            AddField("boss_no", _boss_no);
        }
    }
}
