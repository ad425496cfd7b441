/*
 * Base for projectile components, started through Init with effect data, direction and applier.
 */
using UnityEngine;

namespace Fensanix.Action
{
    public abstract class AActionEffectProjectile : MonoBehaviour
    {
        public abstract bool Init(IEffectData _ed, Vector3 _dir, IActionEffectApplier _applier);
    }
}
