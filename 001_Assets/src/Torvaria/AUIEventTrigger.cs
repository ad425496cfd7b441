/*
 * Turns a click on this collider-bearing object into an event call on AUITriggerManager.Inst.
 * Subclasses supply the event id and an optional layer check, and the parameter comes from
 * customParam or from a sibling Param component.
 */
using UnityEngine;

using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    [RequireComponent(typeof(BoxCollider))]
    public abstract class AUIEventTrigger : MonoBehaviour
    {
        //======================
        //引数経由で型を渡してはならない
        //======================

        protected abstract int EventID
        {
            get;
        }

        protected virtual int CustomCheckLayer
        {
            get
            {
                return AUITriggerManager.ManualLayer;
            }
        }

        public object customParam;
        object param;

        public abstract class Param : MonoBehaviour
        {
            public abstract object Data
            {
                get;
            }
        }

        void Awake()
        {
            UIEventTrigger trigger = gameObject.AddComponent<UIEventTrigger>();
            trigger.onClick.Add(new EventDelegate(Call));
            Param param = GetComponent<Param>();
            if( param != null )
            {
                // Data is read once here, so later changes to the Param component are not seen.
                this.param = param.Data;
            }
        }

        protected void Call()
        {
            // Layers above ManualLayer add a check: the call is dropped unless that layer is the
            // manager's active one.
            if (CustomCheckLayer > AUITriggerManager.ManualLayer)
            {
                if (!AUITriggerManager.Inst.CheckLayer(CustomCheckLayer))
                {
                    return;
                }
            }

            AUITriggerManager.Inst.Call(EventID, customParam != null ? customParam : param);
        }
    }
}
