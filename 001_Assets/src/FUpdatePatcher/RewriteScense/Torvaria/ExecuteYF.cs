/*
 * Runs a list of TorvariaFuncData entries once at start, after an optional delay, and again
 * whenever Call is invoked.
 */
using System.Collections;
using AdvancedInspector;
using UnityEngine;

namespace Torvaria
{
    [AdvancedInspector(true)]
    public class ExecuteYF : MonoBehaviour
    {
        /// <summary>
        /// AdvancedInspector creates new array entries through InvokeConstructor, which hands each
        /// entry this component.
        /// </summary>
        [ConstructorAttribute ("InvokeConstructor")]
        public TorvariaFuncData[] funcs;
        [Inspect]
        public float delay;
        
        private TorvariaFuncData InvokeConstructor()
        {
            return new TorvariaFuncData(this);
        }
        
        private IEnumerator Start()
        {
            if(delay > 0.0f)
            {
                yield return new WaitForSeconds(delay);
            }
            
            Call();
        }
        
        public void Call()
        {
            foreach(TorvariaFuncData func in funcs)
            {
                func.Call();
            }
        }
    }
}
