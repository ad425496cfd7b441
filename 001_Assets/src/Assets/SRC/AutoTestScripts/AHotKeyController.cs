/*
 * Base component that polls its configured hot keys every frame and passes the semantic string of
 * each key pressed this frame to the subclass's OnKeyDown.
 */
using UnityEngine;

namespace Test
{
    public abstract class AHotKeyController : UnityEngine.MonoBehaviour
    {
        [System.Serializable]
        public class HotKey
        {
            public KeyCode keycode;
            public string semantic;
        }

        public HotKey[] hotKeys;

        /// <summary>
        /// Keys pressed in the same frame each produce a call, in array order.
        /// </summary>
        void Update()
        {
            foreach (var hotKey in hotKeys)
            {
                if (UnityEngine.Input.GetKeyDown(hotKey.keycode))
                {
                    OnKeyDown(hotKey.semantic);
                }
            }
        }

        protected abstract void OnKeyDown(string _semantic);
    }
}
