/*
 * Declares the animation-event entry points that a MonoBehaviour on an animated object must
 * implement, each taking a string key except AE_NextCombo. AETProxy forwards every call to a
 * concrete AnimEventTrigger, and ASendToAET repackages some calls as named messages.
 */
using UnityEngine;

namespace Torvaria {
    public abstract class AAnimEventTrigger : MonoBehaviour
    {
        public abstract void AE_PlaySound(string _key);
        public abstract void AE_Instantiate(string _key);
        public abstract void AE_ShakeMainCamera(string _key);
        public abstract void AE_ChangeTrailOption(string _key);
        public abstract void AE_Hit(string _key);
        public abstract void AE_Hit2Start(string _key);
        public abstract void AE_Hit2(string _key);
        public abstract void AE_AttackMove(string _key);
        public abstract void AE_TargetMove(string _key);
        public abstract void AE_NextCombo();
        public abstract void AE_SendSignals(string _key);
        public abstract void AE_PlayAnim(string _key);
        public abstract void AE_AnimLoop(string _key);
    }
}
