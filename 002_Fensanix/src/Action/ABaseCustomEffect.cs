/*
 * Base for custom effect components: Init stores the effect data, then calls the subclass OnInit.
 */
using UnityEngine;

namespace Fensanix.Action
{
    public abstract class ABaseCustomEffect : MonoBehaviour
    {
        protected IEffectData eff;

        protected abstract void OnInit();

        public virtual void Init(IEffectData _eff)
        {
            eff = _eff;
            OnInit();
        }
    }
}
