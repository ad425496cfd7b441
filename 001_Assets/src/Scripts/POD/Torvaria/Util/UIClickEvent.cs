/*
 * Click handler for NGUI widgets. At Start it adds a UIEventTrigger whose onClick calls Call, and
 * unless manualColSize is set it sizes the required BoxCollider to the widget. Call fires the
 * optional FCHelperEX signal, then activates and deactivates the listed objects. SetSendMsgEvent
 * and AddSendMsgEvent build, at runtime, a signal that sends a message to another object.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
    [RequireComponent(typeof(BoxCollider))]
    public class UIClickEvent : MonoBehaviour
    {
        public GameObject[] activates;
        public GameObject[] inactivates;

        public FCHelperEX signalOnClick;
        public bool manualColSize; //! 콜라이더 사이즈 메뉴얼

        void Start()
        {
            UIEventTrigger _trigger = gameObject.AddComponent<UIEventTrigger>();
            _trigger.onClick.Add(new EventDelegate(Call));

            if (!manualColSize)
            {
                // Requires a UIWidget on the same object when automatic sizing is used.
                UIWidget _lb = GetComponent<UIWidget>();
                Vector3 size;

                size = new Vector3();
                size.x = _lb.width;
                size.y = _lb.height;
                // With zero depth the collider is flat, e.g. a 200 x 80 widget gets a 200 x 80 x 0
                // collider.
                size.z = 0.0f;

                GetComponent<BoxCollider>().size = size;
            }
        }

        void Call()
        {
            if (signalOnClick != null)
            {
                signalOnClick.Call();
            }

            // Inactivation runs after activation, so an object listed in both arrays ends
            // inactive.
            if (activates != null)
            {
                foreach (GameObject act in activates)
                {
                    act.SetActive(true);
                }
            }

            if (inactivates != null)
            {
                foreach (GameObject act in inactivates)
                {
                    act.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 받은 신호만 보냅니다
        /// </summary>
        public void ScpritCall()
        {
            Call();
        }

        /// <summary>
        /// 함수를 런타임 내에 셋팅할 때
        /// </summary>
        public void SetSendMsgEvent(bool _manualCol, GameObject _target, string _funcAndParam)
        {
            // When called right after AddComponent, Start has not run yet, so this flag still
            // decides collider sizing.
            manualColSize = _manualCol;

            signalOnClick = new FCHelperEX();
            // A single helper entry is configured to call SendMessage, with the target wrapped in
            // an Object array as param1 and the string passed unchanged as param2.
            signalOnClick.functions = new FCHelperEX.HelperEX[] { new FCHelperEX.HelperEX() };

            ((FunctionCollection.Param)signalOnClick.functions[0]).function = "SendMessage";
            ((FunctionCollection.Param)signalOnClick.functions[0]).param1 = new Object[] { _target };
            ((FunctionCollection.Param)signalOnClick.functions[0]).param2 = _funcAndParam;
        }

        #region static

        public static void AddSendMsgEvent(bool _manualCol, GameObject _target, GameObject _funcTarget, string _funcAndParam)
        {
            // _target receives the click component, while _funcTarget is the object the message is
            // sent to.
            UIClickEvent _comp =  _target.AddComponent<UIClickEvent>();
            _comp.SetSendMsgEvent(_manualCol, _funcTarget, _funcAndParam);
        }
        #endregion
    }
}
