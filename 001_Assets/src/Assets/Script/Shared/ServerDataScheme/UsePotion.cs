/*
 * Pairs an item_no with a count, the same fields that SellItem and ShopItem carry.
 */
namespace Torvaria.ServerDataScheme
{
	public struct UsePotion
	{
		public int item_no;

		public int count;
	}
}
