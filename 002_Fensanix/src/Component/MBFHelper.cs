/*
 * Registers listeners with the shared MonoBehaviourFunctions instance and records them, so
 * destroying this component unregisters every listener it added.
 */
using UnityEngine;
using System.Collections;

namespace Fensanix
{
	[AddComponentMenu("Fensanix/Management/MBFHelper")]
	public class MBFHelper : MonoBehaviour
	{
		ArrayList listeners = new ArrayList();
		public void AddListener( MonoBehaviourFunctions.Listener _listener )
		{
			MonoBehaviourFunctions.Inst.AddListener(_listener);
			this.listeners.Add( _listener );
		}

		void OnDestroy()
		{
			foreach( MonoBehaviourFunctions.Listener _listener in this.listeners ) {
				MonoBehaviourFunctions.Inst.RemoveListener(_listener);
			}
		}

	}
}
