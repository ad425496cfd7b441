/*
 * Pairs a guardian_no with a count, in the same shape as UsePotion's item_no and count.
 */
namespace Torvaria.ServerDataScheme
{
	public struct UseExpPotion
	{
		public int guardian_no;

		public int count;
	}
}
