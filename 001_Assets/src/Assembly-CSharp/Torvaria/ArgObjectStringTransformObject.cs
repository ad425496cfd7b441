/*
 * Packs four inspector-set values into an object array and unpacks them in the same index order,
 * so they can travel as generic parameters.
 */
using UnityEngine;
using AdvancedInspector;
using Fensanix;
//using TorvariaEnum;

namespace Torvaria
{
    public class ArgObjectStringTransformObject : ABaseArguments
    {
        [Inspect] public Object[] targets;
        [Inspect] public string text;
        [Inspect] public Transform pivot;
        [Inspect] public Object[] secondTargets;

        public override object[] Get()
        {
            return new object[] { targets, text, pivot, secondTargets };
        }
        public override void Set(object[] _params)
        {
            targets = (Object[])_params[0];
            text = (string)_params[1];
            // Uses as rather than a cast, so a non-Transform here leaves pivot null instead of
            // throwing.
            pivot = _params[2] as Transform;
            secondTargets = (Object[])_params[3];
        }
    }
}
