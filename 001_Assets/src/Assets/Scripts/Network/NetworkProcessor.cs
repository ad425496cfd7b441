using System.Collections;
using System.Collections.Generic;
using Fensanix;
using Fensanix.App;
using Torvaria.Msg;
using Torvaria.Net;
using Torvaria.Net.Request;
using UnityEngine;

namespace Torvaria
{
    /// <summary>
    /// 서버와의 통신을 맡는다.
    /// 요청(BaseData)을 Config.ServerPath + 요청 경로로 HTTP POST(WWW) 하고, 토큰(Config.token)과 쿠키(Info.Cookie)를 함께 보낸다.
    /// 보낼 때 Msg.RequestServer 를, 응답을 Response.WaitForRequest 가 검사한 뒤 Msg.ResultRequestServer 를
    /// 앱(ABaseApp.SendMsg, BaseBroadCaster)으로 씬에 알린다. 응답 메시지는 이 오브젝트도 OnNewMessage 로 받아
    /// 요청한 쪽의 콜백에 돌려준다 (그래서 앱 오브젝트가 있어야 콜백이 불린다: 게임에서는 늘 있다).
    /// </summary>
    public class NetworkProcessor : MonoBehaviour
    {
        public delegate void DelegateOnResponse(ResultRequestServer _msg);

        /// 응답을 기다리는 요청
        private class Waiting
        {
            public BaseData request;
            public WWW www;
            public DelegateOnResponse callback;
        }

        private static NetworkProcessor inst;

        public static NetworkProcessor Inst
        {
            get
            {
                if (inst == null)
                {
                    GameObject go = new GameObject("NetworkProcessor");
                    DontDestroyOnLoad(go);
                    go.AddComponent<NetworkProcessor>();
                }
                return inst;
            }
        }

        private readonly List<Waiting> mWaitings = new List<Waiting>();
        private int mWaitNetworkCount = 0;

        /// 응답을 기다리는 중인가 (로딩 표시 중)
        public bool IsWaitNetwork
        {
            get { return mWaitNetworkCount > 0; }
        }

        /// 마지막으로 보낸 요청
        public BaseData LastRequest
        {
            get;
            private set;
        }

        void Awake()
        {
            if (inst != null && inst != this)
            {
                Destroy(gameObject);
                return;
            }

            inst = this;

            if (Info.eventSetCookie == null)
                Info.eventSetCookie = OnSetCookie;
            if (Info.eventSetPathCookie == null)
                Info.eventSetPathCookie = OnSetPathCookie;
        }

        void OnDestroy()
        {
            if (inst == this)
                inst = null;
        }

        /// 게임 서버에 요청한다 (세션 쿠키)
        public void Request(BaseData _request, DelegateOnResponse _callback)
        {
            Send(_request, _callback, Info.Cookie);
        }

        /// 패스 쿠키(Info.CookiePath)로 요청한다
        public void RequestOtherPath(BaseData _request, DelegateOnResponse _callback)
        {
            Send(_request, _callback, Info.CookiePath);
        }

        private void Send(BaseData _request, DelegateOnResponse _callback, string _cookie)
        {
            LastRequest = _request;

            string url = Config.ServerPath + _request.GetPath();
            WWWForm form = _request.GetForm(Config.token);

            Dictionary<string, string> headers = form.headers;
            if (string.IsNullOrEmpty(_cookie) == false)
                headers["Cookie"] = _cookie;

            Debug.Log("Request " + url);

            ABaseApp.SendMsg(new RequestServer(_request));

            Waiting waiting = new Waiting();
            waiting.request = _request;
            waiting.www = new WWW(url, form.data, headers);
            waiting.callback = _callback;
            mWaitings.Add(waiting);

            StartCoroutine(Process(waiting));
        }

        private IEnumerator Process(Waiting _waiting)
        {
            // 응답 검사가 끝나면 ResultRequestServer 가 방송되고 OnNewMessage 에서 콜백한다
            yield return StartCoroutine(Response.WaitForRequest(_waiting.www, _waiting.request));

            mWaitings.Remove(_waiting);
        }

        /// 앱이 방송한 메시지 (BaseBroadCaster 가 OnNewMessage 로 보냄): 응답이면 그 요청의 콜백에 넘긴다
        public void OnNewMessage(BaseBroadCaster.AMessage _msg)
        {
            ResultRequestServer result = _msg as ResultRequestServer;
            if (result == null)
                return;

            for (int i = 0; i < mWaitings.Count; ++i)
            {
                Waiting waiting = mWaitings[i];
                if (waiting.request.GetID() != result.requestID || waiting.www.isDone == false)
                    continue;

                mWaitings.RemoveAt(i);

                if (waiting.callback != null)
                    waiting.callback(result);
                return;
            }
        }

        /// 응답 기다림 표시를 켠다 (요청마다 한 번, 겹치면 센다)
        public void StartWaitNetworkLoading(BaseData _request = null)
        {
            if (_request != null)
                LastRequest = _request;

            if (mWaitNetworkCount++ == 0)
                SceneManager.StartActivityIndicator();
        }

        public void EndWaitNetworkLoading()
        {
            if (mWaitNetworkCount <= 0)
                return;

            if (--mWaitNetworkCount == 0)
                SceneManager.StopActivityIndicator();
        }

        private static void OnSetCookie()
        {
            Debug.Log("Cookie : " + Info.Cookie);
        }

        private static void OnSetPathCookie()
        {
            Debug.Log("CookiePath : " + Info.CookiePath);
        }
    }
}
