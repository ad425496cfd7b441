/*
 * In Awake, sets every state of the legacy Animation component to WrapMode.Loop, except states
 * whose name matches a clip in exclusiveAnimations.
 */
using UnityEngine;

namespace Fensanix {
    /*! 
     * \ingroup Fensanix-Util
     * \brief Unity3d animation bug fix
     */
    [AddComponentMenu("Fensanix/Util/InitAnimLoop")]
    public class InitAnimLoop : MonoBehaviour {
        public AnimationClip[] exclusiveAnimations;
        
        private bool IsExclusive(string _name) {
            if(exclusiveAnimations == null) return false;

            // Matching is by name only, so any state that shares a listed clip's name is left
            // unchanged.
            foreach(AnimationClip clip in exclusiveAnimations)
                if(clip.name == _name) return true;
            return false;
        }
        
        private void Awake() {
            foreach(AnimationState a in animation) {
                if(IsExclusive(a.name)) continue;
                a.wrapMode = WrapMode.Loop;
            }
        }
    }
}
