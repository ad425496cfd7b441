/*
 * Describes one player, with power_ and line_ values numbered 0 to 2 as separate fields rather
 * than arrays, plus identity and ranking fields.
 */
namespace Torvaria.ServerDataScheme
{
	public struct SuperiorMatchPlayer
	{
		public string user_id;

		public int power_0;

		public int power_1;

		public int power_2;

		public int level;

		public int win_no;

		public int rank_no;

		public int user_no;

		public string line_0;

		public string line_1;

		public string line_2;

		public string nick;

		public string icon;
	}
}
