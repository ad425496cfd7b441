// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)
using System.Collections.Generic;

namespace Torvaria.Net.Request.LeagueUp
{
    /// <summary>서버 요청 LeagueUp.Fight ("/LeagueUp/Fight")</summary>
    public class Fight : BaseData
    {
        public readonly Dictionary<string, List<int>> teams;
        public readonly int user_no;
        public readonly int rank;

        public Fight(Dictionary<string, List<int>> _teams, int _user_no, int _rank) : base(ID.LeagueUp_Fight)
        {
            teams = _teams;
            user_no = _user_no;
            rank = _rank;
            AddField("teams", _teams);
            AddField("user_no", _user_no);
            AddField("rank", _rank);
        }
    }
}
