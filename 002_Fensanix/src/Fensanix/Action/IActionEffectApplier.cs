/*
 * Declares how effect data is applied from an effect transform, either to what it reaches minus an
 * exclusion list, or at once to one target or a candidate list.
 */
using System.Collections;
using UnityEngine;

namespace Fensanix.Action
{
    /// 이펙트를 범위나 대상에 적용하는 객체
    public interface IActionEffectApplier
    {
        void ApplyEffect(IEffectData _eff, Transform _effectTransform, ArrayList _exclusion);
        void ApplyEffectImmediately(IEffectData _effectData, Transform _effectTransform, GameObject _target);
        void ApplyEffectImmediately(IEffectData _effectData, Transform _effectTransform, ArrayList _candidate);
    }
}
