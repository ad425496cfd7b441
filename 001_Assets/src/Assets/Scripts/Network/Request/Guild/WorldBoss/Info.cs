// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Guild.WorldBoss
{
    /// <summary>서버 요청 Guild.WorldBoss.Info ("/Guild/WorldBoss/Info")</summary>
    public class Info : BaseData
    {
        public readonly int guild_no;

        public Info(int _guild_no) : base(ID.Guild_WorldBoss_Info)
        {
            guild_no = _guild_no;
            AddField("guild_no", _guild_no);
        }
    }
}
