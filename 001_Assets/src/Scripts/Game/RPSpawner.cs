/*
 * Each spawn point picks one of its Transforms uniformly at random on every request. The spawn
 * point array is given to the base class as its point list.
 */
using UnityEngine;
using System.Collections;

namespace Torvaria {

  public class RPSpawner : ABaseSpawner {

	[System.Serializable]
	public class SpawnPoint : ABaseSpawnPoint {
	  public Transform[] points;


	  public override Transform GetTransform() {
		return points[ Random.Range( 0, points.Length ) ];
	  }
	}

	public SpawnPoint[] spawnPoints;

	public override IEnumerable GetSpawnPoints() {
	  return spawnPoints;
	}

  }

}
