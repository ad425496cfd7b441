/*
 * Asks TorvariaFunctions to run SetActiveDelayed by name, passing the targets, then the activate
 * flag, then the delay.
 */
using UnityEngine;

using AdvancedInspector;
using Fensanix;


namespace Torvaria
{
    public class TSetActive : ATemplateBaseEvent
    {
        [Inspect] public Object[] targets;
        [Inspect] public float delay;
        [Inspect] public bool activate = true;

        public override void Call()
        {
            TorvariaFunctions.Call("SetActiveDelayed", targets, activate, delay);
        }
    }
}
