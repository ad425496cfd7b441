/*
 * Tracks which action or damaged clip plays on the agent and reports each one's end. SetAction and
 * SetDamaged start clips, crossfading when the fade time is above 0. The update callback
 * registered in Init polls clip progress each frame to fire eventOnEndAction or eventOnEndDamaged.
 * An empty action name means no action is tracked.
 */
using UnityEngine;
using Fensanix;
using Fensanix.Action;
using static Fensanix.ANewGDR;

namespace Fensanix.Action
{
    public class ActionAnimProcessor : InstanceArchive.IInstace
    {
        public Util.BaseDelegate eventOnEndAction;
        public Util.BaseDelegate eventOnEndDamaged;

        class AnimInfo
        {
            public readonly string  name = "";
            public readonly float   fadeTime;

            public AnimInfo(string _n, float _t)
            {
                name = _n;
                fadeTime = _t;
            }
        }

        AActionAgent agent = null;
        AnimInfo damagedAnimInfo = null;
        AnimInfo deathAnimInfo = null;

        /// <summary>
        /// Empty string means no action is tracked.
        /// </summary>
        string curActionName = "";
        bool damaging = false;

        public bool IsDamaged() { return damaging; }

        // like damaging, bear and dizzy
        public void SetCurAnimForever()
        {
            curActionName = "";
        }

        /// <summary>
        /// Returns 0 when no action is tracked; otherwise it returns the current clip progress,
        /// capped at 1.
        /// </summary>
        public float GetAnimProgress()
        {
            if (curActionName == "")
                return 0f;

            return Mathf.Min(agent.animation.GetCurProgress(), 1f);
        }

        public bool Active
        {
            get
            {
                if (curActionName != "")
                    return true;

                if (damaging)
                    return true;

                return false;
            }
        }

        void Clear()
        {
            curActionName = "";
            damaging = false;
        }

        public void Stop()
        {
            Clear();
        }

        /// <summary>
        /// _params[0] must be the agent, and AActionSemantics.Inst must already be set, because the
        /// damaged and death clip names are read once here.
        /// </summary>
        public void Init(params object[] _params)
        {
            agent = _params[0] as AActionAgent;

            damagedAnimInfo = new AnimInfo(AActionSemantics.Inst.GetDamagedAnimName(), AActionSemantics.Inst.GetDamagedFadeTime());
            deathAnimInfo = new AnimInfo(AActionSemantics.Inst.GetDeathAnimName(), AActionSemantics.Inst.GetDeathFadeTime());

            agent.eventOnResetGameObject += OnResetGameObject;

            agent.MBEvents.AddEvent(MonoBehaviourEvents.UpdateEvent, OnUpdate);
        }

        void OnResetGameObject(params object[] _params)
        {
            Clear();
        }

        public void SetAction(string _name, float _fadeTime, float _speed)
        {
            // Starting an action while knocked down logs an error and ends the down state, so the
            // two never run together.
            if ( agent.GetAC().DownState )
            {
                Debug.LogError(agent.gameObject.name + ": DownState");
                agent.GetAC().InitDownState();
            }
            
            Clear();
            curActionName = _name;

            agent.animation.SetAnimSpeed(_name, _speed);

            if (_fadeTime > 0f)
            {
                agent.animation.CrossFade(_name, _fadeTime);
            }
            else
            {
                agent.animation.Play(_name);
            }
        }

        /// <summary>
        /// Clears tracking first; if the agent lacks the clip, nothing plays.
        /// </summary>
        void SetAnim(AnimInfo _animInfo)
        {
            Clear();

            if (agent.animation.Contains(_animInfo.name) == false)
                return;

            if (_animInfo.fadeTime > 0f)
            {
                agent.animation.CrossFade(_animInfo.name, _animInfo.fadeTime);
            }
            else
            {
                agent.animation.Play(_animInfo.name);
            }
        }

        /// <summary>
        /// Refused while knocked down or already damaged, so repeated hits do not restart the
        /// damaged clip.
        /// </summary>
        public bool SetDamaged()
        {
            if (agent.GetAC().DownState)
                return false;

            if ( damaging )
                return false;

            Clear();

            SetAnim(damagedAnimInfo);
            damaging = true;

            return true;
        }

        /// <summary>
        /// SetAnim clears tracking, so no end event follows the death clip.
        /// </summary>
        public void SetDie()
        {
            SetAnim(deathAnimInfo);
        }

        void OnUpdate(params object[] _params)
        {
            UpdatePlayingAnim();
            UpdateDamagingAnim();
        }

        void UpdatePlayingAnim()
        {
            if (curActionName == "")
                return;

            // Looping clips never end on their own; they stay active until Stop or another clip
            // replaces them.
            if (agent.animation.GetCurAnimWrapMode() == WrapMode.Loop)
                return;

            if (agent.animation.GetCurProgress() < 1f)
                return;

            curActionName = "";

            if (eventOnEndAction != null)
                eventOnEndAction();
        }

        void UpdateDamagingAnim()
        {
            if (!damaging)
                return;

            // If the damaged clip no longer plays, damaging ends without eventOnEndDamaged.
            if (!agent.animation.GetAnimState(damagedAnimInfo.name))
            {
                damaging = false;
                return;
            }
            
            if (agent.animation.GetCurProgress() < 1f)
                return;
            
            // The end event fires while damaging is still true.
            if (eventOnEndDamaged != null)
                eventOnEndDamaged();
            
            damaging = false;
        }
    }
}
