/*
 * Server data shape for one guild: ids, symbol, level and points, an int array of skills, intro
 * and notice text, admin nick, approve flag, and members keyed by string.
 */
using System.Collections.Generic;
namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 길드</summary>
    public struct Guild
    {
        public int guild_no;

        public string guild_id;

        public string symbol;

        public int level;

        public int point;

        public int[] skills;

        public string intro;

        public string notice;

        public string admin_nick;

        public int approve;

        public Dictionary<string, Member> members;
    }
}
