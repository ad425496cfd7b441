/*
 * In Start, applies each group in targetInfos on its own coroutine, so groups with different
 * delays finish independently.
 */
using UnityEngine;
using System.Collections;

namespace Fensanix {
    /*!
     * \ingroup Fensanix-Util
     * \brief Set active wth delay
     */
    public class SetActive : MonoBehaviour {
        [System.Serializable]
        public class TargetInfo {
            public GameObject[] targets;
            public float delay;
            public bool set = true;
        }
        public TargetInfo[] targetInfos;

        void Start() {
            foreach(TargetInfo ti in targetInfos)
                StartCoroutine(CoroutineSetActive(ti));
        }

        IEnumerator CoroutineSetActive(TargetInfo _ti) {
            // A delay of zero or less skips the wait, and the change is applied in the frame Start
            // runs.
            if(_ti.delay > 0)
                yield return new WaitForSeconds(_ti.delay);
            foreach(GameObject g in _ti.targets)
                g.SetActive(_ti.set);
        }
    }
}
