/*
 * Holds a guild's score_no and boss_no, both guild_id and guild_no, and symbol.
 */
namespace Torvaria.ServerDataScheme
{
	public struct WorldBossGuild
	{
		public int score_no;

		public int boss_no;

		public string guild_id;

		public int guild_no;

		public string symbol;
	}
}
