/*
 * Carries two floats through an object array, with value1 at index 0 and value2 at 1.
 */
using UnityEngine;
using AdvancedInspector;
using Fensanix;
//using TorvariaEnum;

namespace Torvaria
{
    public class ArgSingleSingle : ABaseArguments
    {
        [Inspect] public float value1;
        [Inspect] public float value2;
        
        public override object[] Get()
        {
            return new object[] { value1, value2 };
        }
        public override void Set(object[] _params)
        {
            value1 = (float)_params[0];
            // Unboxing needs each element to be exactly a float; a boxed int or double throws.
            value2 = (float)_params[1];
        }
    }
}
