/*
 * After an optional delay measured on InfoAgent._Time, it instantiates a prefab under this
 * transform. It then copies each configured argument into the matching function slot of the
 * prefab's ExecuteYF, and calls it if the instance is inactive in the hierarchy.
 */
using UnityEngine;

using AdvancedInspector;
using Fensanix;

using System.Collections;
using System.Collections.Generic;

namespace Torvaria
{
    public class TCreateFuncPrefab : ATemplateBaseEvent
    {
        [Inspect]
        public GameObject prefab;
        [Inspect]
        public float delay;
        [Inspect]
        public bool disable;

        [Inspect(2)]
        public ArgumentInfo[] args;

        [System.Serializable]
        [AdvancedInspector(true)]
        public class ArgumentInfo
        {
            [ReadOnly]
            public string function;
            [CreateDerived]
            public ABaseArguments argument;
        }

        IEnumerator CoroutineCall()
        {
            float time = InfoAgent._Time + delay;
            while (true)
            {
                // With a delay of 0 or less the wait is skipped, and the spawn happens on the
                // coroutine's first step.
                if (delay > 0f && time > InfoAgent._Time)
                {
                    yield return null;
                    continue;
                }

                GameObject inst = Util.InstantiatePrefab(prefab, transform);
                ExecuteYF eyf = inst.GetComponent<ExecuteYF>();
                // args[i] goes to eyf.funcs[i] by index, so funcs needs at least args.Length
                // entries.
                for (int i = 0; i < args.Length; i++)
                {
                    eyf.funcs[i].args.Set(args[i].argument.Get());
                }
                if (eyf.gameObject.activeInHierarchy == false)
                {
                    eyf.Call();
                }
                break;
            }
        }
        public override void Call()
        {
            if (disable)
            {
                return;
            }
            // The coroutine runs on MonoBehaviourFunctions.Inst, so its life follows that object
            // rather than this one.
            MonoBehaviourFunctions.Inst.StartCoroutine(CoroutineCall());
        }
    }
}
