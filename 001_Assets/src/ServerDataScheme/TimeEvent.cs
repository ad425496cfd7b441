/*
 * Holds a string event_no and a list of int sub values, which is null by default.
 */
using System.Collections.Generic;
namespace Torvaria.ServerDataScheme
{
	public struct TimeEvent
	{
		public List<int> sub;

		public string event_no;
	}
}
