/*
 * Server data shape for one guild member: profile fields, last-modified time, a GuildActivePoint
 * record, the attend map and the attends list.
 */
using System.Collections.Generic;
namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 길드원</summary>
    public struct Member
    {
        public int user_no;

        public string nick;

        public string icon;

        public int level;

        public int lastmodified;

        public GuildActivePoint activity;

        public Dictionary<string, int[]> attend;

        public List<int> attends;
    }
}
