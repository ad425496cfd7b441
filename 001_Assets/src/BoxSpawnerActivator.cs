/*
 * Adds nothing to SpawnerActivator, but requires a Spawner and a BoxCollider alongside it.
 */
using UnityEngine;

namespace Torvaria
{
	[RequireComponent(typeof(Spawner), typeof(BoxCollider))]
	public class BoxSpawnerActivator : SpawnerActivator
	{
		
	}

} // Torvaria
