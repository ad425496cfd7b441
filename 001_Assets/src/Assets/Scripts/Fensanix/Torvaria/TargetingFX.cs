/*
 * Keeps this marker beside a target until the target stops being targetable, then deactivates it.
 * Init supplies the target, the height offset and the distance, and starts the follow loop.
 */
using UnityEngine;
using System.Collections;

namespace Torvaria {
public class TargetingFX : MonoBehaviour {
	private Transform target;
	private float dist = 0f;
	private Vector3 height = new Vector3();

	public GameObject Target {
		get { return target.gameObject; }
	}

	public void Init (GameObject _owner, GameObject _target) {
		Fensanix.Util.CheckCondition(_owner != null);
		Fensanix.Util.CheckCondition(_target != null);

		target = _target.transform;

		height = Fensanix.Action.ActionEffectManager.GetColliderOffset(_owner, _target);
		height.x = 0f;
		height.z = 0f;

		dist = _target.collider.bounds.size.x;

		StartCoroutine("CoroutineUpdate");
	}

	/// <summary>
	/// The marker sits toward the camera on the horizontal plane, one collider width from the
	/// target, raised by the collider offset's height.
	/// </summary>
	IEnumerator CoroutineUpdate () {
		while (ActionAgent.IsTargetable(target.gameObject)) {
			if (Camera.main != null) {
				Vector3 offset = -Camera.main.transform.forward;
				offset.y = 0f;
				offset = offset.normalized * dist;
				transform.position = target.position + offset + height;
			}

			yield return null;
		}
		gameObject.SetActive(false);
	}
}
}
