/*
 * Forwards its targets and message string to TorvariaFunctions under the name SendMessage.
 */
using UnityEngine;
using AdvancedInspector;

namespace Torvaria
{
    public class TSendMessage : ATemplateBaseEvent
    {
        [Inspect]
        public Object[] targets;
        [Inspect]
        public string message;

        public override void Call()
        {
            TorvariaFunctions.Call("SendMessage", targets, message);
        }
    }
}
