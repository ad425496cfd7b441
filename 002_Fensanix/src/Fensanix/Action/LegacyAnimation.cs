/*
 * Puts a legacy Animation behind IAnimation. It keeps the current clip name, a pause flag and two
 * speed tables. orgSpeed holds each state's speed from before a pause so that Resume can restore
 * it. speedScale holds a base speed for each clip, set by SetAnimOrgSpeed and multiplied by
 * SetAnimSpeed. While paused, speed changes are written into orgSpeed instead of the live state,
 * so they apply on Resume and the clips stay frozen until then.
 */
using System.Collections;
using UnityEngine;

namespace Fensanix.Action
{
    /// 레거시 Animation 컴포넌트를 IAnimation 으로 감싼다
    public class LegacyAnimation : IAnimation
    {
        private Animation anim;
        private string curAnimName = "";
        private bool pause = false;
        private Hashtable orgSpeed = new Hashtable();   //일시정지 전 속도
        private Hashtable speedScale = new Hashtable(); //애니별 원 속도

        public LegacyAnimation(Animation _anim)
        {
            anim = _anim;
        }

        public string CurAnimName { get { return curAnimName; } }

        public bool IsPause() { return pause; }

        public bool Pause()
        {
            // A second Pause returns false without overwriting the stored speeds with the zeros
            // set by the first.
            if (pause) return false;
            foreach (AnimationState s in anim)
            {
                orgSpeed[s.name] = s.speed;
                s.speed = 0f;
            }
            pause = true;
            return true;
        }

        public bool Resume()
        {
            if (!pause) return false;
            // Only states recorded at pause time get their speed back; the table is then emptied
            // for the next pause.
            foreach (AnimationState s in anim)
                if (orgSpeed.Contains(s.name)) s.speed = (float)orgSpeed[s.name];
            orgSpeed.Clear();
            pause = false;
            return true;
        }

        public void ResetGameObject(GameObject _new)
        {
            Animation a = _new.GetComponent<Animation>();
            // If the new object has no Animation, the old one stays. The clip name, pause flag and
            // speed tables carry over either way.
            if (a != null) anim = a;
        }

        public void SetActive(bool _active) { anim.enabled = _active; }

        public void SetDefaultWrapMode(WrapMode _wm) { anim.wrapMode = _wm; }

        public void SetWrapMode(string _animName, WrapMode _wm)
        {
            AnimationState s = anim[_animName];
            if (s != null) s.wrapMode = _wm;
        }

        public void SetCullingType(AnimationCullingType _ct) { anim.cullingType = _ct; }

        public void SetTime(float _time)
        {
            AnimationState s = CurState;
            if (s != null) s.time = _time;
        }

        public float GetAnimLength(string _animName)
        {
            AnimationState s = anim[_animName];
            return s == null ? 0f : s.length;
        }

        public bool GetAnimState(string _animName) { return anim.IsPlaying(_animName); }

        public bool Contains(string _animName) { return anim[_animName] != null; }

        public bool SetAnimSpeed(string _animName, float _speed)
        {
            AnimationState s = anim[_animName];
            if (s == null) return false;
            // The requested speed is scaled by the clip's base speed, or by 1 if none was set.
            // With a base of 1.5, SetAnimSpeed(2) gives 3.
            float org = speedScale.Contains(_animName) ? (float)speedScale[_animName] : 1f;
            if (pause) orgSpeed[_animName] = org * _speed;
            else s.speed = org * _speed;
            return true;
        }

        public bool SetAnimOrgSpeed(string _animName, float _speed)
        {
            AnimationState s = anim[_animName];
            if (s == null) return false;
            speedScale[_animName] = _speed;
            if (pause) orgSpeed[_animName] = _speed;
            else s.speed = _speed;
            return true;
        }

        public void Play(string _animName)
        {
            if (!Contains(_animName)) return;
            curAnimName = _animName;
            // Stopping first rewinds the clip, so a clip that is already playing starts over
            // instead of continuing.
            anim.Stop(_animName);
            anim.Play(_animName);
        }

        public void CrossFade(string _animName)
        {
            if (!Contains(_animName)) return;
            curAnimName = _animName;
            anim.CrossFade(_animName);
        }

        public void CrossFade(string _animName, float _fadeTime)
        {
            if (!Contains(_animName)) return;
            curAnimName = _animName;
            anim.CrossFade(_animName, _fadeTime);
        }

        /// <summary>
        /// This is null until Play or CrossFade has accepted a clip name.
        /// </summary>
        private AnimationState CurState { get { return curAnimName == "" ? null : anim[curAnimName]; } }

        public WrapMode GetCurAnimWrapMode()
        {
            AnimationState s = CurState;
            return s == null ? WrapMode.Default : s.wrapMode;
        }

        public float GetCurProgress()
        {
            AnimationState s = CurState;
            // Returns 0 when there is no current clip or its length is zero. Time 0.5 on a
            // 2-second clip gives 0.25.
            if (s == null || s.length <= 0f) return 0f;
            return s.time / s.length;
        }

        public float GetCurAnimLength()
        {
            AnimationState s = CurState;
            return s == null ? 0f : s.length;
        }
    }
}
