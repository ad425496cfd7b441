/*
 * Wraps one string in a one-element object array and restores it; a null element gives a null
 * text, and any non-string throws.
 */
using UnityEngine;
using AdvancedInspector;
using Fensanix;
//using TorvariaEnum;

namespace Torvaria
{
    public class ArgString : ABaseArguments
    {
        [Inspect] public string text;
        
        public override object[] Get()
        {
            return new object[] { text };
        }
        public override void Set(object[] _params)
        {
            text = (string)_params[0];
        }
    }
}
