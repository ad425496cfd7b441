/*
 * Relays each animation event raised on this object to the AnimEventTrigger held in aet, passing
 * the key unchanged. This lets an Animation on one object be handled by a trigger component that
 * lives on another object.
 */
using UnityEngine;

namespace Torvaria {
    public class AETProxy : AAnimEventTrigger
    {
        /// <summary>
        /// Hidden in the inspector, so code must assign it before any animation event fires; while
        /// it is null, every override below throws a NullReferenceException.
        /// </summary>
        [HideInInspector]
        public AnimEventTrigger aet;

        public override void AE_PlaySound(string _key)
        {
            aet.AE_PlaySound(_key);
        }
        public override void AE_Instantiate(string _key)
        {
            aet.AE_Instantiate(_key);
        }
        public override void AE_ShakeMainCamera(string _key)
        {
            aet.AE_ShakeMainCamera(_key);
        }
        public override void AE_ChangeTrailOption(string _key)
        {
            aet.AE_ChangeTrailOption(_key);
        }
        public override void AE_Hit(string _key)
        {
            aet.AE_Hit(_key);
        }
        public override void AE_Hit2Start(string _key)
        {
            aet.AE_Hit2Start(_key);
        }
        public override void AE_Hit2(string _key)
        {
            aet.AE_Hit2(_key);
        }
        public override void AE_AttackMove(string _key)
        {
            aet.AE_AttackMove(_key);
        }
        public override void AE_TargetMove(string _key)
        {
            aet.AE_TargetMove(_key);
        }
        public override void AE_NextCombo()
        {
            aet.AE_NextCombo();
        }
        public override void AE_SendSignals(string _key)
        {
            aet.AE_SendSignals(_key);
        }
        public override void AE_PlayAnim(string _key)
        {
            aet.AE_PlayAnim(_key);
        }
        public override void AE_AnimLoop(string _key)
        {
            aet.AE_AnimLoop(_key);
        }
    }
}
