/*
 * Pairs an item_no with a count as a small value type.
 */
namespace Torvaria.ServerDataScheme
{
	public struct SellItem
	{
		public int item_no;

		public int count;
	}
}
