/*
 * Wraps a Unity Animator as an IAnimation and treats layer 0 state names as animation names. It
 * keeps the last played name and a speed table per name, so Play and CrossFade reapply that name's
 * speed. Pause saves the animator speed and sets it to 0, and speed changes made while paused go
 * into the saved value so that Resume applies them. The wrap mode and culling setters are empty.
 */
using System.Collections;
using UnityEngine;

namespace Fensanix.Action
{
    /// Animator(메카님)를 IAnimation 으로 감싼다. 상태 이름을 애니 이름으로 쓴다.
    public class MecanimAnimation : IAnimation
    {
        private Animator animator;
        private string curAnimName = "";
        private float pausedSpeed = 1f;
        private bool pause = false;
        private Hashtable speeds = new Hashtable();

        public MecanimAnimation(Animator _animator)
        {
            animator = _animator;
        }

        public string CurAnimName { get { return curAnimName; } }

        public bool IsPause() { return pause; }

        public bool Pause()
        {
            if (pause) return false;
            // A second Pause returns false before this line, so the saved speed is never
            // overwritten with 0.
            pausedSpeed = animator.speed;
            animator.speed = 0f;
            pause = true;
            return true;
        }

        public bool Resume()
        {
            if (!pause) return false;
            animator.speed = pausedSpeed;
            pause = false;
            return true;
        }

        public void ResetGameObject(GameObject _new)
        {
            Animator a = _new.GetComponent<Animator>();
            // If the new object has no Animator, the old one stays in use.
            if (a != null) animator = a;
        }

        public void SetActive(bool _active) { animator.enabled = _active; }
        public void SetDefaultWrapMode(WrapMode _wm) { }
        public void SetWrapMode(string _animName, WrapMode _wm) { }
        public void SetCullingType(AnimationCullingType _ct) { }

        public void SetTime(float _time)
        {
            // Animator.Play takes normalized time, so seconds are divided by the current state's
            // length: 0.5 s into a 2 s clip gives 0.25. Max avoids dividing by zero, and nothing
            // happens before any animation has played.
            if (curAnimName != "") animator.Play(curAnimName, 0, _time / Mathf.Max(GetCurAnimLength(), 0.0001f));
        }

        public float GetAnimLength(string _animName)
        {
            // Only the current animation's length is known from the animator state; any other name
            // returns 0.
            return _animName == curAnimName ? GetCurAnimLength() : 0f;
        }

        public bool GetAnimState(string _animName)
        {
            return animator.GetCurrentAnimatorStateInfo(0).IsName(_animName);
        }

        public bool Contains(string _animName)
        {
            return animator.HasState(0, Animator.StringToHash(_animName));
        }

        /// <summary>
        /// Names with no speed set play at 1.
        /// </summary>
        private float SpeedOf(string _animName) { return speeds.Contains(_animName) ? (float)speeds[_animName] : 1f; }

        private void ApplySpeed()
        {
            // While paused the animator must stay at 0, so the new speed is saved for Resume
            // instead.
            if (pause) pausedSpeed = SpeedOf(curAnimName);
            else animator.speed = SpeedOf(curAnimName);
        }

        public bool SetAnimSpeed(string _animName, float _speed)
        {
            speeds[_animName] = _speed;
            if (_animName == curAnimName) ApplySpeed();
            return true;
        }

        public bool SetAnimOrgSpeed(string _animName, float _speed) { return SetAnimSpeed(_animName, _speed); }

        public void Play(string _animName)
        {
            curAnimName = _animName;
            animator.Play(_animName, 0, 0f);
            ApplySpeed();
        }

        public void CrossFade(string _animName) { CrossFade(_animName, 0.1f); }

        public void CrossFade(string _animName, float _fadeTime)
        {
            curAnimName = _animName;
            animator.CrossFade(_animName, _fadeTime);
            ApplySpeed();
        }

        public WrapMode GetCurAnimWrapMode()
        {
            return animator.GetCurrentAnimatorStateInfo(0).loop ? WrapMode.Loop : WrapMode.Once;
        }

        public float GetCurProgress() { return animator.GetCurrentAnimatorStateInfo(0).normalizedTime; }

        public float GetCurAnimLength() { return animator.GetCurrentAnimatorStateInfo(0).length; }
    }
}
