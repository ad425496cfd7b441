/*
 * Links one GameObject to another through a component field; Set adds a fresh AttachedGO on each
 * call and Get reads it back via GetComponent.
 */
using UnityEngine;

namespace Fensanix {
    /*!
     * \ingroup Fensanix-Util
     * Attach gameobject
     */  
    [AddComponentMenu("Fensanix/Util/AttachedGO")]
    public class AttachedGO : MonoBehaviour {
        public GameObject data;
        
        public static void Set(GameObject _target, GameObject _data) { _target.AddComponent<AttachedGO>().data = _data; }
        public static GameObject Get(GameObject _target) { return _target.GetComponent<AttachedGO>().data; }
    }
}
