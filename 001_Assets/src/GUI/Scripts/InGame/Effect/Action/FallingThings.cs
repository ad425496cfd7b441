/*
 * Drops projectiles onto marker points picked at random. Rock picks a count between minCount and
 * maxCount inclusive, builds one EffectData from the skill table, draws that many distinct points
 * from the active target groups and starts one delayed coroutine per point. Each coroutine spawns
 * a downward projectile above its point and a ground marker there, and the points table pairs the
 * two so OnDestroyRock can remove the marker when the projectile goes. Groups are switched off by
 * id through SetActiveGroup or OnInactivate, and Start switches all of them back on.
 */
using Fensanix;
using Fensanix.Action;
using System;
using System.Collections;
using UnityEngine;
namespace Torvaria
{
	public class FallingThings : ASpecialAction
	{
		[Serializable]
		public class TargetGroup
		{
			public string id;
			public Transform[] points;
			[HideInInspector]
			public bool active = true;
		}
		public string prefabPath;
		public string pointPrefabPath;
		public int minCount;
		public int maxCount;
		public float interval;
		public FallingThings.TargetGroup[] targetGroups;
		/// <summary>
		/// Maps each live projectile GameObject to its ground marker; CoroutineShoot fills it and
		/// OnDestroyRock empties it.
		/// </summary>
		private Hashtable points = new Hashtable();
		private FallingThings.TargetGroup GetTargetGroup(string _id)
		{
			FallingThings.TargetGroup[] array = this.targetGroups;
			for (int i = 0; i < array.Length; i++)
			{
				FallingThings.TargetGroup targetGroup = array[i];
				if (targetGroup.id == _id)
				{
					return targetGroup;
				}
			}
			// An id that matches no group throws, so SetActiveGroup and OnInactivate need ids that
			// exist in targetGroups.
			throw new System.Exception();
		}
		public void SetActiveGroup(string _id, bool _active)
		{
			FallingThings.TargetGroup targetGroup = this.GetTargetGroup(_id);
			targetGroup.active = _active;
		}
		private ArrayList ChooseTargets(int _num)
		{
			ArrayList arrayList = new ArrayList();
			FallingThings.TargetGroup[] array = this.targetGroups;
			for (int i = 0; i < array.Length; i++)
			{
				FallingThings.TargetGroup targetGroup = array[i];
				if (targetGroup.active)
				{
					Transform[] points = targetGroup.points;
					for (int j = 0; j < points.Length; j++)
					{
						Transform value = points[j];
						arrayList.Add(value);
					}
				}
			}
			// Needs at least _num points across active groups; each pick is removed from the pool,
			// so no point is chosen twice, e.g. 5 points and _num 3 leave 2 unused.
			Util.CheckCondition(arrayList.Count >= _num);
			ArrayList arrayList2 = new ArrayList();
			for (int k = 0; k < _num; k++)
			{
				int index = UnityEngine.Random.Range(0, arrayList.Count);
				arrayList2.Add(arrayList[index]);
				arrayList.RemoveAt(index);
			}
			return arrayList2;
		}
		private void Start()
		{
			FallingThings.TargetGroup[] array = this.targetGroups;
			for (int i = 0; i < array.Length; i++)
			{
				FallingThings.TargetGroup targetGroup = array[i];
				targetGroup.active = true;
			}
		}
		private void OnDestroyRock(GameObject _rock)
		{
			GameObject gameObject = this.points[_rock] as GameObject;
			gameObject.SetActive(false);
			UnityEngine.Object.Destroy(gameObject);
			this.points.Remove(_rock);
		}
		private IEnumerator CoroutineShoot(EffectData _ed, EffectData.ProjectileInfo _pi, Transform _target, float _wait)
		{
			if (_wait > 0f)
			{
				yield return new WaitForSeconds(_wait);
			}
			// The spawn position is the target plus the first meteor start vector, so
			// projectile[0] needs a non-empty meteor array.
			GameObject instance = Fensanix.Util.InstantiatePrefab(Resources.Load<GameObject>(this.prefabPath), _target.position + _pi.meteor[0].start, Quaternion.LookRotation(Vector3.down));
			ActionEffectProjectile aep = instance.GetComponent<ActionEffectProjectile>();
			aep.Init(_ed, Vector3.down, ActionEffectManager.Instance);
			aep.eventOnDestroy += new Fensanix.Util.BaseDelegateGO(this.OnDestroyRock);
			GameObject point = Fensanix.Util.InstantiateResource(this.pointPrefabPath, _target);
			this.points.Add(aep.gameObject, point);
			yield break;
		}
		public void Rock()
		{
			// The integer Random.Range excludes its upper bound, hence the +1: minCount 2 and
			// maxCount 4 gives 2, 3 or 4.
			int num = UnityEngine.Random.Range(this.minCount, this.maxCount + 1);
			EffectData effectData = this.CreateEffectData();
			EffectData.ProjectileInfo projectileInfo = effectData.hitEffectInfo.projectile[0];
			ArrayList arrayList = this.ChooseTargets(num);
			for (int i = 0; i < num; i++)
			{
				Transform where = arrayList[i] as Transform;
				// Shot i waits i * interval seconds, e.g. interval 0.5 gives delays of 0, 0.5 and
				// 1.0 for three shots.
				base.StartCoroutine(this.CoroutineShoot(effectData, projectileInfo, where, (float)i * this.interval));
			}
		}
		private void OnRock()
		{
			// A disabled component ignores this call.
			if (!base.enabled)
			{
				return;
			}
			this.Rock();
		}
		private void OnInactivate(string _id)
		{
			FallingThings.TargetGroup targetGroup = this.GetTargetGroup(_id);
			targetGroup.active = false;
		}
	}
}
