using UnityEngine;
using Fensanix;

namespace Torvaria
{
    /// <summary>
    /// UI 루트(References.uiRoot)에 붙어 그 밑의 공용 UI 들을 가리킨다
    /// </summary>
    public class ReferencesUIRoot : MonoBehaviour
    {
        public static ReferencesUIRoot Inst;

        /// 전투 화면의 버튼 함수들 (자동 전투, 2배속...)
        public App2DButtonFunction buttonFunction;
        /// 채팅 창
        public ChatUI chatUI;
        public GameObject chatUIPrefab;

        /// 로비 튜토리얼과 전투 튜토리얼 프리팹
        public GameObject tutorialPrefab;
        public GameObject tutorialInGamePrefab;
        /// 떠 있는 튜토리얼
        public GameObject tutorialObj;

        void Awake()
        {
            Inst = this;
        }

        void OnDestroy()
        {
            if (Inst == this) Inst = null;
        }

        /// 로비 튜토리얼 _index 번을 띄운다
        public void SetTutorial(int _index)
        {
            DeleteTutorialInGame();

            tutorialObj = CreateTutorial(tutorialPrefab, "Tutorial");
            tutorialObj.SendMessage("SetTutorial", _index, SendMessageOptions.DontRequireReceiver);
        }

        /// 스테이지 _stageID 의 전투 튜토리얼을 띄운다
        public void SetTutorialInGame(int _stageID)
        {
            DeleteTutorialInGame();

            tutorialObj = CreateTutorial(tutorialInGamePrefab, "TutorialInGame");
            tutorialObj.SendMessage("SetTutorialInGame", _stageID, SendMessageOptions.DontRequireReceiver);
        }

        /// 떠 있는 튜토리얼을 지운다
        public void DeleteTutorialInGame()
        {
            if (tutorialObj == null) return;

            tutorialObj.SetActive(false);
            Destroy(tutorialObj);
            tutorialObj = null;
        }

        /// 채팅 창을 (없으면 만들어) 준비한다
        public void SetChatUI()
        {
            if (chatUI == null)
            {
                chatUI = GetComponentInChildren<ChatUI>(true);
            }

            if (chatUI == null && chatUIPrefab != null)
            {
                GameObject go = Util.InstantiatePrefab(chatUIPrefab, transform);
                chatUI = go.GetComponent<ChatUI>();
            }
        }

        GameObject CreateTutorial(GameObject _prefab, string _name)
        {
            GameObject go = _prefab != null ? Util.InstantiatePrefab(_prefab, transform) : new GameObject(_name);
            if (_prefab == null) go.transform.parent = transform;
            go.SetActive(true);
            return go;
        }
    }
}
