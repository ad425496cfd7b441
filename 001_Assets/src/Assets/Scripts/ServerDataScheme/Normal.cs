/*
 * Plain data shape pairing a quest number with a count.
 */
namespace Torvaria.ServerDataScheme
{
public class Normal
{
	public int		count;
	public string	quest_no;
};


}
