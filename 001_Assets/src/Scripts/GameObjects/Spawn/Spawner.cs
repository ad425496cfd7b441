/*
 * Spawner lists its serialized spawn points, each wrapping a Transform, through ABaseSpawner's
 * enumeration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Torvaria
{
public class Spawner : ABaseSpawner {
	[System.Serializable]
	public class SpawnPoint : ABaseSpawner.ABaseSpawnPoint {
		public Transform point;

		public override Transform GetTransform() {
			return this.point;
		}
	}

	public SpawnPoint[] spawnPoints;

	public override IEnumerable GetSpawnPoints() {
		return spawnPoints;
	}
}
}
