// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Guild.WorldBoss
{
    /// <summary>서버 요청 Guild.WorldBoss.before ("/Guild/WorldBoss/before")</summary>
    public class before : BaseData
    {
        public readonly int guild_no;
        public readonly int week;

        public before(int _guild_no, int _week) : base(ID.Guild_WorldBoss_before)
        {
            guild_no = _guild_no;
            week = _week;
            AddField("guild_no", _guild_no);
            AddField("week", _week);
        }
    }
}
