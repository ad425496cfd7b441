/*
 * Holds count and complete as two independent int fields.
 */
namespace Torvaria.ServerDataScheme
{
	public struct Stage
	{
		public int count;

		public int complete;
	}
}
