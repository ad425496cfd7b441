// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)
using System.Collections.Generic;

namespace Torvaria.Net.Request.LeagueUp
{
    /// <summary>서버 요청 LeagueUp.Team ("/LeagueUp/Team")</summary>
    public class Team : BaseData
    {
        public readonly Dictionary<string, List<int>> teams;

        public Team(Dictionary<string, List<int>> _teams) : base(ID.LeagueUp_Team)
        {
            teams = _teams;
            AddField("teams", _teams);
        }
    }
}
