/*
 * Moves an agent through the NavMeshAgent on its GameObject, with three blocking flags on top.
 * Disabled and fixed both stop the agent and make SetDestination refuse, while paused halts it
 * until the next Resume or SetDestination. The speed read from the NavMeshAgent when it is found
 * is kept as OrgSpeed, so speed changes can be scaled from it rather than compounded. Every call
 * checks for a missing NavMeshAgent, so a motor without one does nothing.
 */
using UnityEngine;
using Fensanix;
using Fensanix.Action;

namespace Torvaria
{
    /// <summary>
    /// NavMeshAgent 로 움직이는 모터.
    /// </summary>
    public class NMAActionMotor : IActionMotor
    {
        public event Util.BaseDelegateParams eventOnSetDestination;

        readonly AActionAgent agent;
        NavMeshAgent nma;
        float orgSpeed;
        bool disabled;
        bool isFixed;
        bool paused;

        public NMAActionMotor(AActionAgent _agent)
        {
            agent = _agent;
            ResetGameObject();
        }

        /// <summary>
        /// 에이전트의 GameObject 가 바뀌었을 때 NavMeshAgent 를 다시 찾는다.
        /// </summary>
        public void ResetGameObject()
        {
            nma = agent.GetComponent<NavMeshAgent>();
            if (nma != null)
            {
                // The original speed is captured only when a NavMeshAgent is found; otherwise the
                // previous value is kept.
                orgSpeed = nma.speed;
            }
        }

        public NavMeshAgent _NavMeshAgent
        {
            get { return nma; }
        }

        public void ResetOrgSpeed(float _speed)
        {
            // Both the base speed and the current speed change, so later scaling starts from the
            // new value.
            orgSpeed = _speed;
            SetSpeed(_speed);
        }

        public float OrgSpeed
        {
            get { return orgSpeed; }
        }

        public bool IsValid()
        {
            return nma != null;
        }

        public bool IsActive()
        {
            return nma != null && nma.enabled;
        }

        public void SetActive(bool _active)
        {
            if (nma == null)
            {
                return;
            }
            nma.enabled = _active;
        }

        public bool IsDisabled()
        {
            return disabled;
        }

        public bool SetDisabled(bool _disabled)
        {
            // Returns the previous value so a caller can restore it later. Clearing the flag does
            // not restart movement.
            bool prev = disabled;
            disabled = _disabled;
            if (_disabled)
            {
                Stop();
            }
            return prev;
        }

        public bool SetDestination(Vector3 _dest)
        {
            // Refused moves return false without raising eventOnSetDestination.
            if (nma == null || !nma.enabled || disabled || isFixed)
            {
                return false;
            }

            // A paused agent is resumed first, since a new destination ends the pause.
            if (paused)
            {
                nma.Resume();
                paused = false;
            }

            nma.isStopped = false;
            bool result = nma.SetDestination(_dest);
            if (eventOnSetDestination != null)
            {
                // Listeners receive the destination and whether the NavMeshAgent accepted it.
                eventOnSetDestination(_dest, result);
            }
            return result;
        }

        public void Stop()
        {
            if (nma == null || !nma.enabled)
            {
                return;
            }
            // The path is dropped as well as halted, so a later Resume has nowhere to go until a
            // new destination is set.
            nma.ResetPath();
            nma.Stop();
        }

        public bool IsFixed()
        {
            return isFixed;
        }

        public void SetFixed(bool _fixed)
        {
            isFixed = _fixed;
            if (_fixed)
            {
                Stop();
            }
        }

        public Vector3 CurDestination
        {
            get { return nma != null ? nma.destination : agent.transform.position; }
        }

        public Vector3 Velocity
        {
            get
            {
                if (nma == null || !nma.enabled || paused)
                {
                    return Vector3.zero;
                }
                Vector3 v = nma.velocity;
                // When the actual velocity is zero, the desired velocity is reported instead.
                if (v.sqrMagnitude > 0f)
                {
                    return v;
                }
                return nma.desiredVelocity;
            }
        }

        public void SetSpeed(float _speed)
        {
            if (nma == null)
            {
                return;
            }
            nma.speed = _speed;
        }

        public void Pause()
        {
            if (nma == null || !nma.enabled)
            {
                return;
            }
            // Unlike Stop, this keeps the path, so Resume continues toward the same destination.
            paused = true;
            nma.Stop();
        }

        public void Resume()
        {
            if (nma == null || !nma.enabled)
            {
                return;
            }
            paused = false;
            nma.Resume();
        }
    }
}
