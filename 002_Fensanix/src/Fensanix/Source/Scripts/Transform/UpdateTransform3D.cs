/*
 * Copies the Movement component's Pos into this transform's world position every frame;
 * RequireComponent ensures Awake finds a Movement to cache.
 */
using UnityEngine;

namespace Fensanix {
    /*! \ingroup Fensanix-Misc
     * \brief Sync transform3d position with movement2d
     */
    [AddComponentMenu("Fensanix/Transform/UpdateTransform3D")]
    [RequireComponent(typeof(Movement))]
    public class UpdateTransform3D : MonoBehaviour {
        private Movement movement;
        
        private void Awake() {
            movement = GetComponent<Movement>() as Movement;
        }

        private void Update() {
            transform.position = movement.Pos;
        }
    }
}
