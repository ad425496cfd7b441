/*
 * Groups four int fields: count, n_time, e_time and v_count.
 */
namespace Torvaria.ServerDataScheme
{
	public struct UserLeague
	{
		public int count;

		public int n_time;

		public int e_time;

		public int v_count;
	}
}
