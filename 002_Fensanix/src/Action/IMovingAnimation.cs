/*
 * Declares the contract for an animation component that switches between idle and move clips, can
 * be toggled active, and exposes an activation event.
 */
using System;
using static Fensanix.Util;
using Fensanix;
using UnityEngine;

namespace Fensanix.Action
{
    public interface IMovingAnimation
    {
        event BaseDelegateParams eventOnSetActive;

        bool Active { get; }
        
        void ResetState();

        void SetIdleFadeTime(float _time);
        
        void SetActive(bool _active);
        
        void ChangeIdleAnimInfo(string _n, float _t);
        void ChangeMoveAnimInfo(string _n, float _t);
    }
}
