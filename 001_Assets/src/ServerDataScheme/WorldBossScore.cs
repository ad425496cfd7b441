/*
 * Pairs guild_no, stored here as a string unlike WorldBossGuild's int, with a double score.
 */
namespace Torvaria.ServerDataScheme
{
	public struct WorldBossScore
	{
		public string guild_no;

		public double score;
	}
}
