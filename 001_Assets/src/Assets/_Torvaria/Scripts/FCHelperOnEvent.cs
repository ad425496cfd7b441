/*
 * Base for components that run one FCHelperEX list when triggered.
 */
using UnityEngine;

namespace Torvaria
{
	public abstract class FCHelperOnEvent : MonoBehaviour
	{
		public FCHelperEX functions;
		
		protected void Call()
		{
			functions.Call();
		}
	}
}
