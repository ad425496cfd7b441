/*
 * Re-raises Unity lifecycle messages (OnEnable, OnDisable, Awake, Start, Update, OnDestroy) as C#
 * events, so other code can react without writing its own MonoBehaviour. Each handler skips an
 * event that has no subscribers. Awake and the first OnEnable run as soon as the component is
 * added, so subscribers attached afterwards miss them.
 */
using UnityEngine;

namespace Fensanix {
    /*!
     * \ingroup Fensanix-Util
     * \brief Observing sync event of monobehaviour
     */   
    [AddComponentMenu("Fensanix/Util/GameObjectObserver")]
    public class GameObjectObserver : MonoBehaviour {
        public event Util.BaseDelegate eventOnEnable;
        public event Util.BaseDelegate eventOnDisable;
        public event Util.BaseDelegate eventOnAwake;
        public event Util.BaseDelegate eventOnStart;
        public event Util.BaseDelegate eventOnUpdate;
        public event Util.BaseDelegate eventOnDestroy;
        
        private void OnEnable() {
            if(eventOnEnable != null) eventOnEnable();
        }
        
        private void OnDisable() {
            if(eventOnDisable != null) eventOnDisable();
        }
        
        private void Awake() {
            if(eventOnAwake != null) eventOnAwake();
        }
        
        private void Start() {
            if(eventOnStart != null) eventOnStart();
        }
        
        private void Update() {
            if(eventOnUpdate != null) eventOnUpdate();
        }
        
        private void OnDestroy() {
            if(eventOnDestroy != null) eventOnDestroy();
        }
    }
}
