/*
 * Sends a message to every active root GameObject, and BroadcastMessage passes it down to each
 * component in that hierarchy that has OnNewMessage. Objects without a receiver are skipped
 * without error. Each message carries an enum type set when it is built.
 */
using System;
using UnityEngine;

namespace Fensanix
{
    /// <summary>
    /// 메시지를 씬의 모든 오브젝트에 알린다: 받는 쪽은 OnNewMessage(BaseBroadCaster.AMessage) 를 가진 컴포넌트
    /// </summary>
    public class BaseBroadCaster : MonoBehaviour
    {
        public abstract class AMessage
        {
            public readonly Enum type;

            protected AMessage(Enum _type)
            {
                type = _type;
            }
        }

        public void Broadcast(AMessage _msg)
        {
            foreach (GameObject go in FindObjectsOfType<GameObject>())
            {
                // Only roots are used because BroadcastMessage already descends to children;
                // calling every object would deliver the message more than once.
                if (go.transform.parent == null)
                    go.BroadcastMessage("OnNewMessage", _msg, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
