/*
 * Declares how an action agent is driven: the Play overloads start an action from a target, skill
 * data or a position and report whether it started. Stop and StopAIUR end actions, and the other
 * members handle down state, moving animation and effect application.
 */
using UnityEngine;

namespace Fensanix.Action
{
    /// 액션 에이전트의 액션을 조종하는 컨트롤러
    public interface IActionController
    {
        bool DownState { get; }
        void InitDownState();

        bool Play(GameObject _target);
        bool Play(GameObject _target, ANewGDR.AData _data);
        bool Play();
        bool Play(ANewGDR.AData _data);
        bool Play(ANewGDR.AData _data, Vector3 _pos);
        void Stop();
        void StopAIUR();

        void SetDefaultMovingAnimation();
        void SetMovingAnimation(IMovingAnimation _ma);
        void EnableMovingAnimation(bool _enable);

        void SetEffect(ANewGDR.AData _skillData, GameObject _opposite, int _effectID);
        void SetEffect(ANewGDR.AData _skillData, GameObject _opposite, ANewGDR.AData _effectData);
        void SetEffect(IEffectData _ed, GameObject _opposite);
    }
}
