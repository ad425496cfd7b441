/*
 * Holds the game's shared state in one persistent MonoBehaviour and in statics: the logged-in
 * player's data, the chosen server, the settings, and the scene objects that other code reaches
 * through Inst. Awake registers the first instance, keeps it across scene loads and destroys any
 * later copy. Open UIs are tracked on a back stack: SetUIHide pushes an entry with its close
 * callback, Back (run from Escape in Update) calls the top callback, and SetUIStatue pops an entry
 * after a UI closes. Player, party, server and setting data move between GamerData and the
 * serializable ClientData, ClientServerData and SettingData, which the Write methods hand to
 * UserData. Helpers cover time text, icon names, layer changes, banned-word checks and the 2D
 * battle UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Fensanix;

namespace Torvaria
{
    /// <summary>
    /// 게임 전역에서 찾아 쓰는 객체들의 모음
    /// (References 프리팹이 씬 사이에 살아 남으며 자기 Awake 에서 Inst 로 등록된다)
    /// </summary>
    public class References : MonoBehaviour
    {
        #region Statics
        /// <summary>
        /// Set only by the first instance's Awake and cleared in its OnDestroy, so it is null until
        /// one exists; many statics here return early or log instead when it is null.
        /// </summary>
        public static References Inst;

        /// 로그인한 플레이어의 데이터
        public static GamerData _GamerData;

        /// 선택한 서버(그룹) 번호와 이름
        public static int serverGUID;
        public static string serverName = string.Empty;

        /// 네트워크 요청 중인지
        public static bool IsRequet = false;

        /// 전투 중 현재 스테이지 (고른 스테이지), 레벨, 경험치
        public static int CurrentStageID { get { return _GamerData != null ? _GamerData.selectStageID : 0; } }
        public static int CurrentLevel;
        public static float CurrentExp;

        /// 뒤로 가기(안드로이드 Back 키)로 닫을 수 있는 UI 들
        public enum UIBack
        {
            None,
            LobbyUI,
            SystemUI,
            EndUI,
            ServerUI,
            NewUserUI,
            PlayerInfoUI,
            LevelInfoUI,
            LevelLock,
            RarityInfoUI,
            GoldGetUI,
            RewardGetUI,
            RewardNeedUI,
            GuildSkillInfoUI,
            StageCleanUpUI,
            StageCleanUpSelectUI,
            ShopEvent,
            Chetting,
        }

        /// 시스템 메시지 뒤로 가기 때 돌아갈 씬
        public enum SystemBack
        {
            Lobby,
            Stage,
        }

        /// 맨 위에 떠 있는 UI
        public static UIBack UIStatu = UIBack.None;
        /// 시스템 메시지 밑에 가려진 UI
        public static UIBack PerUIStatu = UIBack.None;
        /// 로비에서 열린 UI
        public static UIBack LobbyUIStatu = UIBack.None;
        /// 시스템 메시지의 뒤로 가기 때 돌아갈 곳
        public static SystemBack SceneStatue = SystemBack.Lobby;

        /// <summary>
        /// One open UI on the back stack, with the callback that closes it.
        /// </summary>
        class BackEntry
        {
            public UIBack ui;
            /// <summary>
            /// Called by Back to close this UI; when it is null, Back drops the entry without
            /// closing anything.
            /// </summary>
            public TopMenuUpperObject.OnHide hide;
        }

        /// <summary>
        /// The last element is the top UI; SetUIHide keeps each UIBack value at most once, and
        /// InitSecenStatue and CheckUI empty the stack.
        /// </summary>
        static readonly List<BackEntry> backStack = new List<BackEntry>();

        /// 열린 UI 와 그 UI 를 닫는 함수를 등록한다 (Back 키가 누르면 닫힌다)
        public static void SetUIHide(UIBack _ui, TopMenuUpperObject.OnHide _hide)
        {
            // A SystemUI opened over another SystemUI keeps the UI hidden beneath it: after
            // LobbyUI, then SystemUI twice, PerUIStatu stays LobbyUI instead of becoming SystemUI.
            if (_ui == UIBack.SystemUI)
            {
                if (UIStatu != UIBack.SystemUI) PerUIStatu = UIStatu;
            }
            else
            {
                PerUIStatu = UIStatu;
            }

            UIStatu = _ui;
            // Removing an existing entry first keeps each UIBack at most once and moves a reopened
            // UI to the top.
            backStack.RemoveAll(e => e.ui == _ui);
            backStack.Add(new BackEntry { ui = _ui, hide = _hide });
        }

        /// 맨 위의 UI 가 닫혔다: 그 밑의 UI 로 돌아간다
        public static void SetUIStatue()
        {
            // Pops the entry of the UI that just closed; on an empty stack nothing is removed.
            if (backStack.Count > 0) backStack.RemoveAt(backStack.Count - 1);

            if (backStack.Count > 0)
            {
                // Example: the stack [LobbyUI, SystemUI] becomes [LobbyUI], so UIStatu is LobbyUI
                // and PerUIStatu is None.
                UIStatu = backStack[backStack.Count - 1].ui;
                PerUIStatu = backStack.Count > 1 ? backStack[backStack.Count - 2].ui : UIBack.None;
            }
            else
            {
                // With no entries left, the state falls back to PerUIStatu, or to None when
                // PerUIStatu equals the current UIStatu.
                UIStatu = PerUIStatu == UIStatu ? UIBack.None : PerUIStatu;
                PerUIStatu = UIBack.None;
            }
        }

        /// 씬이 시작할 때 UI 상태를 초기화한다
        public static void InitSecenStatue(SystemBack _back)
        {
            // Resets everything, including LobbyUIStatu; CheckUI, by contrast, keeps SceneStatue
            // and LobbyUIStatu.
            SceneStatue = _back;
            UIStatu = UIBack.None;
            PerUIStatu = UIBack.None;
            LobbyUIStatu = UIBack.None;
            backStack.Clear();
        }

        /// Back 키: 맨 위의 UI 를 닫는다
        public static bool Back()
        {
            // Walks down from the top and drops entries that have no callback, so the first entry
            // with a callback is the one that gets closed.
            for (int i = backStack.Count - 1; i >= 0; i--)
            {
                BackEntry e = backStack[i];
                if (e.hide == null)
                {
                    backStack.RemoveAt(i);
                    continue;
                }

                // The callback may call SetUIStatue itself and pop this entry; the Contains check
                // keeps the stack from being popped twice.
                e.hide();
                if (backStack.Contains(e))
                {
                    backStack.Remove(e);
                    UIStatu = backStack.Count > 0 ? backStack[backStack.Count - 1].ui : UIBack.None;
                }
                // Returns true after closing one UI. It returns false only when no entry with a
                // callback remains, which lets Update try its other Escape handling.
                return true;
            }
            return false;
        }

        /// References 와 시스템 UI 가 없으면 만든다
        public static void CheckUI()
        {
            // Instantiating the prefab or adding the component runs References.Awake, which sets
            // Inst. Without the prefab, an empty object is created instead.
            if (Inst == null)
            {
                GameObject prefab = Resources.Load<GameObject>(PrefabPathReferences);
                GameObject go = prefab != null ? (GameObject)UnityEngine.Object.Instantiate(prefab) : new GameObject("References");
                // Instantiate appends (Clone) to the object's name, so the name is set back.
                go.name = "References";
                if (go.GetComponent<References>() == null) go.AddComponent<References>();
            }

            // Unlike InitSecenStatue, this keeps SceneStatue and LobbyUIStatu.
            UIStatu = UIBack.None;
            PerUIStatu = UIBack.None;
            backStack.Clear();
        }

        /// 시스템 메시지 창에 알린다 (확인을 누르면 _func)
        public static void ShowMsg(string _msg)
        {
            // No callback is passed, so the window's plain Show is used.
            ShowMsg(_msg, null);
        }

        public static void ShowMsg(string _msg, Util.BaseDelegateParams _func, params object[] _params)
        {
            // Without a message window, the text only goes to the log and _func runs at once with
            // _params, so code that waits for the confirm button still goes on.
            if (Inst == null || Inst.sysMsgUI == null)
            {
                Debug.LogWarning(_msg);
                if (_func != null) _func(_params);
                return;
            }

            if (_func == null) Inst.sysMsgUI.Show(_msg);
            else Inst.sysMsgUI.Show(_msg, _func, _params);
        }

        /// 서버가 주는 문자열(UTF8 을 % 로 인코딩한 것)을 읽을 수 있는 문자열로
        public static string UTF8toKorean(string _text)
        {
            // Null or empty input gives an empty string; text that fails to unescape is returned
            // unchanged.
            if (string.IsNullOrEmpty(_text)) return string.Empty;
            try
            {
                return WWW.UnEscapeURL(_text, Encoding.UTF8);
            }
            catch (Exception)
            {
                return _text;
            }
        }

        /// 서버에 보낼 문자열을 UTF8 로 인코딩한다
        public static string KoreantoUTF8(string _text)
        {
            // Null or empty input gives an empty string, not an escaped one.
            if (string.IsNullOrEmpty(_text)) return string.Empty;
            return WWW.EscapeURL(_text, Encoding.UTF8);
        }

        /// 플레이어 아이콘 이름(비어 있으면 기본 아이콘)을 스프라이트 이름으로
        public static string GetIconName(string _iconName)
        {
            // Empty text or "0" means no icon was chosen. A number such as "12" is taken as a
            // character table ID and mapped to that row's character_icon; any other text is used
            // as the sprite name itself.
            if (string.IsNullOrEmpty(_iconName) || _iconName == "0") return DefaultIconName;
            int tableID;
            if (int.TryParse(_iconName, out tableID)) return GetIconName(tableID);
            return _iconName;
        }

        public static string GetIconName(int _tableID)
        {
            // An ID of 0 or below, a missing repository or a missing row falls back to
            // DefaultIconName.
            if (_tableID <= 0 || GameDataRepository.Inst == null) return DefaultIconName;
            ANewGDR.AData td = GameDataRepository.Inst.GetCharacterTableData(_tableID);
            if (td == null) return DefaultIconName;
            return td.GetValue(CharacterTableKey.character_icon);
        }

        /// 아이콘을 고르지 않았으면 기본 파티 주인공의 아이콘
        public static string DefaultIconName
        {
            get
            {
                // Gives an empty string when there is no player data, no repository, no hero in
                // the party, or no table row for the hero.
                if (_GamerData == null || GameDataRepository.Inst == null) return string.Empty;
                Servant hero = _GamerData.GetHeroInParty();
                if (hero == null) return string.Empty;
                ANewGDR.AData td = GameDataRepository.Inst.GetCharacterTableData(hero.tableID);
                return td != null ? td.GetValue(CharacterTableKey.character_icon) : string.Empty;
            }
        }

        /// References 와 2D 전투 UI 프리팹의 경로
        public const string PrefabPathReferences = "Management/References";
        public const string PrefabPathReferences2D = "Management/References2D";

        /// 오브젝트와 그 자식들의 레이어를 모두 바꾼다
        public static void ChangeLayersRecursively(Transform _trans, string _layerName)
        {
            ChangeLayersRecursively(_trans, LayerMask.NameToLayer(_layerName));
        }

        public static void ChangeLayersRecursively(Transform _trans, int _layer)
        {
            // Depth first: this object, then each direct child with its descendants; foreach over
            // a Transform also visits inactive children.
            if (_trans == null) return;
            _trans.gameObject.layer = _layer;
            foreach (Transform child in _trans)
            {
                ChangeLayersRecursively(child, _layer);
            }
        }

        public static void ChangeLayersRecursively(GameObject _go, string _layerName)
        {
            if (_go == null) return;
            ChangeLayersRecursively(_go.transform, _layerName);
        }

        /// 남은 시간(초) 을 "hh:mm:ss"
        public static string GetTime(int _seconds)
        {
            // Negative input shows as 00:00:00. Example: 3725 gives 01:02:05; hours have no upper
            // limit, so 360000 gives 100:00:00.
            if (_seconds < 0) _seconds = 0;
            return string.Format("{0:00}:{1:00}:{2:00}", _seconds / 3600, (_seconds % 3600) / 60, _seconds % 60);
        }

        public static string GetTime(double _seconds)
        {
            // The cast truncates, so 59.9 seconds shows as 00:00:59.
            return GetTime((int)_seconds);
        }

        /// 남은 시간(초) 을 "n시간 n분" 형태로
        public static string GetTime2(int _seconds)
        {
            if (_seconds < 0) _seconds = 0;
            // Example: 3725 gives h=1 and m=2, so hours and minutes are shown and the 5 seconds
            // are dropped; 125 shows minutes and seconds; 45 shows only seconds.
            int h = _seconds / 3600;
            int m = (_seconds % 3600) / 60;
            if (h > 0) return h + StringTable.Get("$$Hour") + " " + m + StringTable.Get("$$Minute");
            if (m > 0) return m + StringTable.Get("$$Minute") + " " + (_seconds % 60) + StringTable.Get("$$Second");
            return (_seconds % 60) + StringTable.Get("$$Second");
        }

        /// 남은 시간(초) 을 "mm:ss"
        public static string GetTimeSecond(int _seconds)
        {
            if (_seconds < 0) _seconds = 0;
            // Minutes have no upper limit: 3725 gives 62:05.
            return string.Format("{0:00}:{1:00}", _seconds / 60, _seconds % 60);
        }

        /// 마지막 접속 시각(서버 초)으로부터 지난 시간
        public static string GetAccessTime(int _lastTime)
        {
            double now = _GamerData != null ? _GamerData.nowTime : 0;
            int passed = (int)(now - _lastTime);
            if (passed < 0) passed = 0;
            // Under an hour shows whole minutes with a minimum of 1 (30 seconds shows 1 minute).
            // Under a day shows whole hours (7200 shows 2); anything longer shows whole days
            // (172800 shows 2).
            if (passed < 3600) return Mathf.Max(1, passed / 60) + StringTable.Get("$$Minute");
            if (passed < 86400) return (passed / 3600) + StringTable.Get("$$Hour");
            return (passed / 86400) + StringTable.Get("$$Day");
        }

        /// 파일에 저장된 서버 선택 정보가 있는지
        public static bool ServerDataExists()
        {
            return StoredValueExists(Define.Value.UserServerDataKey);
        }

        /// 파일에 저장된 언어 설정이 있는지
        public static bool LanguageDataExists()
        {
            return StoredValueExists(Define.Value.UserLanguageKey);
        }

        /// 기기의 파일에 _key 가 있는지 (아직 읽지 않았으면 읽는다)
        static bool StoredValueExists(object _key)
        {
            // If UserData already reports the key, its value decides the answer. Otherwise the
            // file is read only when it exists, and a read failure is logged and counts as absent.
            if (UserData.IsValue(_key)) return UserData.GetValue(_key) != null;
            if (!UserData.Exists()) return false;

            try
            {
                UserData.Read();
            }
            catch (Exception e)
            {
                Debug.LogWarning("UserData.Read: " + e.Message);
                return false;
            }
            return UserData.GetValue(_key) != null;
        }

        /// 플레이어 쪽 캐릭터가 모두 살아 있는지
        public static bool IsAllLiving()
        {
            return GetDeathCount() == 0;
        }

        /// 죽은 플레이어 쪽 캐릭터 수
        public static int GetDeathCount()
        {
            // Counts every party member whose IsActable is false; this list includes dead members.
            ArrayList all = Summoner.GetPartyIncludeDead();
            int count = 0;
            foreach (ActionAgent agent in all)
            {
                if (!agent.IsActable()) count++;
            }
            return count;
        }

        /// 주인공(플레이어 캐릭터)의 오브젝트
        public static GameObject MyGameObject
        {
            get
            {
                // Null when References or its PlayerController is missing.
                if (Inst == null || Inst.pc == null) return null;
                return Inst.pc.PlayerGameObject;
            }
        }

        /// 필살기 연출 소리
        public static void PlaySpecialSkillFXS()
        {
            if (References2D.Inst == null) return;
            RefInGameUI ui = References2D.Inst.refInGameUI;
            if (ui == null || ui.grolbalAudioSource == null) return;
            // The sound is skipped only when settings exist and effect sound is off; without Inst
            // or settingData it still plays.
            if (Inst != null && Inst.settingData != null && !Inst.settingData.IsEffectSound) return;
            ui.grolbalAudioSource.PlayOneShot(ui.classSkillUseFXS);
        }

        /// BGM 을 _duration 동안 줄였다가 다시 키운다
        public static void FadeOutInFXS(float _duration)
        {
            if (Inst == null || Inst.bgmPlayer == null) return;
            // Runs on the References object, which persists across scene loads, so a scene change
            // does not stop the fade.
            Inst.StartCoroutine(Inst.CoroutineFadeOutIn(_duration));
        }

        IEnumerator CoroutineFadeOutIn(float _duration)
        {
            // BGM goes to 0 and then back to 1, with each ChangeVolume call given _duration and a
            // wait of _duration between the two calls.
            bgmPlayer.ChangeVolume(0f, _duration);
            yield return new WaitForSeconds(_duration);
            bgmPlayer.ChangeVolume(1f, _duration);
        }
        #endregion

        #region Local data (file)
        /// 서버별로 기기에 저장하는 플레이어 정보
        [Serializable]
        public class ClientData
        {
            /// 기본 파티의 한 사람 (tableId: 캐릭터 번호, 주인공이 먼저)
            [Serializable]
            public class PartyMember
            {
                /// <summary>
                /// Character table ID; WriteData puts the hero's ID first.
                /// </summary>
                public int tableId;
            }

            /// <summary>
            /// Account ID; InitData prefers it over any ID it is passed.
            /// </summary>
            public string mID = string.Empty;
            /// 기본 파티의 사람들
            public PartyMember[] mParty = new PartyMember[0];
            /// 파티 번호별 파티들
            public Party[] mParties = new Party[0];
            /// <summary>
            /// Defaults to 1; InitData copies it into GamerData only when it is above 0.
            /// </summary>
            public int mSelectPartyID = 1;
            /// 컷신을 본 스테이지들
            public ArrayList touchStages = new ArrayList();
        }

        /// 기기에 저장하는 서버 선택 정보
        [Serializable]
        public class ClientServerData
        {
            /// 계정 아이디
            public string mID = string.Empty;
            public ArrayList mSelectServers = new ArrayList();
            /// <summary>
            /// InitIDData and WriteServerData take serverGUID and serverName from this server's
            /// mGroupNum and mName.
            /// </summary>
            public ServerData mLastServer;
            /// <summary>
            /// Holds the LoginType as its int value.
            /// </summary>
            public int mLoginType;
            public int mChanel;
        }

        /// 기기에 저장하는 설정
        [Serializable]
        public class SettingData
        {
            /// <summary>
            /// These defaults apply when no saved settings exist.
            /// </summary>
            public bool IsBGM = true;
            public bool IsEffectSound = true;
            public bool IsShop = true;
            public bool IsPush = true;

            /// 전투 중에 설정을 적용한다
            public void ApplyValueInBattle()
            {
                // Does nothing until References exists.
                if (Inst == null) return;
                if (Inst.bgmPlayer != null)
                {
                    Inst.bgmPlayer.SetMute(IsBGM == false);
                    // BGM sources, inactive ones included, ignore AudioListener.volume. Turning
                    // effect sound off below therefore silences everything else but not the BGM,
                    // which IsBGM controls through SetMute.
                    foreach (AudioSource src in Inst.bgmPlayer.GetComponentsInChildren<AudioSource>(true)) src.ignoreListenerVolume = true;
                }
                AudioListener.volume = IsEffectSound ? 1f : 0f;
            }
        }
        #endregion

        #region Scene objects
        public SystemMsgUI sysMsgUI;
        /// 게임 종료 확인 창 (Back 키로 닫을 UI 가 없을 때)
        public GameQuitSystemMsgUI gameQuitMsgUI;
        public PlayerController pc;
        public FollowTargetCamera ftc;
        public SceneManager sceneMgr;
        public Summoner summoner;
        public ScenarioSceneSystem scenarioSceneSystem;
        /// <summary>
        /// Parent of the 2D UI when Check2D creates it.
        /// </summary>
        public GameObject uiRoot;
        public GameObject root3D;
        public Mortuary mortuary;
        public EventXmls eventXmls;
        public BGMPlayer bgmPlayer;
        public Transform backViewPivot;
        public LoadingImage loadingImgUI;
        /// 2D 전투 UI 프리팹 (References2D)
        public GameObject prefab2D;
        #endregion

        #region State
        /// <summary>
        /// Replaced by InitData(SettingData) and saved by WriteData.
        /// </summary>
        public SettingData settingData = new SettingData();
        public StorageData storageData = new StorageData();
        /// <summary>
        /// Null until an InitData call and again after DeleteClientData; WriteData creates one when
        /// it is needed.
        /// </summary>
        public ClientData clientData;

        /// 새 퀘스트(업적) 알림
        public bool IsNewQuest = false;
        public bool IsServerSelet = false;
        public bool IsLogOut = false;
        public bool IsPvPWin = false;
        /// 행동력 회복 배율
        public float rechargingRate = 1.0f;
        /// 전투의 주인공
        public ActionAgent owner;
        /// 서버 목록 (로그인 서버가 준 것)
        public string[] serverList;
        #endregion

        void Awake()
        {
            // Only the first instance is kept; any later copy destroys itself.
            if (Inst != null && Inst != this)
            {
                Destroy(gameObject);
                return;
            }

            Inst = this;
            DontDestroyOnLoad(gameObject);
        }

        void OnDestroy()
        {
            // Destroying a duplicate leaves the registered instance in place.
            if (Inst == this) Inst = null;
        }

        void Update()
        {
            // Escape is handled in this order: the back stack first, then the UI opened from the
            // lobby top menu, then the quit confirmation.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (Back()) return;
                // 로비 상단 메뉴로 연 UI 는 상단 메뉴가 닫는다
                if (UIStatu == UIBack.LobbyUI && LobbySceneLogic.Inst != null)
                {
                    LobbySceneLogic.Inst.topMenuUpperObject.SetHideUI();
                    return;
                }
                if (gameQuitMsgUI != null)
                {
                    // ExitClass is looked up only once quit is confirmed.
                    gameQuitMsgUI.SetFuncQuit(_params => FindObjectOfType<ExitClass>().Exit(string.Empty));
                    gameQuitMsgUI.Show();
                }
            }
        }

        #region Data
        /// 새 플레이어 데이터로 시작한다
        public void InitData(GamerData _data)
        {
            // Runs before the swap, so empty account fields in _data are filled from the current
            // player.
            KeepAccount(_GamerData, _data);
            _GamerData = _data;
            // The new player starts with empty per-server data that holds only its Id.
            clientData = new ClientData();
            if (_data != null) clientData.mID = _data.Id;
        }

        /// 새 데이터에 비어 있는 계정 정보(아이디, 유저 번호...)는 로그인한 계정의 것을 잇는다
        static void KeepAccount(GamerData _old, GamerData _new)
        {
            // Nothing is copied when either side is missing or both are the same object. Example:
            // a new userNum of 0 takes the old value, while a non-zero one is kept.
            if (_old == null || _new == null || _old == _new) return;
            if (string.IsNullOrEmpty(_new.Id)) _new.Id = _old.Id;
            if (string.IsNullOrEmpty(_new.uuId)) _new.uuId = _old.uuId;
            if (_new.userNum == 0) _new.userNum = _old.userNum;
            if (string.IsNullOrEmpty(_new.chatting_ip)) _new.chatting_ip = _old.chatting_ip;
        }

        /// 기기에 저장된 서버별 데이터로 플레이어 데이터를 만든다 (없으면 새로)
        public void InitData(ClientData _data)
        {
            // The current player's Id is the fallback when the saved data has no mID.
            InitData(_data, _GamerData != null ? _GamerData.Id : string.Empty);
        }

        public void InitData(ClientData _data, string _id)
        {
            clientData = _data ?? new ClientData();

            GamerData data = new GamerData();
            // The Id comes from the saved mID first, then from _id, then an empty string.
            data.Id = !string.IsNullOrEmpty(clientData.mID) ? clientData.mID : (_id ?? string.Empty);
            // The inventory starts empty; parties come from the saved mParties.
            data.Inven = new Inventory();
            data.Inven.init(new Dictionary<int, Inventory.Item>());
            data.InitPartyList();
            data.SetParty(clientData.mParties, null);
            if (clientData.mSelectPartyID > 0) data.selectPartyID = clientData.mSelectPartyID;

            // Account fields that the saved data lacks come from the player being replaced.
            KeepAccount(_GamerData, data);
            _GamerData = data;
        }

        /// 기기에 저장된 설정
        public void InitData(SettingData _data)
        {
            // Null gives default settings, with every option on.
            settingData = _data ?? new SettingData();
        }

        /// 마지막 서버의 데이터와 아이디로 시작한다
        public void InitIDData(ClientData _data, ClientServerData _serverData)
        {
            // The server globals are set before the player data is built.
            if (_serverData != null && _serverData.mLastServer != null)
            {
                serverGUID = _serverData.mLastServer.mGroupNum;
                serverName = _serverData.mLastServer.mName;
            }
            InitData(_data, _data != null ? _data.mID : string.Empty);
        }

        /// 플레이어 데이터(파티, 컷신 본 스테이지)를 기기에 저장한다
        public void WriteData()
        {
            // Nothing is written without player data.
            if (_GamerData == null) return;

            if (clientData == null) clientData = new ClientData();
            clientData.mID = _GamerData.Id;
            clientData.mSelectPartyID = _GamerData.selectPartyID;
            clientData.mParties = _GamerData.GetPartyList();

            List<ClientData.PartyMember> members = new List<ClientData.PartyMember>();
            Servant hero = _GamerData.GetHeroInParty();
            // The hero comes first, then the main party's other members; the loop skips the hero's
            // ID so it is not listed twice. Example: hero 101 with main party 205, 101, 310 gives
            // 101, 205, 310.
            if (hero != null) members.Add(new ClientData.PartyMember { tableId = hero.tableID });
            foreach (int id in _GamerData.GetPartyTableIDs(GamerData.MainPartyID))
            {
                if (hero != null && id == hero.tableID) continue;
                members.Add(new ClientData.PartyMember { tableId = id });
            }
            clientData.mParty = members.ToArray();

            // Keyed by serverGUID, so each server keeps its own ClientData. Settings go under one
            // shared key, and one Write saves both.
            UserData.SetValue(serverGUID, clientData);
            UserData.SetValue(Define.Value.UserSettingData, settingData);
            UserData.Write();
        }

        /// 서버 선택 정보를 기기에 저장한다
        public void WriteServerData(ArrayList _selectServers, LoginType _loginType, ServerData _lastServer, int _channel)
        {
            ClientServerData data = new ClientServerData();
            // A null list is saved as an empty one.
            data.mSelectServers = _selectServers ?? new ArrayList();
            data.mLastServer = _lastServer;
            data.mLoginType = (int)_loginType;
            data.mChanel = _channel;
            // The account ID comes from the current player, or is empty when there is none.
            data.mID = _GamerData != null ? _GamerData.Id : string.Empty;

            // This also makes the server the current one; a null _lastServer leaves serverGUID and
            // serverName as they were.
            if (_lastServer != null)
            {
                serverGUID = _lastServer.mGroupNum;
                serverName = _lastServer.mName;
            }

            UserData.SetValue(Define.Value.UserServerDataKey, data);
            UserData.Write();
        }

        public void WritePassword(string _password)
        {
            UserData.SetValue(Define.Value.UserPassword, _password);
            UserData.Write();
        }

        public void WriteLanguage()
        {
            // The language is stored as its int value.
            UserData.SetValue(Define.Value.UserLanguageKey, (int)StringTable.Inst.language);
            UserData.Write();
        }

        /// 기기에 저장된 플레이어 정보를 지운다 (로그아웃)
        public void DeleteClientData()
        {
            UserData.Clear();
            UserData.Delete();
            // With clientData null, WriteData builds a new one.
            clientData = null;
        }
        #endregion

        #region Words
        /// 쓸 수 없는 낱말이 없으면 true (있으면 알린다)
        public bool NonWords(string _text)
        {
            // Runs the same check as NonWordsNoMsg and also shows a message window when the text
            // is rejected.
            if (NonWordsNoMsg(_text)) return true;
            if (sysMsgUI != null) sysMsgUI.Show(StringTable.Get("$$NonWords"));
            return false;
        }

        /// 쓸 수 없는 낱말이 없으면 true
        public bool NonWordsNoMsg(string _text)
        {
            // Null or empty text counts as rejected.
            if (string.IsNullOrEmpty(_text)) return false;

            // Matching ignores case and looks for substrings: with a list entry "abc", the text
            // "xAbCx" is rejected.
            string lower = _text.ToLowerInvariant();
            foreach (string word in GetNonWords())
            {
                if (word.Length > 0 && lower.Contains(word)) return false;
            }

            // Control characters, square brackets, backslash and both quote marks are rejected
            // even when no listed word matches.
            foreach (char c in _text)
            {
                if (char.IsControl(c)) return false;
                if (c == '[' || c == ']' || c == '\\' || c == '"' || c == '\'') return false;
            }
            return true;
        }

        string[] nonWords;

        /// 금지어 목록 (Resources/Datas/NonWords: 줄마다 한 낱말)
        string[] GetNonWords()
        {
            // The list is loaded once per References and cached. A missing or empty asset caches
            // an empty list, after which only the character check applies.
            if (nonWords != null) return nonWords;

            List<string> list = new List<string>();
            TextAsset asset = Resources.Load<TextAsset>("Datas/NonWords");
            if (asset != null && !string.IsNullOrEmpty(asset.text))
            {
                // Entries may be split by line breaks or commas; each one is trimmed and
                // lowercased, and blank entries are dropped.
                foreach (string line in asset.text.Split('\n', '\r', ','))
                {
                    string w = line.Trim().ToLowerInvariant();
                    if (w.Length > 0) list.Add(w);
                }
            }
            nonWords = list.ToArray();
            return nonWords;
        }
        #endregion

        #region Battle UI
        /// 2D 전투 UI 를 (없으면 만들고) 켜거나 끈다 (로비도 그 검은 막을 쓴다)
        public void Check2D(bool _active)
        {
            // The 2D UI comes from prefab2D, then from the Resources path, then from an empty
            // object, and References2D is added if the object lacks it; the new object goes under
            // uiRoot when uiRoot exists.
            if (References2D.Inst == null)
            {
                GameObject prefab = prefab2D;
                if (prefab == null) prefab = Resources.Load<GameObject>(PrefabPathReferences2D);
                GameObject go = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject("References2D");
                if (go.GetComponent<References2D>() == null) go.AddComponent<References2D>();
                if (uiRoot != null) Util.AttachToParent(uiRoot.transform, go.transform);
            }

            // This block runs only when References2D.Inst is set, whether the object already
            // existed or was just created.
            if (References2D.Inst != null)
            {
                References2D.Inst.gameObject.SetActive(true);   // the lobby shows its black curtain and level-up window too
                // Only the in-game UI follows _active; its parent object is always switched on.
                if (References2D.Inst.refInGameUI != null) References2D.Inst.refInGameUI.gameObject.SetActive(_active);
            }
        }

        /// 전투 UI 를 보이거나 감춘다
        public void ShowBattleUI(bool _show)
        {
            if (References2D.Inst == null || References2D.Inst.refInGameUI == null) return;
            // The default UI follows the in-game UI when it exists.
            References2D.Inst.refInGameUI.gameObject.SetActive(_show);
            if (References2D.Inst.refInGameUI.defaultUI != null)
                References2D.Inst.refInGameUI.defaultUI.SetActive(_show);
        }
        #endregion
    }
}
