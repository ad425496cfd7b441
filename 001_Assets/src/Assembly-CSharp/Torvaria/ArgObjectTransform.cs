/*
 * Round-trips a target array and a pivot through an object array, targets at index 0 and pivot at
 * 1.
 */
using UnityEngine;
using AdvancedInspector;
using Fensanix;
//using TorvariaEnum;

namespace Torvaria
{
    public class ArgObjectTransform : ABaseArguments
    {
        [Inspect] public Object[] targets;
        [Inspect] public Transform pivot;

        public override object[] Get()
        {
            return new object[] { targets, pivot };
        }
        public override void Set(object[] _params)
        {
            targets = (Object[])_params[0];
            // A direct cast, so a non-null value that is not a Transform throws.
            pivot = (Transform)_params[1];
        }
    }
}
