/*
 * Relays a parameterless OnEvent call to every handler subscribed to eventOnEvent; with no
 * subscribers, nothing happens.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria {
    public class CustomEvent : MonoBehaviour
    {
        public event Util.BaseDelegate eventOnEvent;

        public void OnEvent()
        {
            if(null != eventOnEvent) {
                eventOnEvent.Invoke();
            }
        }
        
    }

}
