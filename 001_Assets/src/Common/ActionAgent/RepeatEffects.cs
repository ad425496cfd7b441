/*
 * Runs effects that re-apply their abilities on a timer, for effect sorts that CheckSort accepts.
 * New builds an instance whose repeat count is clamped to at least 1 and adds it to the shared
 * instances list. Each OnUpdate takes the frame delta from _params[0], counts down each instance's
 * timer, and calls the base Reset when the timer runs out. Instances with no repeats left are
 * gathered and then passed to Remove, which releases each of their abilities before the base
 * removal.
 */
using System.Collections;
using System.Collections.Generic;
using Fensanix;
using Fensanix.Action;

namespace Torvaria
{
    /// <summary>
    /// FiniteEffects 가 맡지 않는 이펙트 : 여러 번 되풀이하는 이펙트(repeat > 1, tic 마다 능력을 다시 적용)와
    /// 한 번에 끝나는 이펙트(tic 0). 다 되풀이하면 능력을 풀고 지운다.
    /// </summary>
    public class RepeatEffects : AFiniteEffects
    {
        class RepeatInstance : BaseEffectInstance
        {
            public readonly float tic;
            public int remain;      // 남은 되풀이 횟수
            public float time;      // 다음 되풀이까지

            public RepeatInstance(IEffectData _ed, List<IAbility> _abils, int _repeat, float _tic) : base(_ed, _abils)
            {
                tic = _tic;
                // A repeat of 3 gives remain 2, so Reset runs twice here. A repeat of 1, or 0
                // clamped to 1, gives remain 0, and the first OnUpdate removes the instance
                // without a Reset.
                remain = _repeat - 1;   // 첫 번째는 Set 에서
                time = _tic;
            }
        }

        public override BaseEffectInstance New(IEffectData _eff, List<IAbility> _abils)
        {
            if (!CheckSort(_eff))
            {
                return null;
            }

            RepeatInstance ri = new RepeatInstance(_eff, _abils, System.Math.Max(1, _eff.GetRepeat()), _eff.GetTic());
            instances.Add(ri);
            return ri;
        }

        public override void Remove(BaseEffectInstance _bi)
        {
            // An instance that is not in the list, such as one already removed, is skipped, so its
            // abilities are not released twice.
            if (!instances.Contains(_bi))
            {
                return;
            }

            foreach (IAbility abil in _bi.abils)
            {
                abil.Release();
            }
            base.Remove(_bi);
        }

        protected override void OnUpdate(object[] _params)
        {
            float deltaTime = (float)_params[0];
            ArrayList ends = new ArrayList();

            foreach (RepeatInstance ri in instances.ToArray())
            {
                if (ri.remain <= 0)
                {
                    ends.Add(ri);
                    continue;
                }

                ri.time -= deltaTime;
                if (ri.time > 0f)
                {
                    continue;
                }

                // The overshoot is kept: with tic 0.5 and a delta of 0.7, time goes 0.5 to -0.2,
                // then to 0.3. With tic 0, time stays at or below zero, so the instance fires on
                // every update.
                ri.time += ri.tic > 0f ? ri.tic : 0f;
                ri.remain--;
                Reset(ri);

                if (ri.remain <= 0)
                {
                    ends.Add(ri);
                }
            }

            // Removal waits until the loop is done, because Remove changes instances.
            foreach (RepeatInstance ri in ends)
            {
                Remove(ri);
            }
        }
    }
}
