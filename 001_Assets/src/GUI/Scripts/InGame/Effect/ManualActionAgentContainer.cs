/*
 * An ActionAgentContainer subclass that adds no members of its own.
 */
using Fensanix.Action;
namespace Torvaria
{
	public class ManualActionAgentContainer : ActionAgentContainer
	{
	}
}
