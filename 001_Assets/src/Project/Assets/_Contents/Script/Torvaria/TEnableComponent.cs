/*
 * Asks TorvariaFunctions to run EnableComponent by name, passing the targets, the component name
 * and the activate flag in that order.
 */
using UnityEngine;
using AdvancedInspector;

using Fensanix;

namespace Torvaria
{
    public class TEnableComponent : ATemplateBaseEvent
    {
        [Inspect]
        public Object[] targets;
        [Inspect]
        public string compName;
        [Inspect]
        public bool activate = true;

        public override void Call()
        {
            TorvariaFunctions.Call("EnableComponent", targets, compName, activate);
        }
    }
}
