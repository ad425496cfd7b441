/*
 * Abstract bases for callable components and for components that pack their arguments into an
 * object array and back.
 */
using AdvancedInspector;
using UnityEngine;

namespace Torvaria
{
    [AdvancedInspector]
    public abstract class ATemplateBaseEvent : ComponentMonoBehaviour
    {
        public abstract void Call();
    }

    public abstract class ABaseArguments : ComponentMonoBehaviour
    {
        public abstract object[] Get();
        public abstract void Set(object[] _params);
    }
}
