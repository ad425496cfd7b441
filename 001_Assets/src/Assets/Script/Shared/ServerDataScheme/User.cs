/*
 * Holds user_id, gold, level, jewel and related numbers, and embeds a Ticket by value.
 */
namespace Torvaria.ServerDataScheme
{
	public struct User
	{
		public string user_id;

		public int gold;

		public int level;

		public int jewel;

		public int guild_no;

		public int league_no;

		public Ticket ticket;
	}
}
