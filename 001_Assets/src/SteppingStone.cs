/*
 * Makes the children of target break away one after another, and leaves a fatal trigger zone where
 * each one stood. Start collects the children once and sorts them by name. It skips inactive
 * children and those named in ignoreList, then schedules one CoroutineBreak for each remaining
 * child. All the fatal zones are grouped under a single InstantlyFatals object.
 */
using UnityEngine;
using System.Collections;
using System;
using Fensanix;

namespace Torvaria
{
	public class SteppingStone : MonoBehaviour
	{
		public Transform target;
		public float interval;
		public float startDelay;
		public bool inverse;

		public string[] ignoreList;

		Transform[] children;

		GameObject instantlyFatals;

		bool CheckIgnore(string _name)
		{
			foreach (var name in ignoreList)
			{
				if (name == _name)
					return true;
			}

			return false;
		}

		void Start()
		{
			// At least two children are required.
			Util.CheckCondition (target.childCount > 1);

			children = new Transform[target.childCount];

			for (int i=0; i<target.childCount; ++i)
			{
				children[i] = target.GetChild(i);
			}

			if (inverse == false)
			{
				Array.Sort (children, delegate(Transform x, Transform y)
				{
					return x.name.CompareTo(y.name);
				});
			}
			else
			{
				Array.Sort (children, delegate(Transform x, Transform y)
				{
					// The arguments are swapped, which gives descending name order.
					return y.name.CompareTo(x.name);
				});
			}

			instantlyFatals = new GameObject ("InstantlyFatals");

			for (int i=0; i<children.Length; ++i)
			{
				if (children[i].gameObject.activeSelf == false)
					continue;

				if (CheckIgnore(children[i].gameObject.name) == true)
					continue;

				// The delay uses the sorted index, so skipped children still use up a time slot.
				// With startDelay 1 and interval 0.5, the first child breaks at 1.5 s and the
				// third at 2.5 s.
				StartCoroutine (CoroutineBreak (children[i].gameObject, startDelay + interval * (i+1)));
			}
		}

		IEnumerator CoroutineBreak(GameObject _target, float _delay)
		{
			yield return new WaitForSeconds(_delay);

			_target.AddComponent<Rigidbody>();
			SphereCollider sc = _target.AddComponent<SphereCollider>();

			sc.isTrigger = true;

			Vector3 scale = _target.transform.localScale;

			// Only the immediate parent's local scale is folded in.
			if (_target.transform.parent != null)
				scale = Vector3.Scale(_target.transform.localScale, _target.transform.parent.localScale);

			GameObject instantlyFatal = new GameObject("InstantlyFatal");
			// The zone sits 0.19 units above the stone's position at the moment it breaks.
			instantlyFatal.transform.position = _target.transform.position + new Vector3(0f, 0.19f, 0f);
			instantlyFatal.transform.rotation = _target.transform.rotation;
			instantlyFatal.transform.localScale = scale;

			SphereCollider scCopy = instantlyFatal.AddComponent<SphereCollider>();
			scCopy.isTrigger = true;
			// The center and radius come from the stone's newly added collider, so the zone
			// matches it.
			scCopy.center = sc.center;
			scCopy.radius = sc.radius;
			
			instantlyFatal.AddComponent<InstantlyFatal>();

			instantlyFatal.transform.parent = instantlyFatals.transform;
		}
	}
}
