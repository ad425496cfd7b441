/*
 * Plain data shapes: a daily entry with an id, a count and a reward flag, and a collection of
 * entries with start and end times.
 */
using System.Collections.Generic;

namespace Torvaria.ServerDataScheme
{
public class Daily
{
	public string			daily_no;
	public int				count;
	public bool				reward;
};

public class Dailys
{
	public int				e_time;
	public int				s_time;

	public List<Daily>		dailys;
};


}
