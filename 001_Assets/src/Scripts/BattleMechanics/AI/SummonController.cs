/*
 * Summoned unit AI. When there is no combat target, it follows a leader: the guard target first,
 * otherwise the summoner's player character unless that is this object itself. It stops within
 * FollowDistance and runs faster beyond CatchUpDistance. speedChanged records whether the boost is
 * applied, so the motor speed is set only when that state flips. Update drops the boost once a
 * target exists or speed changing is disabled, then runs the base AI.
 */
using UnityEngine;

namespace Torvaria
{
    /// <summary>
    /// 소환사(PlayerController)가 부르는 파수병의 AI.
    /// 싸울 대상이 없으면 플레이어 캐릭터(또는 지킬 대상)를 따라가고,
    /// 멀리 떨어지면 이동 속도를 올려 따라잡는다.
    /// </summary>
    public class SummonController : AIController
    {
        /// <summary>
        /// true 면 따라잡기 위한 이동 속도 변경을 하지 않는다. (컷신 등)
        /// </summary>
        public static bool DisableMotorSpeedChanging = false;

        public static float FollowDistance = 3f;        // 이 거리 안이면 멈춘다
        public static float CatchUpDistance = 8f;       // 이 거리 밖이면 빨리 달린다
        public static float CatchUpSpeedScale = 1.5f;

        PlayerController pc;
        bool speedChanged;

        public PlayerController _PlayerController
        {
            get { return pc; }
        }

        public void RegisterPlayerController(PlayerController _pc)
        {
            pc = _pc;
        }

        GameObject GetLeader()
        {
            if (guardTarget != null)
            {
                return guardTarget;
            }

            if (pc != null && pc.PlayerGameObject != null && pc.PlayerGameObject != gameObject)
            {
                return pc.PlayerGameObject;
            }

            return null;
        }

        protected override bool OnNoTarget()
        {
            GameObject leader = GetLeader();
            if (leader == null)
            {
                return false;
            }

            Vector3 diff = leader.transform.position - agent.transform.position;
            // Only horizontal distance counts, so height differences do not trigger following.
            diff.y = 0f;
            float dist = diff.magnitude;

            // For example, at distance 10 the speed becomes OrgSpeed times 1.5 and the unit moves.
            // At 5 it moves at its original speed. At 2 it stops and returns false.
            SetCatchUp(dist > CatchUpDistance);

            if (dist > FollowDistance)
            {
                agent.Go(leader.transform.position);
                return true;
            }

            agent.Motor.Stop();
            return false;
        }

        void SetCatchUp(bool _catchUp)
        {
            if (DisableMotorSpeedChanging)
            {
                _catchUp = false;
            }

            // Applies a speed only when the boost state actually changes.
            if (speedChanged == _catchUp)
            {
                return;
            }

            speedChanged = _catchUp;
            // The speed is derived from OrgSpeed, not the current speed, so repeated toggles never
            // compound the boost.
            float org = agent.Motor.OrgSpeed;
            agent.Motor.SetSpeed(_catchUp ? org * CatchUpSpeedScale : org);
        }

        protected override void Update()
        {
            // Restores normal speed before combat logic runs, so attacks and chases use the
            // original speed.
            if (speedChanged && agent != null && (DisableMotorSpeedChanging || agent.Target != null))
            {
                SetCatchUp(false);
            }

            base.Update();
        }
    }
}
