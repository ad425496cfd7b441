/*
 * Inert motor that fills the AMovementMotor contract without moving anything: it only stores the
 * enable flag, and each query returns a fixed value.
 */
using static Fensanix.Util;
using UnityEngine;

namespace Torvaria
{
    public class DummyMotor : AMovementMotor
    {
        /// <summary>
        /// Stored and reported through Enable, but it gates nothing here.
        /// </summary>
        private bool enable = true;

        public override bool Enable
        {
            get { return enable; }
        }

        public override void SetEnable(bool _eanble)
        {
            enable = _eanble;
        }

        public override bool HasRemainingForce()
        {
            return false;
        }

        public override void Move(Vector3 _offset)
        {
        }

        public override void SetDestination(Vector3 _destination)
        {
        }

        public override void SetSpeed(float _speed)
        {
        }

        /// <summary>
        /// The end-of-force callback is discarded, so code waiting on it is never notified by this
        /// motor.
        /// </summary>
        public override void AddForce(Vector3 _force, bool _impulse, float _drag, BaseDelegate _eventOnEndForce)
        {
        }

        public override void Stop()
        {
        }

        public override float GetSpeed()
        {
            // A fixed 1 that SetSpeed does not change.
            return 1f;
        }

        public override Vector3 GetVelocity()
        {
            // Zero vector; GetDestination and GetRemainingDistance likewise report zero.
            return new Vector3();
        }

        public override Vector3 GetDestination()
        {
            return new Vector3();
        }

        public override float GetRemainingDistance()
        {
            return 0;
        }

        public override void Update()
        {
        }
    }
}
