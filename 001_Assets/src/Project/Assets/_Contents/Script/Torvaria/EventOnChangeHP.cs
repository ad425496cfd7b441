/*
 * Holds one HP threshold and its events, and fires those events at most once per instance, however
 * often Call is made.
 */
using AdvancedInspector;
using UnityEngine;


namespace Torvaria
{
    [System.Serializable]
    [AdvancedInspector(true)]
    public class EventOnChangeHP
    {
        private readonly MonoBehaviour owner;
        /// <summary>
        /// On this scale 1 is full HP, so 0.25 marks a quarter.
        /// </summary>
        [Tooltip("1=100%")]
        public float hpRate;
        [CreateDerived]
        public ATemplateBaseEvent[] functions;
        private bool called = false;

        public EventOnChangeHP(MonoBehaviour _owner)
        {
            owner = _owner;
        }
        private TorvariaFuncData InvokeConstructor()
        {
            return new TorvariaFuncData(owner);
        }
        public void Call()
        {
            if (called)
            {
                return;
            }
            foreach (var func in functions)
            {
                func.Call();
            }
            // Set only after every function has run, so the latch closes once the whole list has
            // completed.
            called = true;
        }
    }

}
