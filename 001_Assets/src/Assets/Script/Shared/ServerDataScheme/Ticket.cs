/*
 * Holds a count and u_time, and User embeds it by value as its ticket field.
 */
namespace Torvaria.ServerDataScheme
{
	public struct Ticket
	{
		public int count;

		public int u_time;
	}
}
