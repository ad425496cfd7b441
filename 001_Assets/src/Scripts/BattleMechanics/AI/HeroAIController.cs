using UnityEngine;

namespace Torvaria
{
    /// <summary>
    /// 영웅(또는 아군 NPC/PC)의 AI.
    /// 혼자(alone)가 아니면 지킬 대상(guardTarget) 곁에서 싸우고, 혼자면 보통 AI 처럼 시야 안의 적을 찾는다.
    /// </summary>
    public class HeroAIController : AIController
    {
        /// <summary>
        /// 혼자 싸우는 영웅. (파티/지킬 대상 없이)
        /// </summary>
        public bool alone;

        protected override bool OnNoTarget()
        {
            if (alone)
            {
                return false;
            }

            return base.OnNoTarget();
        }

        protected override GameObject SelectTarget()
        {
            if (alone && guardTarget != null)
            {
                // 혼자일 때는 지킬 대상을 기준으로 삼지 않는다.
                GameObject saved = guardTarget;
                guardTarget = null;
                GameObject target = base.SelectTarget();
                guardTarget = saved;
                return target;
            }

            return base.SelectTarget();
        }
    }
}
