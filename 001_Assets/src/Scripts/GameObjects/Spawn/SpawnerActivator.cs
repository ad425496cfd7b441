/*
 * Keeps the sibling ASpawner disabled until a matching collider enters the trigger, then enables
 * it and removes itself and its collider.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
public class SpawnerActivator : MonoBehaviour {
	public LayerMask target = 1 << Define.LayerIndex.Player;

	void Awake () {
		Collider col = collider;
		Util.CheckCondition(col != null);
		col.isTrigger = true;

		ASpawner spawner = GetComponent<ASpawner>();
		Util.CheckCondition(spawner != null);
		spawner.enabled = false;
	}

	void OnTriggerEnter(Collider _other) {
		// The mask must equal exactly this one layer bit.
		if (1 << _other.gameObject.layer != this.target.value) return;

		GetComponent<ASpawner>().enabled = true;
		Object.Destroy(this);
	}

	void OnDestroy() {
		Object.Destroy(this.collider);
	}
}
}
