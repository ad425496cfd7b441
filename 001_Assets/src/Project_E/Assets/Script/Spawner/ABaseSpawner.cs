/*
 * Adds per-point AI, sight and level settings to the spawner, plus an optional repeating mode.
 * With interval zero it spawns once and behaves like the base spawner. Otherwise it spawns every
 * interval after delay until duration has elapsed, and it does not end when all creatures die.
 */
using System.Collections;
using UnityEngine;
using Fensanix;
using Fensanix.Action;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	public abstract class ABaseSpawner : ASpawner {
		
		[System.Serializable]
		abstract public class ABaseSpawnPoint : ASpawner.ASpawnPoint
		{
			public int aiID;
			public float sight;
			public int level = 1;
		}

		public float delay;
		public float interval;
		public float duration;
		public int forceLevel;
		
		protected override int GetLevel(ASpawner.ASpawnPoint _sp)
		{
			int adjustLevel = 0;
			if(Define.Value.IsHardMode())
			{
				adjustLevel = Define.Value.LevelAdjust_HardMode;
			}
			
			// forceLevel above zero overrides everything, including the hard-mode adjustment.
			// Otherwise a point at level 3 yields 3 plus LevelAdjust_HardMode in hard mode, or 3
			// in normal mode.
			return forceLevel > 0 ? forceLevel : (_sp as ABaseSpawnPoint).level + adjustLevel;
		}
		
		protected override int GetAI(ASpawner.ASpawnPoint _sp)
		{
			return (_sp as ABaseSpawnPoint).aiID;
		}
		
		protected override float GetSight(ASpawner.ASpawnPoint _sp)
		{
			float sight = (_sp as ABaseSpawnPoint).sight;
			
			// A sight of zero or less falls back to the character table's sight_range.
			if(sight > 0)
			{
				return sight;
			}
			
			AData data = GameDataRepository.Inst.GetCharacterTableData(_sp.tableID);
			return data.GetValueSingle(CharacterTableKey.sight_range);
		}

		protected override void OnKilledAll()
		{
			// In repeating mode the kill-all handling is skipped, so the spawner stays active
			// between waves.
			if(interval == 0)
			{
				base.OnKilledAll();
			}
		}

		protected override void OnStart()
		{
			if(interval == 0)
			{
				base.OnStart();
				return;
			}
			
			StartCoroutine("CoroutineStartSpawn");
			StartCoroutine("CoroutineEndSpawn");
		}
		
		private IEnumerator CoroutineStartSpawn()
		{
			if(delay > 0)
			{
				yield return new WaitForSeconds(delay);
			}
			
			while(true)
			{
				StartSpawn();
				yield return new WaitForSeconds(interval);
			}
		}
		
		private IEnumerator CoroutineEndSpawn()
		{
			yield return new WaitForSeconds(duration);
			// Stops further spawn waves; creatures that have already spawned are left alone.
			StopCoroutine("CoroutineStartSpawn");
		}
		
		virtual protected void OnDrawGizmos()
		{
			System.Collections.IEnumerable spawnPoints = GetSpawnPoints();
			if(spawnPoints == null)
				return;
			
			foreach(ABaseSpawnPoint sp in spawnPoints)
			{
				if(sp.moveLimit == 0)
					continue;
				
				Gizmos.DrawWireSphere(sp.GetTransform().position, sp.moveLimit);
			}
		}
	}
}
