/*
 * Runs a boss shock-wave attack with safe zones. OnReadyShockWave starts a coroutine that scatters
 * zoneProp.num zone centres around the boss, spawns the zone prefabs at each and stores the
 * centres in bombPositions. After shockWaveProp.delay it hits every targetable agent within
 * shockWaveProp.radius of the boss, except colliders that are inside a zone at that moment.
 * Separately, zoneProp.time after setup, each zone explodes and applies its own effect to the
 * targetable agents inside it. The boss's death stops all pending coroutines.
 */
using Fensanix;
using static Fensanix.ANewGDR;
using Fensanix.Action;
using System;
using System.Collections;
using UnityEngine;
namespace Torvaria
{
	public class EdenShockWave : MonoBehaviour
	{
		[Serializable]
		public class EffectPrefabs
		{
			public GameObject[] zones;
			public GameObject shockWave;
			public GameObject bomb;
		}
		[Serializable]
		public class ZoneProp
		{
			public int num;
			public float radius;
			public float time;
			public float genRadius;
			public int effectID;
		}
		[Serializable]
		public class ShockWaveProp
		{
			public int effectID;
			public float delay;
			public float radius;
		}
		public GameObject eden;
		public EdenShockWave.EffectPrefabs effectPrefabs;
		public EdenShockWave.ZoneProp zoneProp;
		public EdenShockWave.ShockWaveProp shockWaveProp;
		/// <summary>
		/// Zone centres from the latest SetupSafeZones, read by both StartBomb and GetExclusion;
		/// each new setup clears and refills it.
		/// </summary>
		private ArrayList bombPositions = new ArrayList();
		private void Start()
		{
			ActionAgent actionAgent = ActionAgent.Get(this.eden);
			if (actionAgent != null)
			{
				// Subscribed only when the boss has an ActionAgent; without one, death does not
				// stop the coroutines.
				actionAgent._Stat.eventOnDie += new Fensanix.Util.BaseDelegateParams(this.OnDie);
			}
		}
		private void OnDie(params object[] _params)
		{
			base.StopAllCoroutines();
		}
		private void OnReadyShockWave()
		{
			base.StartCoroutine(this.CoroutineStartShockWave());
		}
		private void SetupSafeZones()
		{
			this.bombPositions.Clear();
			for (int i = 0; i < this.zoneProp.num; i++)
			{
				// Offsets are uniform within a square of side 2 * genRadius centred on the boss,
				// so genRadius 5 can place a centre about 7.07 away on a diagonal.
				float x = UnityEngine.Random.Range(-this.zoneProp.genRadius, this.zoneProp.genRadius);
				float z = UnityEngine.Random.Range(-this.zoneProp.genRadius, this.zoneProp.genRadius);
				Vector3 vector = this.eden.transform.position + new Vector3(x, 0f, z);
				GameObject[] zones = this.effectPrefabs.zones;
				for (int j = 0; j < zones.Length; j++)
				{
					GameObject prefab = zones[j];
					Fensanix.Util.InstantiatePrefab(prefab, vector, false);
				}
				this.bombPositions.Add(vector);
			}
			// Both timers count from this setup on their own: bombs fire zoneProp.time later and
			// the shock wave fires shockWaveProp.delay later.
			base.StartCoroutine(this.CoroutineStartBomb());
		}
		private IEnumerator CoroutineStartBomb()
		{
			if (this.zoneProp.time > 0f)
			{
				yield return new WaitForSeconds(this.zoneProp.time);
			}
			this.StartBomb();
			yield break;
		}
		private void StartBomb()
		{
			ActionAgent owner = ActionAgent.Get(this.eden);
			AData skillEffectTableData = GameDataRepository.Inst.GetSkillEffectTableData(this.zoneProp.effectID);
			IEnumerator enumerator = this.bombPositions.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					Vector3 vector = (Vector3)enumerator.Current;
					// Targets are found with the boss's target layer mask; an agent that overlaps
					// two zones is hit once for each.
					Collider[] array = Physics.OverlapSphere(vector, this.zoneProp.radius, (int)owner.ActionTargetLayerMask);
					Collider[] array2 = array;
					for (int i = 0; i < array2.Length; i++)
					{
						Collider collider = array2[i];
						ActionAgent actionAgent = ActionAgent.Get(collider.gameObject);
						if (actionAgent != null)
						{
							if (actionAgent.IsTargetable())
							{
								// The EffectData carries only the effect row, with no skill row
								// and no hit info.
								actionAgent.SetAbilities(new EffectData(owner, null, skillEffectTableData, null));
							}
						}
					}
					Fensanix.Util.InstantiatePrefab(this.effectPrefabs.bomb, vector, false);
				}
			}
			finally
			{
				IDisposable disposable;
				if ((disposable = (enumerator as IDisposable)) != null)
				{
					disposable.Dispose();
				}
			}
		}
		private IEnumerator CoroutineStartShockWave()
		{
			this.SetupSafeZones();
			if (this.shockWaveProp.delay > 0f)
			{
				yield return new WaitForSeconds(this.shockWaveProp.delay);
			}
			this.StartShockWave();
			yield break;
		}
		private ArrayList GetExclusion(ActionAgent _agent)
		{
			ArrayList arrayList = new ArrayList();
			IEnumerator enumerator = this.bombPositions.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					Vector3 pos = (Vector3)enumerator.Current;
					Collider[] array = Physics.OverlapSphere(pos, this.zoneProp.radius, (int)_agent.ActionTargetLayerMask);
					Collider[] array2 = array;
					for (int i = 0; i < array2.Length; i++)
					{
						Collider collider = array2[i];
						if (!arrayList.Contains(collider))
						{
							arrayList.Add(collider);
						}
					}
				}
			}
			finally
			{
				IDisposable disposable;
				if ((disposable = (enumerator as IDisposable)) != null)
				{
					disposable.Dispose();
				}
			}
			return arrayList;
		}
		private void StartShockWave()
		{
			Fensanix.Util.InstantiatePrefab(this.effectPrefabs.shockWave, this.eden.transform.position, false);
			AData skillEffectTableData = GameDataRepository.Inst.GetSkillEffectTableData(this.shockWaveProp.effectID);
			ActionAgent actionAgent = ActionAgent.Get(this.eden);
			// The exclusion is measured when the wave fires, so what counts is standing in a zone
			// when the delay runs out.
			ArrayList exclusion = this.GetExclusion(actionAgent);
			Collider[] array = Physics.OverlapSphere(this.eden.transform.position, this.shockWaveProp.radius, (int)actionAgent.ActionTargetLayerMask);
			Collider[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				Collider collider = array2[i];
				if (!exclusion.Contains(collider))
				{
					ActionAgent actionAgent2 = ActionAgent.Get(collider.gameObject);
					if (actionAgent2 != null)
					{
						if (actionAgent2.IsTargetable())
						{
							actionAgent2.SetAbilities(new EffectData(actionAgent, null, skillEffectTableData, null));
						}
					}
				}
			}
		}
	}
}
