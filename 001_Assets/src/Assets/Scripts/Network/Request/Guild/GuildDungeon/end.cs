// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Guild.GuildDungeon
{
    /// <summary>서버 요청 Guild.GuildDungeon.end ("/Guild/GuildDungeon/end")</summary>
    public class end : BaseData
    {
        public readonly int guild_no;
        public readonly int area;
        public readonly string uuid;

        public end(int _guild_no, int _area, string _uuid) : base(ID.Guild_GuildDungeon_end)
        {
            guild_no = _guild_no;
            area = _area;
            uuid = _uuid;
            AddField("guild_no", _guild_no);
            AddField("area", _area);
            AddField("uuid", _uuid);
        }
    }
}
