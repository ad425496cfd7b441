/*
 * Describes how a hit effect is shown: whether it fires projectiles, with prefab, parent, count,
 * angle and interval, plus an optional custom offset, its direction and a timing value.
 */
using UnityEngine;

namespace Fensanix.Action
{
    public interface IHitEffectInfo
    {
        bool IsProjectile();
        GameObject GetProjectilePrefab();
        Transform GetProjectileParent();
        int GetProjectileCount();
        float GetProjectileDegree();
        float GetProjectileInterval();

        bool HasCustomOffset();
        Vector3 GetCustomOffset();
        Vector3 GetCustomOffsetDir();
        int GetTiming();
    }
}
