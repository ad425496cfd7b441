// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Cheat
{
    /// <summary>서버 요청 Cheat.AddTeamLevel ("/Cheat/AddTeamLevel")</summary>
    public class AddTeamLevel : BaseData
    {
        public readonly int level;

        public AddTeamLevel(int _level) : base(ID.Cheat_AddTeamLevel)
        {
            level = _level;
            AddField("level", _level);
        }
    }
}
