/*
 * Adds only the required Spawner and SphereCollider to SpawnerActivator's behaviour.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria {
[RequireComponent(typeof(Spawner))]
[RequireComponent(typeof(SphereCollider))]
public class SphereSpawnerActivator : SpawnerActivator {
}
}
