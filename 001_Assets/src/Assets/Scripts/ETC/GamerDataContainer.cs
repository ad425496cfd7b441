/*
 * Attaches a GamerData reference to a GameObject, where it can be set in the inspector or read
 * through GetComponent.
 */
using UnityEngine;

namespace Torvaria
{
	public class GamerDataContainer : MonoBehaviour {
	
		public GamerData data;
	
	}
}
