/*
 * Base for components that are started with a parameter array and later ended, carrying a
 * serialized list of float keys paired with signal helpers.
 */
using UnityEngine;

namespace Torvaria {
    public abstract class AEventController : MonoBehaviour {
        [System.Serializable]
        public class SignalOnEvent {
            /// <summary>
            /// A float point that subclasses pair with the signals to fire at it.
            /// </summary>
            public float		key;
            public FCHelperEX	signals;
        }
        public SignalOnEvent[] signalOnEvent;

        public abstract void StartEventController(object[] _params);
        public abstract void EndEventController();
    }
}
