/*
 * Switches an agent between its idle and move animations. On each update event it checks whether
 * the motor's velocity is above a small threshold. Init reads the animation names and fade times
 * from AActionSemantics, sets both loops to Loop when present, and subscribes OnUpdate. The moving
 * field remembers the last state played, so a crossfade starts only on change, and setting it to
 * null forces the next update to play again.
 */
using UnityEngine;

namespace Fensanix.Action
{
    /// 모터의 이동 여부에 따라 대기/이동 애니를 번갈아 재생한다
    public class MovingAnimation : InstanceArchive.IInstace, IMovingAnimation
    {
        private AActionAgent agent;
        private string idleName, moveName;
        private float idleFade, moveFade;
        private bool active = true;
        private bool? moving = null;   //마지막으로 재생한 상태 (null: 없음)

        public event Util.BaseDelegateParams eventOnSetActive;

        public bool Active { get { return active; } }

        public void Init(params object[] _params)
        {
            agent = _params[0] as AActionAgent;
            idleName = AActionSemantics.Inst.GetIdleAnimName();
            idleFade = AActionSemantics.Inst.GetIdleFadeTime();
            moveName = AActionSemantics.Inst.GetMoveAnimName();
            moveFade = AActionSemantics.Inst.GetMoveFadeTime();

            IAnimation anim = agent.animation;
            anim.SetDefaultWrapMode(WrapMode.ClampForever);
            if (anim.Contains(idleName)) anim.SetWrapMode(idleName, WrapMode.Loop);
            if (anim.Contains(moveName)) anim.SetWrapMode(moveName, WrapMode.Loop);

            agent.MBEvents.AddEvent(MonoBehaviourEvents.UpdateEvent, OnUpdate);
        }

        private void OnUpdate(params object[] _params)
        {
            if (!active) return;
            // sqrMagnitude above 0.01 means speed above 0.1 units per second, so tiny drift still
            // counts as idle.
            bool isMoving = agent.Motor.Velocity.sqrMagnitude > 0.01f;
            // A null moving never equals a bool, so the first update after a reset always
            // crossfades.
            if (moving == isMoving) return;
            moving = isMoving;
            if (isMoving) agent.animation.CrossFade(moveName, moveFade);
            else agent.animation.CrossFade(idleName, idleFade);
        }

        public void ResetState() { moving = null; }

        public void SetIdleFadeTime(float _time) { idleFade = _time; }

        public void SetActive(bool _active)
        {
            active = _active;
            moving = null;
            // Because moving was just cleared, re-enabling plays the right animation at once
            // instead of waiting for the next update.
            if (_active) OnUpdate();
            if (eventOnSetActive != null) eventOnSetActive(_active);
        }

        public void ChangeIdleAnimInfo(string _n, float _t)
        {
            idleName = _n;
            idleFade = _t;
            // Cleared only when idle is showing, so the new idle animation is picked up on the
            // next update without disturbing a move in progress.
            if (moving == false) moving = null;
        }

        public void ChangeMoveAnimInfo(string _n, float _t)
        {
            moveName = _n;
            moveFade = _t;
            if (moving == true) moving = null;
        }
    }
}
