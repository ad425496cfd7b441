/*
 * Each frame, Vector3.MoveTowards moves the stored position toward Destination by speed ×
 * deltaTime, so it stops exactly there without overshooting. Only the pos field changes, never
 * this object's transform, and Pause freezes the movement until Resume.
 */
using UnityEngine;

namespace Fensanix {
    /*! \ingroup Fensanix-Misc
     * \brief Moves a position toward its destination at a constant speed; UpdateTransform3D/Local render it
     */
    [AddComponentMenu("Fensanix/Transform/Movement")]
    public class Movement : MonoBehaviour {
        public float speed;

        private Vector3 pos;
        private Vector3 destination;
        private bool paused;

        public Vector3 Pos { get { return pos; } set { pos = value; } }
        public Vector3 Destination { get { return destination; } set { destination = value; } }
        /// <summary>
        /// True until MoveTowards lands pos on the destination; setting Destination to the current
        /// Pos stops it.
        /// </summary>
        public bool IsMoving { get { return pos != destination; } }

        public void Pause() { paused = true; }
        public void Resume() { paused = false; }

        private void Update() {
            if(paused) return;
            pos = Vector3.MoveTowards(pos, destination, speed * Time.deltaTime);
        }
    }
}
