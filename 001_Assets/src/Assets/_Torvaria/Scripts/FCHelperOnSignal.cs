/*
 * Runs the inherited FCHelperEX list whenever OnSignal is invoked.
 */
using UnityEngine;

namespace Torvaria
{
	public class FCHelperOnSignal : FCHelperOnEvent
	{
		public void OnSignal()
		{
			Call();
		}
	}
}
