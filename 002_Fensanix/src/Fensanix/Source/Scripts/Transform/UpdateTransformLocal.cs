/*
 * Copies the Movement component's Pos into this transform's local position every frame, so it is
 * relative to the parent; RequireComponent ensures the cached Movement exists.
 */
using UnityEngine;

namespace Fensanix {
    /*! \ingroup Fensanix-Misc
     * \brief Sync transform local position with movement2d
     */
    [AddComponentMenu("Fensanix/Transform/UpdateTransformLocal")]
    [RequireComponent(typeof(Movement))]
    public class UpdateTransformLocal : MonoBehaviour
    {
        private Movement movement;
        
        private void Awake() {
            movement = GetComponent<Movement>() as Movement;
        }

        private void Update() {
            this.transform.localPosition = movement.Pos;
        }
    }
}
