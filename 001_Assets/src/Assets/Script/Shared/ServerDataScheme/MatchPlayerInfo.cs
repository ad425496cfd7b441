using System.Collections.Generic;
namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 리그 상대의 정보 (league_a: 리그 팀, league_b: 상위 리그 팀 A/B/C)</summary>
    public struct MatchPlayerInfo
    {
        public int user_no;

        public string nick;

        public int level;

        public string icon;

        public League league_a;

        public LeagueUp league_b;

        public struct League
        {
            public List<int> slot;
        }

        public struct LeagueUp
        {
            public Dictionary<string, List<int>> slot;
        }
    }
}
