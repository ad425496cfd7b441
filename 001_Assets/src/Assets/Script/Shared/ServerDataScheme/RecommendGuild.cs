/*
 * Plain value struct of guild fields, all public and mutable; a default instance has null strings
 * and zero ints.
 */
namespace Torvaria.ServerDataScheme
{
    public struct RecommendGuild
    {
        public int level;

        public int guild_no;

        public string symbol;

        public string admin_nick;

        public string intro;

        public string guild_id;

        public int approve;
    }
}
