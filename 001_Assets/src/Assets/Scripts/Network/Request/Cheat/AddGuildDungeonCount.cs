// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Cheat
{
    /// <summary>서버 요청 Cheat.AddGuildDungeonCount ("/Cheat/AddGuildDungeonCount")</summary>
    public class AddGuildDungeonCount : BaseData
    {
        public readonly int guild_no;
        public readonly int dungeon_no;
        public readonly int stage_no;
        public readonly int count;

        public AddGuildDungeonCount(int _guild_no, int _dungeon_no, int _stage_no, int _count) : base(ID.Cheat_AddGuildDungeonCount)
        {
            guild_no = _guild_no;
            dungeon_no = _dungeon_no;
            stage_no = _stage_no;
            count = _count;
            AddField("guild_no", _guild_no);
            AddField("dungeon_no", _dungeon_no);
            AddField("stage_no", _stage_no);
            AddField("count", _count);
        }
    }
}
