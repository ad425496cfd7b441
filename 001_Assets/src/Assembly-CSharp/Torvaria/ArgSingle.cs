/*
 * Wraps one float in a one-element object array and reads it back; Set needs a boxed float, and a
 * boxed int fails to unbox.
 */
using UnityEngine;
using AdvancedInspector;
using Fensanix;
//using TorvariaEnum;

namespace Torvaria
{
    public class ArgSingle : ABaseArguments
    {
        [Inspect] public float value;
        
        public override object[] Get()
        {
            return new object[] { value };
        }
        public override void Set(object[] _params)
        {
            value = (float)_params[0];
        }
    }
}
