// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Guild.WorldBoss
{
    /// <summary>서버 요청 Guild.WorldBoss.end ("/Guild/WorldBoss/end")</summary>
    public class end : BaseData
    {
        public readonly int guild_no;
        public readonly int area;
        public readonly string uuid;
        public readonly int point;

        public end(int _guild_no, int _area, string _uuid, int _point) : base(ID.Guild_WorldBoss_end)
        {
            guild_no = _guild_no;
            area = _area;
            uuid = _uuid;
            point = _point;
            AddField("guild_no", _guild_no);
            AddField("area", _area);
            AddField("uuid", _uuid);
            AddField("point", _point);
        }
    }
}
