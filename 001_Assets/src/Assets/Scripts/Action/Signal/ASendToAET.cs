/*
 * Turns animation events into a method name and a parameter, and hands both to the subclass
 * through OnForward.
 */
using System.Reflection;
using UnityEngine;

namespace Torvaria {
    public abstract class ASendToAET : AAnimEventTrigger
    {
        /// <summary>
        /// Receives the target method name and its parameter, which is either the bare key string
        /// or an object array, depending on which event fired.
        /// </summary>
        protected abstract void OnForward(string _methodName, object _param);

        private void Forward(string _methodName, object _param)
        {
            OnForward(_methodName, _param);
        }

        public override void AE_PlaySound(string _key)
        {
            // GetCurrentMethod().Name yields the override's own name, so these three events
            // forward names that keep the AE_ prefix, such as AE_PlaySound, with the key alone as
            // the parameter.
            MethodBase base_ = MethodBase.GetCurrentMethod();
            Forward(base_.Name, _key);
        }
        public override void AE_Instantiate(string _key)
        {
            MethodBase base_ = MethodBase.GetCurrentMethod();
            Forward(base_.Name, _key);
        }
        public override void AE_ShakeMainCamera(string _key)
        {
            MethodBase base_ = MethodBase.GetCurrentMethod();
            Forward(base_.Name, _key);
        }
        public override void AE_ChangeTrailOption(string _key)
        {
            // Here the name is written without the prefix, and the parameter is an array of this
            // GameObject followed by the key. That is the layout that
            // AnimEventTrigger.ChangeTrailOption(object) and Hit(object) unpack as param[0] and
            // param[1].
            Forward("ChangeTrailOption", new object[] {gameObject, _key});
        }
        public override void AE_Hit(string _key)
        {
            Forward("Hit", new object[] {gameObject, _key});
        }
        public override void AE_Hit2Start(string _key)
        {
        }
        public override void AE_Hit2(string _key)
        {
        }
        public override void AE_AttackMove(string _key)
        {
            // Uses the same sender-plus-key array layout as ChangeTrailOption and Hit.
            Forward("SetAttackMove", new object[] { gameObject, _key });
        }
        public override void AE_TargetMove(string _key)
        {
        }
        public override void AE_NextCombo()
        {
        }
        public override void AE_SendSignals(string _key)
        {
        }
        public override void AE_PlayAnim(string _key)
        {
        }
        public override void AE_AnimLoop(string _key)
        {
        }
    }
}
