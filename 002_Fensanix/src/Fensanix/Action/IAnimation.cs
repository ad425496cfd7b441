/*
 * Declares a name-based playback contract over Unity's legacy animation types: callers can play or
 * crossfade clips by name, pause and resume, and query progress and lengths. Callers can also set
 * wrap mode, culling and per-clip speed, and ResetGameObject rebinds the implementation to a new
 * GameObject.
 */
using System;
using Fensanix;
using UnityEngine;

namespace Fensanix.Action
{
    public interface IAnimation
    {
        string CurAnimName { get; }

        bool IsPause();
        /// <summary>
        /// Pause and Resume return a bool rather than void, so callers receive a result for each
        /// call.
        /// </summary>
        bool Pause();
        bool Resume();
        void ResetGameObject(GameObject _new);
        void SetActive(bool _active);
        void SetDefaultWrapMode(WrapMode _wm);
        void SetWrapMode(string _animName, WrapMode _wm);
        void SetCullingType(AnimationCullingType _ct);
        void SetTime(float _time);
        float GetAnimLength(string _animName);
        bool GetAnimState(string _animName);
        bool Contains(string _animName);

        bool SetAnimSpeed(string _animName, float _speed);
        bool SetAnimOrgSpeed(string _animName, float _speed);

        void Play(string _animName);
        void CrossFade(string _animName);
        void CrossFade(string _animName, float _fadeTime);

        WrapMode GetCurAnimWrapMode();
        float GetCurProgress();
        float GetCurAnimLength();
    }
}
