// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Guild.GuildDungeon
{
    /// <summary>서버 요청 Guild.GuildDungeon.begin ("/Guild/GuildDungeon/begin")</summary>
    public class begin : BaseData
    {
        public readonly int guild_no;
        public readonly int area;
        public readonly int stage;

        public begin(int _guild_no, int _area, int _stage) : base(ID.Guild_GuildDungeon_begin)
        {
            guild_no = _guild_no;
            area = _area;
            stage = _stage;
            AddField("guild_no", _guild_no);
            AddField("area", _area);
            AddField("stage", _stage);
        }
    }
}
