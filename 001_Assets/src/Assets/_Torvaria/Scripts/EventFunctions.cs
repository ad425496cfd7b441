/*
 * Forwards the enable, disable, first-frame start and destroy callbacks to four separate
 * FCHelperEX lists, so each list runs when its event fires.
 */
using UnityEngine;

namespace Torvaria
{
	public class EventFunctions : MonoBehaviour
	{
		public FCHelperEX functionsOnEnable;
		public FCHelperEX functionsOnDisable;
		public FCHelperEX functionsOnStart;
		public FCHelperEX functionsOnDestroy;
		
		private void OnEnable()
		{
			functionsOnEnable.Call();
		}

		private void OnDisable()
		{
			functionsOnDisable.Call();
		}

		private void Start()
		{
			functionsOnStart.Call();
		}
		
		private void OnDestroy()
		{
			functionsOnDestroy.Call();
		}
	}
}
