/*
 * Abstract contract for moving a unit: direct offsets, destination pathing, instant or decaying
 * pushes, speed scaling and a per-frame Update. DummyMotor implements it as no-ops, and
 * NavMeshAgentMotor implements it through a NavMeshAgent.
 */
using static Fensanix.Util;
using UnityEngine;

namespace Torvaria
{
    public abstract class AMovementMotor
    {
        public abstract bool Enable { get; }

        public abstract void SetEnable(bool _eanble);

        public abstract bool HasRemainingForce();

        public abstract void Move(Vector3 _offset);

        public abstract void SetDestination(Vector3 _destination);

        public abstract void SetSpeed(float _speed);

        public abstract void AddForce(Vector3 _force, bool _impulse, float _drag, BaseDelegate _eventOnEndForce);

        public abstract void Stop();

        public abstract float GetSpeed();

        public abstract Vector3 GetVelocity();

        public abstract Vector3 GetDestination();

        public abstract float GetRemainingDistance();

        /// <summary>
        /// In NavMeshAgentMotor this call advances the pending force.
        /// </summary>
        public abstract void Update();
    }
}
