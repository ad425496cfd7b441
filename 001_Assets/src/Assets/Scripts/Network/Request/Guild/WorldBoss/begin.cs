// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Guild.WorldBoss
{
    /// <summary>서버 요청 Guild.WorldBoss.begin ("/Guild/WorldBoss/begin")</summary>
    public class begin : BaseData
    {
        public readonly int guild_no;
        public readonly int area;

        public begin(int _guild_no, int _area) : base(ID.Guild_WorldBoss_begin)
        {
            guild_no = _guild_no;
            area = _area;
            AddField("guild_no", _guild_no);
            AddField("area", _area);
        }
    }
}
