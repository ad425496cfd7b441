/*
 * Pairs count with item_no, the same fields as SellItem in reversed order.
 */
namespace Torvaria.ServerDataScheme
{
	public struct ShopItem
	{
		public int count;

		public int item_no;
	}
}
