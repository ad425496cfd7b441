/*
 * Wraps a single Transform in an object array and casts it back; null passes through, and any
 * other type throws.
 */
using UnityEngine;
using AdvancedInspector;
using Fensanix;
//using TorvariaEnum;

namespace Torvaria
{
    public class ArgTransform : ABaseArguments
    {
        [Inspect] public Transform pivot;
        
        public override object[] Get()
        {
            return new object[] { pivot };
        }
        public override void Set(object[] _params)
        {
            pivot = (Transform)_params[0];
        }
    }
}
