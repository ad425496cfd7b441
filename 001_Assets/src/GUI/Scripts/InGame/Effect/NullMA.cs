/*
 * A DummyMA whose OnSetActive override does nothing.
 */
using Fensanix.Action;
namespace Torvaria
{
	public class NullMA : DummyMA
	{
		public NullMA(AActionAgent _agent) : base(_agent)
		{
		}
		protected override void OnSetActive()
		{
		}
	}
}
