/*
 * Enables or disables every component of type T found by GetComponentsInChildren under a set of
 * parent transforms. When no parents are configured, the instance method falls back to its own
 * transform. It records the last requested state in CurActive.
 */
using UnityEngine;

namespace Fensanix {
    /*!
     * \ingroup Fensanix-Util
     * \brief Behaviour activator
     */
    [AddComponentMenu("Fensanix/Util/BehaviorActivator")]
    public class BehaviorActivator : MonoBehaviour {
        public Transform[] parents;
        
        private bool curActive;
        public bool CurActive {
            get { return curActive; }
        }
        public void SetActive<T>(bool _active) where T : MonoBehaviour {
            if(parents == null || parents.Length == 0) parents = new Transform[1] { this.transform };
            foreach(Transform parent in parents) {
                SetActive<T>(parent, _active);
            }
            curActive = _active;
        }
        
        public static void SetActive<T>(Transform parent, bool _active) where T : MonoBehaviour {
            T[] behaviours = parent.GetComponentsInChildren<T>();
            
            foreach(T b in behaviours) b.enabled = _active;
        }
    }
}
