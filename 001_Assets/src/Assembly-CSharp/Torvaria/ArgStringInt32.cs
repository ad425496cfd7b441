/*
 * Carries a string and an int through an object array, in that order.
 */
using UnityEngine;
using AdvancedInspector;
using Fensanix;
//using TorvariaEnum;

namespace Torvaria
{
    public class ArgStringInt32 : ABaseArguments
    {
        [Inspect] public string text;
        [Inspect] public int value;
        
        public override object[] Get()
        {
            return new object[] { text, value };
        }
        public override void Set(object[] _params)
        {
            text = (string)_params[0];
            // Unboxing needs a boxed int; a boxed float or long in slot 1 throws.
            value = (int)_params[1];
        }
    }
}
