/*
 * Pairs v_count and e_time; both ints default to zero.
 */
namespace Torvaria.ServerDataScheme
{
	public struct VipData
	{
		public int v_count;

		public int e_time;
	}
}
