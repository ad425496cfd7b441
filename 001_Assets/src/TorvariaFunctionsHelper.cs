/*
 * Registers this component as TorvariaFunctions.tempMB while it is enabled and clears that slot
 * when it is disabled.
 */
using UnityEngine;

namespace Torvaria
{
	public class TorvariaFunctionsHelper : MonoBehaviour {

		private void OnEnable()
		{
			TorvariaFunctions.tempMB = this;
		}
		
		private void OnDisable()
		{
			TorvariaFunctions.tempMB = null;
		}
	}
}
