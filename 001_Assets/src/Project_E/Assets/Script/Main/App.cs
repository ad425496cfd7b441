/*
 * Application entry that supplies this game's action semantics and, on awake, creates and
 * initializes the stat calculator before switching Stat over to use it.
 */
using Fensanix;
using Fensanix.App;
using Fensanix.Action;

namespace Torvaria
{
	public class App : AActionApp {
		
		protected override AActionSemantics CreateActionSemantics() 
		{
			return new ActionSemantics();
		}
		
		StatParamCalculrator calc;
		
		protected override void OnAwake()
		{
			base.OnAwake();
			
			calc = new StatParamCalculrator();
			calc.Init();
			Stat.UseCalculator = true;
		}
	}
}
