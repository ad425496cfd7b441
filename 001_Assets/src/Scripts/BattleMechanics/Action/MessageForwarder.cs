using UnityEngine;

namespace Torvaria
{
    /// <summary>
    /// 콜백 전달용 오브젝트. Do 가 불리면 receiver 에게 method 메시지를 param 과 함께 보내고 사라진다.
    /// (iTween 의 oncomplete 처럼 GameObject 와 메서드 이름만 받는 곳에 인자를 실어 보낼 때)
    /// </summary>
    public class MessageForwarder : MonoBehaviour
    {
        public GameObject receiver;
        public string method;
        object param;

        public static GameObject Create(GameObject _receiver, string _method, object _param)
        {
            GameObject go = new GameObject("MessageForwarder_" + _method);
            MessageForwarder mf = go.AddComponent<MessageForwarder>();
            mf.receiver = _receiver;
            mf.method = _method;
            mf.param = _param;
            return go;
        }

        public void Do()
        {
            if (receiver != null)
            {
                if (param != null)
                {
                    receiver.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    receiver.SendMessage(method, SendMessageOptions.DontRequireReceiver);
                }
            }

            Destroy(gameObject);
        }
    }
}
