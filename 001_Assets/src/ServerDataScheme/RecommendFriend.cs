/*
 * Holds user_no, nick, level, icon and an int lastmodified value for one entry.
 */
namespace Torvaria.ServerDataScheme
{
    public struct RecommendFriend
    {
        public int user_no;
        public string nick;
        public int level;
        public int lastmodified;
        public string icon;
    }
}
