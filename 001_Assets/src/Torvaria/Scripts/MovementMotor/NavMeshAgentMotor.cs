/*
 * Drives a unit through a Unity NavMeshAgent and adds a simple push model on top of it. Init must
 * run first to bind the agent and transform and to record the base speed. A non-impulse AddForce
 * stores a force that Update applies frame by frame through Move while decaying it, and
 * destination requests are ignored until that force dies out.
 */
using Fensanix;
using static Fensanix.Util;
using UnityEngine;

namespace Torvaria
{
    public class NavMeshAgentMotor : AMovementMotor
    {
        /// <summary>
        /// A stored force whose magnitude falls to 1 or below is treated as finished.
        /// </summary>
        private readonly static float valueDisableForce = 1f;
        private Transform mainTransform;
        private Vector3 currentForce = new Vector3();
        private float currentDrag = 1f;
        private bool remainingForce;
        private NavMeshAgent agent;
        private float orgSpeed;
        private BaseDelegate eventOnEndForce;

        public void Init(NavMeshAgent _agent, Transform _mainTransform)
        {
            agent = _agent;
            mainTransform = _mainTransform;

            // SetSpeed scales this recorded base, e.g. base 3.5 and _speed 2 give 7, so it must be
            // captured before any SetSpeed call.
            orgSpeed = agent.speed;
        }

        public override void SetDestination(Vector3 _destination)
        {
            if (!agent.enabled)
            {
                return;
            }

            // Pathing is suppressed while a push is active, so the agent does not steer against
            // it.
            if (remainingForce)
            {
                return;
            }

            agent.SetDestination(_destination);
        }

        public override void Stop()
        {
            if (!agent.enabled)
            {
                return;
            }

            // The pending force is dropped without invoking its end callback.
            remainingForce = false;
            currentForce.Set(0f, 0f, 0f);
            agent.velocity = new Vector3(0, 0f, 0f);
            agent.destination = mainTransform.position;
            agent.Stop();
        }

        public override void Move(Vector3 _offset)
        {
            if (!agent.enabled)
            {
                return;
            }

            agent.Move(_offset);
        }

        public override void AddForce(Vector3 _force, bool _impulse, float _drag, BaseDelegate _eventOnEndForce)
        {
            if (_impulse)
            {
                // An impulse is applied as one immediate offset, and its callback fires at once
                // even if Move skipped the offset because the agent is disabled.
                Move(_force);

                if (_eventOnEndForce != null)
                {
                    _eventOnEndForce.Invoke();
                }
                return;
            }

            // Replaces any earlier pending force and its callback; the replaced callback is never
            // invoked.
            currentForce = _force;
            currentDrag = _drag;
            remainingForce = true;

            eventOnEndForce = _eventOnEndForce;
        }

        private void UpdateForce()
        {
            if (!remainingForce)
            {
                return;
            }

            if (valueDisableForce >= currentForce.magnitude)
            {
                currentForce.Set(0f, 0f, 0f);
                remainingForce = false;

                if (eventOnEndForce != null)
                {
                    eventOnEndForce.Invoke();
                    eventOnEndForce = null;
                }
                return;
            }

            // Example: force (10,0,0), drag 1 and deltaTime 0.1 move the unit 1 unit and leave 9.
            // Each frame scales the force by 1 − deltaTime × drag, so a drag of 0 never ends the
            // push.
            Vector3 offset = currentForce * Time.deltaTime;

            // If the agent is disabled, Move does nothing, yet the force below still decays.
            Move(offset);

            currentForce -= offset * currentDrag;
        }

        public override void Update()
        {
            UpdateForce();
        }

        public override void SetSpeed(float _speed)
        {
            agent.speed = orgSpeed * _speed;
        }

        public override float GetSpeed()
        {
            return agent.speed;
        }

        public override Vector3 GetVelocity()
        {
            return agent.velocity;
        }

        public override Vector3 GetDestination()
        {
            return agent.destination;
        }

        public override float GetRemainingDistance()
        {
            return agent.remainingDistance;
        }

        public override bool HasRemainingForce()
        {
            return remainingForce;
        }

        public override bool Enable
        {
            get { return agent.enabled; }
        }

        public override void SetEnable(bool _enable)
        {
            agent.enabled = _enable;
        }
    }
}
