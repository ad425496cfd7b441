/*
 * Pairs a count with an e_time value; both default to zero.
 */
namespace Torvaria.ServerDataScheme
{
	public struct RefreshServerData
	{
		public int count;

		public int e_time;
	}
}
