/*
 * Declares three ways to start an effect against an opposing GameObject: from skill data plus an
 * effect ID, from skill data plus an effect row, or from a ready IEffectData.
 */
using static Fensanix.ANewGDR;
using UnityEngine;

namespace Fensanix.Action
{
    public interface IEffectOccurence
    {
        void SetEffect(AData _skillData, GameObject _opposite, int _effectID);
        void SetEffect(AData _skillData, GameObject _opposite, AData _effectData);
        void SetEffect(IEffectData _ed, GameObject _opposite);
    }
}
