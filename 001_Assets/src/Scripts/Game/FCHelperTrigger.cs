/*
 * Calls its FCHelperEX signal when an object on the named layer enters this trigger collider, then
 * disables itself unless loop is set.
 */
using UnityEngine;

namespace Torvaria
{
	/// <summary>
	/// 플레이어가 들어오면 FCHelperEX 신호를 보내는 트리거. (FCExtensionTrigger 의 FunctionCollection 판)
	/// </summary>
	public class FCHelperTrigger : MonoBehaviour
	{
		public FCHelperEX signalOnTriggerEnter;
		public string layerName = Define.LayerName.Player;
		public bool loop;

		private int layerIndex;

		private void Awake()
		{
			if (collider != null)
			{
				collider.isTrigger = true;
			}
			// The layer name is resolved once in Awake, so changing layerName later has no effect.
			layerIndex = LayerMask.NameToLayer(layerName);
		}

		private void OnTriggerEnter(Collider _other)
		{
			if (!gameObject.activeInHierarchy)
			{
				return;
			}

			// Only an exact layer match fires the signal.
			if (layerIndex != _other.gameObject.layer)
			{
				return;
			}

			if (signalOnTriggerEnter != null)
			{
				signalOnTriggerEnter.Call();
			}

			if (!loop)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
