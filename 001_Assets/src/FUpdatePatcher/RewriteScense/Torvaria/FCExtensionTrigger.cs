/*
 * Fires an ExtensionFunction when a collider on the chosen layer enters this trigger, once by
 * default or every time if loop is set.
 */
using UnityEngine;
using Extension;

namespace Torvaria
{
	public class FCExtensionTrigger : MonoBehaviour
	{
		public Extension.ExtensionFunction signalOnTriggerEnter;
		public string layerName = Define.LayerName.Player;
		public bool loop;

		private int layerIndex;
		
		private void Awake()
		{
			collider.isTrigger = true;
			// Resolved only once; NameToLayer gives -1 for an unknown name, which no object layer
			// matches.
			layerIndex = LayerMask.NameToLayer(layerName);
		}
		
		private void OnTriggerEnter(Collider _other)
		{
			if(!gameObject.activeInHierarchy)
			{
				return;
			}
			
			if(layerIndex != _other.gameObject.layer)
			{
				return;
			}

			signalOnTriggerEnter.Call();

			if(!loop)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
