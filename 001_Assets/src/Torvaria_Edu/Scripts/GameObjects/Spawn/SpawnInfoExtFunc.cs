/*
 * Subscribes to the SpawnInfo's spawn event and pauses each spawned agent's AI when pauseAI is
 * set.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
public class SpawnInfoExtFunc : MonoBehaviour {
	public SpawnInfo spawnInfo;

	public bool pauseAI;

	void Start () {
		if( spawnInfo == null )
			spawnInfo = GetComponent<SpawnInfo>();
		
		spawnInfo.eventOnSpawn += OnSpawn;
	}

	void OnSpawn( params object[] _params ){
		ActionAgent agent = _params[0] as ActionAgent;

		if( pauseAI ){
			agent.PauseAI(true);
		}
	}
}
}
