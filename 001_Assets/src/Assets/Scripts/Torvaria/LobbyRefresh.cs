using UnityEngine;

namespace Torvaria
{
    //로비 개발용 스위치 (디버그 빌드에서만 본다).. 레벨 제한 없이, 요일 던전 매일, 횟수 제한 없이
    public class LobbyRefresh : MonoBehaviour
    {
        public bool NoLevel = false;            //팀 레벨 제한 무시
        public bool IsEveryDay = false;         //요일 컨텐츠를 매일 연다
        public bool UnlimitedCount = false;     //입장 횟수 제한 무시

        private static LobbyRefresh instance;

        public static LobbyRefresh Inst
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("LobbyRefresh");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<LobbyRefresh>();
                }
                return instance;
            }
        }

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
