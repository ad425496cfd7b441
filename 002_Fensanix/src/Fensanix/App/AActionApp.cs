using UnityEngine;
using Fensanix.Action;

namespace Fensanix.App
{
    /// <summary>
    /// 액션 시스템을 쓰는 앱: 깨어날 때 게임의 액션 의미(semantics)와 이펙트 관리자를 만든다.
    /// </summary>
    public abstract class AActionApp : ABaseApp
    {
        protected abstract AActionSemantics CreateActionSemantics();

        protected override void OnAwake()
        {
            base.OnAwake();
            AActionSemantics.Inst = CreateActionSemantics();
            if (ActionEffectManager.Instance == null)
                ActionEffectManager.Create(Physics.gravity);
        }
    }
}
