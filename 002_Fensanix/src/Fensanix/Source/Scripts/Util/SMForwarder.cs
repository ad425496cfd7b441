using UnityEngine;
using System.Collections;

namespace Fensanix {
    /*!
     * \ingroup Fensanix-Util
     * \brief Send state (state machine) message to state machine parent (game object)
     */
    [AddComponentMenu("Fensanix/Util/SMForwarder")]
    public class SMForwarder : MonoBehaviour {
        /// <summary>
        /// Name of the method below, for callers that invoke it through SendMessage.
        /// </summary>
        public static readonly string funcName = "OnNewMessage";
        public GameObject addresee;
        public string msg;
        public ArrayList args = new ArrayList();

        void OnNewMessage() {
            // The whole ArrayList is sent as one argument, so the receiving method takes a single
            // parameter.
            addresee.SendMessage(msg, args);
        }
    }
}
