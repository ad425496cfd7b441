/*
 * Declares the mover of an action agent: original speed, the active, disabled and fixed flags,
 * destination setting that reports success, velocity, pause and resume, and an event raised when a
 * destination is set.
 */
using UnityEngine;

namespace Fensanix.Action
{
    /// 액션 에이전트를 움직이는 모터
    public interface IActionMotor
    {
        event Util.BaseDelegateParams eventOnSetDestination;

        void ResetOrgSpeed(float _speed);
        float OrgSpeed { get; }

        bool IsValid();
        bool IsActive();
        void SetActive(bool _active);
        bool IsDisabled();
        bool SetDisabled(bool _disabled);

        bool SetDestination(Vector3 _dest);
        void Stop();

        bool IsFixed();
        void SetFixed(bool _fixed);

        Vector3 CurDestination { get; }
        Vector3 Velocity { get; }
        void SetSpeed(float _speed);

        void Pause();
        void Resume();
    }
}
