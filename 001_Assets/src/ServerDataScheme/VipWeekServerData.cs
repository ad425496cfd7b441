/*
 * Pairs an int e_time with a list of int values in no.
 */
using System.Collections.Generic;
namespace Torvaria.ServerDataScheme
{
	public struct VipWeekServerData
	{
		public int e_time;

		public List<int> no;
	}
}
