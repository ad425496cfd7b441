/*
 * Stores one arbitrary object on a GameObject through a component. Set adds a new AttachedData on
 * each call, and every Get overload routes through GetData(GameObject), which reads the component
 * GetComponent finds.
 */
using UnityEngine;

namespace Fensanix {
    /*!
     * \ingroup Fensanix-Util
     * Attach data component (*DEPRECATED*)
     */
    [AddComponentMenu("Fensanix/Util/AttachedData")]
    public class AttachedData : MonoBehaviour {
        public object data;
        
        public static object Get(Transform _t) { return GetData(_t); }
        public static object Get(GameObject _go) { return GetData(_go); }
        public static object GetData(Transform _t) { return GetData(_t.gameObject); }
        public static object GetData(GameObject _go) { return _go.GetComponent<AttachedData>().data; }
        public static void Set(GameObject _go, object _data) { _go.AddComponent<AttachedData>().data = _data; }
    }
}
