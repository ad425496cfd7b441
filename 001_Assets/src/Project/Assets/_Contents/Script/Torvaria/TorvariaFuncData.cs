/*
 * Names a function and its argument set, and on Call hands both to TorvariaFunctions, with the
 * arguments unpacked through Get.
 */
using AdvancedInspector;
using UnityEngine;

namespace Torvaria
{
    [System.Serializable]
    [AdvancedInspector()]
    public class TorvariaFuncData
    {
        public readonly MonoBehaviour owner;
        public string function;
        [CreateDerived]
        [Inspect(2)]
        public ABaseArguments args;

        public TorvariaFuncData(MonoBehaviour _owner)
        {
            owner = _owner;
        }

        void OnCallFunc(object[] _params)
        {
            // args.Get() supplies the parameters in the order the argument class packs them.
            TorvariaFunctions.Call(function, args.Get());
        }
        public void Call()
        {
            if (function == string.Empty)
            {
                return;
            }
            OnCallFunc(null);
        }
    }
}
