/*
 * Runs the lobby scene as a single instance. Awake registers the instance, loads the lobby UI
 * prefabs and places the character slot anchors. Start then decides whether an opening, a lobby
 * tutorial or a cutscene plays, fills the player info panel, spawns the party's hero and guardian
 * models, refreshes the "new" badges and reopens whatever content screen the finished stage asked
 * for. Other lobby UI code calls the public helpers to check gold or crystal balances, play sounds
 * and show a guardian detail model. The input callbacks let the player spin a touched model by
 * dragging and open that guardian's view with a short tap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Fensanix;
using Torvaria;

namespace Torvaria
{
    /// <summary>
    /// Unity adds a UserInputProcessor alongside this component, and Start fetches it with
    /// GetComponent and registers this object as a listener so the OnInput callbacks below receive
    /// pointer events.
    /// </summary>
    [RequireComponent(typeof(UserInputProcessor))]
    public class LobbySceneLogic : UserInputProcessor.MonoBehaviourListener, ILobbySceneLogic
    {
        #region emValiable

        //싱글톤
        private static LobbySceneLogic instence;

        //리더 아이템 클래스 링크
        public PlayerInfo   playerInfo;

        public CharacterInfosUI characterInfosUI;

        public CameraInfo   cameraInfo;

        private LobbyWorldSwitcher lobbyWorldSwitcher;

        /// <summary>
        /// Filled by LoadUI from a prefab when the inspector leaves it empty. CheckGoldInLobby,
        /// CheckCrystalShow and ShowGold report through this panel rather than the global
        /// References.Inst.sysMsgUI.
        /// </summary>
        public SystemMsgUI  sysMsgUI;

        /// <summary>
        /// Detail model created by ShowGuardian under cameraInfo.detailModelParent. Both
        /// ClearShowGuardian overloads destroy it and set it back to null, and it is never added to
        /// the characters list.
        /// </summary>
        private GameObject  showGuardianObj = null;

        /// <summary>
        /// Servant behind showGuardianObj, kept so a tap in detail view can re-run its timeline
        /// with the same table data.
        /// </summary>
        private Servant     showGuardian    = null;

        /// <summary>
        /// True from ShowGuardian until ClearShowGuardian(Servant, int). While true, pointer
        /// handling works on the detail model: taps over UI widgets still count, two-touch drags
        /// are ignored and taps replay the entrance animation.
        /// </summary>
        private bool        IsShowGuardian  = false;

        /// <summary>
        /// Copy of References.Inst.IsNewQuest taken by ShowGuardian, which clears the global flag.
        /// ClearShowGuardian(Servant, int) writes the copy back.
        /// </summary>
        private bool        IsNewQuest      = false;

        public bool         IsGuardianShop  = false;

        //로비UI
        public GameObject    lobby;

        /// <summary>
        /// Parent transform for every UI prefab LoadUI instantiates. ShowGuardian hides it and
        /// ClearShowGuardian(Servant, int) shows it again.
        /// </summary>
        public GameObject    menu;

        public WorldUpperObject             worldUpperObject;

        public ServantUpperObject           servantUpperObject;

        public InvenUpperObject             invenUpperObject;

        public AchievementUpperObject       achievementUpperObject;

        public ShopUpperObject              shopUpperObject;

        public ContentUpperObject           contentUpperObject;

        /// <summary>
        /// Replaced in LoadUI by the component on the instantiated lobby UI root. Most badge and
        /// player info updates below write through it, so they need LoadUI to have run.
        /// </summary>
        public TopMenuUpperObject           topMenuUpperObject;

        public BottomMenuUpperObject        bottomMenuUpperObject;

        public PartyInfoUI                  partyInfoUI;

        public StageInfoPanelUI             stageInfoPanelUI;

        public FriendUpperObject            friendUpperObject;

        public ChatUpperObject              chatUpperObject;

        public MailUpperObject              mailUpperObject;

        public GuildUpperObject             guildUpperObject;

        public AttendUI                     attendUI;

        public RewardInfoUI                 rewardInfoUI;

        public VipInfoUI                    vipInfoUI;

        public GuardianSystemMsgUI          mNeedItemMsgUI;

        public PartySettingInfoUI           mPartySettingInfoUI;

        public Clock                        clock;

        public PlayerUI.PlayerUIType        mPlayerUIType;

        /// <summary>
        /// Holds the counters behind the badges: guardian equip or summon count, reward count and
        /// free shop counts and timers.
        /// </summary>
        public LobbyNotifyData              lobbyNotifyData = new LobbyNotifyData();

        /// <summary>
        /// Set on a pointer down that hits a model and cleared on pointer up. Start resets it to
        /// false.
        /// </summary>
        public bool IsClickChar = false;

        public bool IsRefreshGaurdians = false;

        /// <summary>
        /// Spawned lobby models in creation order, as added by CreateCharacter through
        /// AddCharacterData. ClickCharacter reads index 0 as the hero and higher indexes as
        /// guardians.
        /// </summary>
        private ArrayList   characters = new ArrayList();

        /// <summary>
        /// Maps each spawned model GameObject to its Servant. Hashtable.Add throws on a duplicate
        /// key, which is why ClearCharacters empties this table before ArrangeCharacters spawns
        /// again.
        /// </summary>
        private Hashtable   pcInfos = new Hashtable();

        /// <summary>
        /// Index last passed to ClickCharacter; -1 means nothing has been selected yet.
        /// </summary>
        private int lastSelCharIndex = -1;

        /// <summary>
        /// Pointer position at the previous drag step. OnInputDrag turns the x difference from it
        /// into a yaw change on the picked model.
        /// </summary>
        private Vector3 prevPos = new Vector3();

        /// <summary>
        /// Degrees of yaw added per unit of horizontal pointer movement in OnInputDrag.
        /// </summary>
        public  float rotSpeed = 1.0f;

        public  int partyId = 1;

        /// <summary>
        /// Pointer position at the last input down. In detail view a release more than 3 units away
        /// from it is not treated as a tap.
        /// </summary>
        private Vector3 downPoint = new Vector3();

        /// <summary>
        /// Countdown that blocks the PvP match refresh. SetPvPTime(true) sets it to 10, and each
        /// parameterless SetPvPTime call lowers it by one until it reaches 0.
        /// </summary>
        private float mPvPTime = 0f;
        /// <summary>
        /// The same countdown for the mode chosen by passing false to SetPvPTime and IsRefreshPvP.
        /// </summary>
        private float mSPvPTime = 0f;
        public static string mAnnounceWhere;

        /// <summary>
        /// Prefab that CheckOpening instantiates under the UI root when the player has cleared no
        /// stages.
        /// </summary>
        public GameObject               mTutorial;
        private GameObject              mTutorialObj;

        public Transform                parentCharPos;
        /// <summary>
        /// Slot anchors instantiated in Awake: the hero position, the creature positions and the
        /// guardian show position. In CustomLobby mode Awake returns before creating it.
        /// </summary>
        private LobbyCharacterPos       charPos;

        /// <summary>
        /// Cleared by Restore together with the camera reset.
        /// </summary>
        private Servant                 selectCharInfo;
        /// <summary>
        /// Object whose collider the input-down raycast hit. OnInputDrag rotates it, OnInputUp
        /// clears it, and null means no drag is in progress.
        /// </summary>
        private GameObject              pickedCharacter;

        /// <summary>
        /// Party 1 hero cached by UpdatePlayerInfo. ArrangeCharacters spawns this cached value, so
        /// UpdatePlayerInfo has to run first, as both Start and RefreshData arrange it.
        /// </summary>
        private Servant             hero;

        public Camera               FxCamera;

        /// <summary>
        /// Time.time of the last input down. OnInputUp measures the tap length from it: at most 0.5
        /// s normally and 0.2 s in guardian detail view.
        /// </summary>
        private float clickTime = 0f;
        #endregion

        public static bool UILoad = true;

        /// <summary>
        /// Returns the instance registered in Awake; it is null before Awake runs.
        /// </summary>
        public static LobbySceneLogic Inst
        {
            get
            {
                return instence;
            }
        }

        /// <summary>
        /// Registers the instance before anything else so other Awake or Start code can reach Inst.
        /// In CustomLobby mode it stops there, leaving the UI prefabs and charPos unloaded.
        /// </summary>
        void Awake()
        {
            Util.CheckCondition(instence == null);
            instence = this;

            if (LobbySceneLauncher.CustomLobby)
            {
                return;
            }

            // Must precede LoadUI, because LoadUI and LoadUI<T> check LobbyUIReferences.Inst to
            // choose between its cached prefabs and Resources.
            LobbyUIReferences.Init();
            LoadUI();

            // Creates the slot anchors as a child of parentCharPos. CreateCharacter,
            // ActiveCreatrue and CreateCharacterGuardianUI all parent models under the transforms
            // this component exposes.
            charPos = Util.InstantiateResource("Switch/LobbySlots", parentCharPos).GetComponent<LobbyCharacterPos>();
        }

        /// <summary>
        /// Exposes the component's GameObject through the ILobbySceneLogic interface.
        /// </summary>
        public GameObject _GameObject
        {
            get
            {
                return gameObject;
            }
        }

        #region 교단 개발자들에게 주는 Public 함수
        //오디오 출력
        //_Audio 오디오 파일명
        //로비 오디오 정리 (NGUI용 버튼사운드있음)
        // 버튼 : LobbyAudio.Button1
        // 골드타입: LobbyAudio.Gold
        // 가디언선택: LobbyAudio.GuardianSelect
        // 가디언반환: LobbyAudio.GuardianUnSelect
        // 가디언 착용: LobbyAudio.GuardianWear
        // 가디언 희귀도: LobbyAudio.GuardianRarity
        // 가디언 레벨업: LobbyAudio.GuardianLevelUP
        // 가디언 스킬업: LobbyAudio.GuardianSkillUP
        // UI닫기: LobbyAudio.UIClose
        // 메일 전송: LobbyAudio.MailSend
        // 탭 이동: LobbyAudio.UITab
        // 캐릭터 카드: LobbyAudio.CharCard
        public void PlayAudio(LobbyAudio _Audio)
        {
            // Plays nothing when effect sounds are switched off in the settings. Enum values
            // without a case below also play nothing, and Button1, UIClose and UITab share the
            // same clip.
            if (References.Inst.settingData.IsEffectSound == false) return;

            switch (_Audio)
            {
                case LobbyAudio.Button1:
                    ReferencesSound.Inst.Play(GUIACType.snd_button_press);
                    break;
                case LobbyAudio.Gold:
                    ReferencesSound.Inst.Play(GUIACType.snd_inventory_gold);
                    break;
                case LobbyAudio.GuardianSelect:
                    ReferencesSound.Inst.Play(GUIACType.snd_hitbleeding_plate_02);
                    break;
                case LobbyAudio.GuardianUnSelect:
                    ReferencesSound.Inst.Play(GUIACType.snd_Pluck);
                    break;
                case LobbyAudio.GuardianWear:
                    ReferencesSound.Inst.Play(GUIACType.snd_inventorymove_rune);
                    break;
                case LobbyAudio.GuardianRarity:
                    ReferencesSound.Inst.Play(GUIACType.snd_pocket_success);
                break;
                case LobbyAudio.GuardianLevelUP:
                    ReferencesSound.Inst.Play(GUIACType.Snd_Toto_Skill_12);
                break;
                case LobbyAudio.GuardianSkillUP:
                ReferencesSound.Inst.Play(GUIACType.FX_CardRote);
                break;
                case LobbyAudio.UIClose:
                ReferencesSound.Inst.Play(GUIACType.snd_button_press);
                break;
                case LobbyAudio.MailSend:
                    ReferencesSound.Inst.Play(GUIACType.CoinGet);
                break;
                case LobbyAudio.UITab:
                ReferencesSound.Inst.Play(GUIACType.snd_button_press);
                break;
                case LobbyAudio.CharCard:
                ReferencesSound.Inst.Play(GUIACType.Gacha);
                break;
            }
        }

        //재화소모 UI가 포함된 체크
        public bool CheckGold(int _NeedGold)
        {
            //유저의 골드 체크
            if (References._GamerData.mGold.mValue < _NeedGold)
            {
                // Not enough gold: the shortage message is shown with ShowGold as its callback, so
                // confirming leads to the gold purchase UI, and false is returned so the caller
                // stops the purchase.
                References.Inst.sysMsgUI.Show(StringTable.Get("NoGold"), ShowGold);
                return false;
            }

            return true;
        }

        public bool CheckGoldNoUI(int _NeedGold)
        {
            //유저의 골드 체크
            if (References._GamerData.mGold.mValue < _NeedGold)
            {
                // Still shows the shortage message but attaches no callback, so nothing follows
                // when it is closed.
                References.Inst.sysMsgUI.Show(StringTable.Get("NoGold"));
                return false;
            }

            return true;
        }

        public bool CheckGold(int _Gold, int _NeedGold)
        {
            // Compares the caller's own gold figure rather than the stored balance, which lets a
            // caller check against a running total.
            if (_Gold < _NeedGold)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("NoGold"), ShowGold);
                return false;
            }
            // A successful check also reserves the cost in tempGold. For example, tempGold 500 and
            // a need of 200 leave 300, so calling this twice for one purchase deducts twice.
            References._GamerData.tempGold -= _NeedGold;
            return true;
        }

        public bool CheckGoldInLobby(int _NeedGold)
        {
            //유저의 골드 체크
            if (References._GamerData.mGold.mValue < _NeedGold)
            {
                sysMsgUI.Show(StringTable.Get("NoGold"), ShowGold);
                return false;
            }

            return true;
        }

        public bool CheckGoldInLobby(int _Gold, int _NeedGold)
        {
            // Same comparison as CheckGold(int, int) but shown on the lobby panel and with no
            // deduction from tempGold.
            if (_Gold < _NeedGold)
            {
                sysMsgUI.Show(StringTable.Get("NoGold"), ShowGold);
                return false;
            }
            return true;
        }

        public void ShowCheckCountMsg(string _Msg)
        {
            object[] Params    = new object[1];
            Params[0]       = _Msg;

            // The yes and no handlers are set before Show, so Yes opens the crystal shop and No
            // closes the prompt through the empty NoShowCrytal.
            References.Inst.sysMsgUI.SetFuncYes(ShowCrystal);
            References.Inst.sysMsgUI.SetFuncNo(NoShowCrytal);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$Vip_Suggestion"), false);
        }

        void ShowVipInfoMsg(params object[] _params)
        {
            // Takes the first parameter as the message. The as-cast yields null when it is not a
            // string.
            string Info = _params[0] as string;
            References.Inst.sysMsgUI.Show(Info, ShowCrystal);
        }

        /// <summary>
        /// No-op handler so the No button of the VIP prompt has a target.
        /// </summary>
        void NoShowCrytal(params object[] _params)
        {
            // Nothing to do now
        }

        public bool CheckCrystal(int _NeedCrystal)
        {
            // Checks the stored crystal balance. When it is short, the message opens the crystal
            // shop through ShowCrystal and the method returns false.
            if (References._GamerData.mCrystal.mValue < _NeedCrystal)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NoCash"), ShowCrystal);
                return false;
            }

            return true;
        }

        public bool CheckCrystalNoUI(int _NeedCrystal)
        {
            if (References._GamerData.mCrystal.mValue < _NeedCrystal)
            {
                // Shows the shortage message without the shop callback.
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NoCash"));
                return false;
            }

            return true;
        }

        public bool CheckCrystal(int _NeedCrystal, bool _ShowMsg)
        {
            if (References._GamerData.mCrystal.mValue < _NeedCrystal)
            {
                // With _ShowMsg false the shortage is only reported through the return value, so
                // the caller decides what to display.
                if (_ShowMsg)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$NoCash"), ShowCrystal);
                }
                return false;
            }

            return true;
        }

        //수정구 부족알림
        public bool CheckCrystalShow(int _NeedCrystal)
        {
            if (References._GamerData.mCrystal.mValue < _NeedCrystal)
            {
                // Appends the needed amount to the message. A need of 50 reads "<NoCash text> (50
                // <RewardCash text>)", and confirming opens the crystal shop.
                sysMsgUI.Show(StringTable.Get("NoCash") + " (" + _NeedCrystal.ToString() + " " + StringTable.Get("$$RewardCash") +")", ShowCrystal);
                return false;
            }

            return true;
        }

        public void ShowCrystal(params object[] _params)
        {
            // Parameters are ignored. Goes through Inst, so it only works while the lobby instance
            // exists.
            Inst.shopUpperObject.mShopCrystalUI.Show(null);
        }

        public void ShowGold(params object[] _params)
        {
            // The gold purchase UI is gated by the Midas system-open rule. While locked, the
            // player sees the unlock team level instead; a level of 15 reads "<Team> 15
            // <TeamPossible>".
            if (!SystemOpenTable.IsAvailable(SystemOpenTable.Type.Midas))
            {
                int Level = SystemOpenTable.GetAvailableLevel(SystemOpenTable.Type.Midas);
                sysMsgUI.Show(StringTable.Get("$$Team") + " " + Level + " " + StringTable.Get("$$TeamPossible"));
                return;
            }
                

            topMenuUpperObject.ShowTopMenuGoldUI();
        }

        public bool IsNewAchievement()
        {
            // Achievement prompts stop at team level 11. Below that, the first completed daily
            // achievement, then normal achievement, makes the result true; for example level 10
            // with one completed daily entry returns true.
            if (References._GamerData.teamLevel >= 11)
            {
                return false;
            }

            foreach (var entry in References._GamerData.dailyAchievementList)
            {
                if (entry.Value.IsComplete())
                {
                    return true;
                }
            }
            foreach (var entry in References._GamerData.normalAchievementList)
            {
                if (entry.Value.IsComplete())
                {
                    return true;
                }
            }
            return false;
        }

        public void ShowAchievemnet()
        {
            // Skipped while a tutorial object is attached to the UI root, so the achievement popup
            // does not cover tutorial steps.
            if (References2D.Inst != null && References.Inst.uiRoot.GetComponent<ReferencesUIRoot>().tutorialObj != null)
            {
                return;
            }

            achievementUpperObject.mAchieveShowUI.OpenContent();
        }

        public void ShowOpenContent()
        {
            // Opens the content panel through the variant that skips the achievement part.
            achievementUpperObject.mAchieveShowUI.OpenContentNoAhcieve();
        }
        #endregion


        #region NEW Button
        public void ShowNotify()
        {
            // Refreshes the guardian badge first, then the reward badge. Each ends by calling the
            // ShowNotifyMenu hook.
            ShowNotyifyServent();
            ShowNotyifyReward();
        }

        public void ShowNotifyMenu()
        {
            // Returns at once with no effect. The badge updaters still call it after changing
            // their flags.
            return;
        }

        public void ShowRightNotify()
        {
            // The right-side summary dot is shown when either the guardian or the reward flag is
            // set. These flags are only current after ShowNotyifyServent and ShowNotyifyReward
            // have run.
            if (topMenuUpperObject.mLobbyNotifyUI.IsNotifyServnat == false && topMenuUpperObject.mLobbyNotifyUI.IsNotifyReward == false)
            {
                topMenuUpperObject.mLobbyNotifyUI.mNotifyRight.SetActive(false);
            }
            else
            {
                topMenuUpperObject.mLobbyNotifyUI.mNotifyRight.SetActive(true);
            }
        }

        public void ShowLeftNotify()
        {
            // The left-side summary dot follows the shop and mail flags in the same way.
            if (topMenuUpperObject.mLobbyNotifyUI.IsNotifyShop == false && topMenuUpperObject.mLobbyNotifyUI.IsNotifyMail == false)
            {
                topMenuUpperObject.mLobbyNotifyUI.mNotifyLeft.SetActive(false);
            }
            else
            {
                topMenuUpperObject.mLobbyNotifyUI.mNotifyLeft.SetActive(true);
            }
        }

        // 읽지 않은것 체크
        public void ShowNotyifyMail()
        {
            int Count = 0;
                        
            // Counts only event mails whose notice window is open at the current server time.
            // Closed or not-yet-open event mails do not light the badge.
            foreach (Mail selMail in References._GamerData.mEventMails.Values)
            {                
                if (selMail.mNoticeInfo.IsOpen((int)References._GamerData.nowTime) == false)
                {
                    continue;
                }
                Count++;
            }

            // Any regular mail, any gacha ticket or at least one open event mail turns the mail
            // badge on. For example, 0 mails, 0 tickets and 1 open event mail still lights it.
            if (References._GamerData.mMails.Count > 0 ||
                References._GamerData.mGachaTickets.Count > 0 || Count > 0)
            {
                topMenuUpperObject.mLobbyNotifyUI.mNotifyMail.SetActive(true);
                topMenuUpperObject.mLobbyNotifyUI.IsNotifyMail = true;
            }
            else
            {
                topMenuUpperObject.mLobbyNotifyUI.mNotifyMail.SetActive(false);
                topMenuUpperObject.mLobbyNotifyUI.IsNotifyMail = false;
            }

            ShowNotifyMenu();
        }

        public void RefreshCrystalInfo()
        {
            // Rebuilds the crystal event panel inside the special event shop.
            shopUpperObject.mSpecialEvent.mCrystalEvent.SetPanel();
		}

        // 보유한 수호석 중에 가이디언 추가가능한게 있는지 체크
        /// <summary>
        /// 가이디언 아이템 알림
        /// 1. 보유한 수호석 중에 가이디언 추가가능한게 있는지 체크
        /// 2. 가이디언 진화가 가능한지
        /// </summary>
        public void ShowNotyifyServent()
        {
            // Counts two kinds of guardian news: equipment upgrades available to owned guardians
            // and unowned characters with enough stones to summon. The badge shows when the total
            // is above zero.
            int Notify = 0;

            // 가이디언 장착 비교
            for (int i = 0; i < References._GamerData.guardians.mGuardianList.Length; i++)
            {
                // Each owned guardian adds the count returned by SetServantEquipNotify.
                Notify += lobbyNotifyData.SetServantEquipNotify(References._GamerData.guardians.mGuardianList[i]);
            }
            
            // 가이디언 소환 비교
            ANewGDR.AHandle Handle = GameDataRepository.GetHandleCharacter();
            Hashtable Data = GameDataRepository.Inst.GetCharacterTable();
            foreach (DictionaryEntry Item in Data)
            {
                ANewGDR.AData data = ANewGDR.Inst.GetData(Handle, Item.Key as string);
                // Table rows with view 0 are skipped, so hidden characters never count toward the
                // badge.
                if (data.GetValueInt(CharacterTableKey.view) == 0)
                {
                    continue;
                }

                int CharacterID = data.GetValueInt(CharacterTableKey.id);
                
                // 이미 가지고 있는 가이디언이면 pass
                if (References._GamerData.guardians.GetGuardianByTableID(CharacterID) != null)
                {
                    continue;
                }

                // Unowned characters count once each when GuardiansSummon reports enough stones.
                if (GuardiansSummon(CharacterID) != false)
                {
                    Notify++;
                }
            }

            // The stored total replaces the previous value rather than adding to it, so repeated
            // calls do not accumulate.
            lobbyNotifyData.mServantEquipNotify = Notify;
            if (lobbyNotifyData.mServantEquipNotify <= 0)
            {
                topMenuUpperObject.mLobbyNotifyUI.mNotifyServent.SetActive(false);
                topMenuUpperObject.mLobbyNotifyUI.IsNotifyServnat = false;
            }
            else
            {                
                topMenuUpperObject.mLobbyNotifyUI.mNotifyServent.SetActive(true);
                topMenuUpperObject.mLobbyNotifyUI.IsNotifyServnat = true;
            }
            ShowNotifyMenu();
        }

		private bool GuardiansSummon(int _servantId)
        {
            ANewGDR.AData  data = GameDataRepository.Inst.GetCharacterTableData(_servantId);
            // A grade of 0 can never be summoned.
            if (data.GetValueInt(CharacterTableKey.grade) == 0)
            {
                return false;
            }

            // A missing inventory item counts as zero stones.
            Inventory.Item item = References._GamerData.Inven.InInvenToCharacterID(_servantId);
            int Count           = item != null ? item.stackCount : 0;
            int MaxCount        = 0;
            
            // The required stones are the sum of GetStoneMax over grades 1 up to the character's
            // grade. If those values were 10, 20 and 30, a grade 3 character would need 60 stones,
            // and a stack of 60 or more returns true.
            for (int i = 1; i <= data.GetValueInt(CharacterTableKey.grade); i++)
            {
                MaxCount += CostTable.GetStoneMax(i);
            }

            if( Count >= MaxCount )
            {
                return true;
            }
            return false;

        }
        /// <summary>
        // 새로받을 보상 비교
        /// </summary>
        public void ShowNotyifyReward()
        {
            // SetRewardEquipNotify recomputes mRewardNotify first; the badge and flag follow
            // whether it is above zero.
            lobbyNotifyData.SetRewardEquipNotify();
            bool notify = false;
            if (lobbyNotifyData.mRewardNotify <= 0)
            {
                topMenuUpperObject.mLobbyNotifyUI.IsNotifyReward = false;
            }
            else
            {
                notify = true;
                topMenuUpperObject.mLobbyNotifyUI.IsNotifyReward = true;
            }

            topMenuUpperObject.mLobbyNotifyUI.mNotifyReward.SetActive(notify);

            ShowNotifyMenu();
        }

        public void ShowServerAchieve()
        {
            bool notify = false;

            //서버 오픈
            bool IsOpen = false;
            // On the first access period the notice window decides whether it is open. Otherwise
            // it stays open until its end time passes the current server time.
            if (References._GamerData.mAccessInfo.IsFrist)
            {
                IsOpen = References._GamerData.mAccessInfo.IsOpen((int)References._GamerData.nowTime);
            }
            else
            {
                IsOpen = References._GamerData.mAccessInfo.mETime > (int)References._GamerData.nowTime;
            }
            // The access badge needs an open window and an attend reward still available, as
            // reported by GetAttendReward.
            if (IsOpen && References._GamerData.GetAttendReward(References._GamerData.mAccessInfo))
            {
                notify = true;
                topMenuUpperObject.mLobbyNotifyUI.IsNotifyAccess       = true;
                topMenuUpperObject.mLobbyNotifyUI.mNotifyAccess.SetActive(true);
            }
            else
            {
                topMenuUpperObject.mLobbyNotifyUI.IsNotifyAccess       = false;
                topMenuUpperObject.mLobbyNotifyUI.mNotifyAccess.SetActive(false);
            }

            //LC오픈
            if (References._GamerData.mServerOpenInfo.IsOpen((int)References._GamerData.nowTime) && 
                References._GamerData.GetAttendReward(References._GamerData.mServerOpenInfo))
            {
                notify = true;
                topMenuUpperObject.mLobbyNotifyUI.IsNotifyServer       = true;
                topMenuUpperObject.mLobbyNotifyUI.mNotifyServer.SetActive(true);
            }
            else
            {
                topMenuUpperObject.mLobbyNotifyUI.IsNotifyServer       = false;
                topMenuUpperObject.mLobbyNotifyUI.mNotifyServer.SetActive(false);
            }

            // HideIcon runs after both flags are set so the top menu can update its icons from
            // them.
            topMenuUpperObject.HideIcon();
        }

        public void ShowAchieveUI()
        {
        }

        public void SetPvPTime()
        {
            // Each call removes one unit from every running countdown and stops at zero; ten calls
            // take a fresh 10 down to 0.
            if (mPvPTime > 0)
            {
                mPvPTime--;
            }
            if (mSPvPTime > 0)
            {
                mSPvPTime--;
            }
        }

        public void SetPvPTime(UILabel _Btn, bool _PvP)
        {
            // While the countdown runs the label shows the remaining count, for example "7<Second
            // text>"; once it reaches zero it shows the refresh text.
            if (_PvP)
            {
                if (mPvPTime > 0)
                {
                    _Btn.text = mPvPTime.ToString() + StringTable.Get("$$Second");
                }
                else
                {
                    _Btn.text = StringTable.Get("$$RefreshMatch");
                }
            }
            else
            {
                if (mSPvPTime > 0)
                {
                    _Btn.text = mSPvPTime.ToString() + StringTable.Get("$$Second");
                }
                else
                {
                    _Btn.text = StringTable.Get("$$RefreshMatch");
                }
            }
        }

        public void SetPvPTime(bool _PvP)
        {
            if (_PvP)
            {
                // Starts the 10-unit cooldown that IsRefreshPvP and the label update read.
                mPvPTime = 10;
            }
            else
            {
                mSPvPTime = 10;
            }
        }

        public bool IsRefreshPvP(bool _PvP)
        {
            // Returns true only when the chosen countdown has reached zero.
            bool IsRefresh = true;

            if (_PvP)
            {
                if (mPvPTime > 0)
                {
                    IsRefresh = false;
                }
            }
            else
            {
                if (mSPvPTime > 0)
                {
                    IsRefresh = false;
                }
            }

            return IsRefresh;

        }

        public void ShowNotyifyFreeShop (bool _IsFreeShop)
        {
            // The badge object and its flag are kept in step so ShowLeftNotify sees the same
            // state.
            topMenuUpperObject.mLobbyNotifyUI.mNotifyShop.SetActive(_IsFreeShop);
            topMenuUpperObject.mLobbyNotifyUI.IsNotifyShop = _IsFreeShop;
            ShowNotifyMenu();
        }
       
        public void SetTimeFreeShop()
        {
            // Clears the shop end time before the counts are refreshed.
            lobbyNotifyData.mShopEndTime = 0;
            var ngsc = References._GamerData.shopGoldCount;
            var ngst = References._GamerData.shopGoldTime;
            var ncsc = References._GamerData.shopCashCount;
            var ncst = References._GamerData.shopCashTime;

            // A count of -1 from the gamer data leaves the previous count and timer in place; any
            // other value replaces both together.
            if (ngsc != -1)
            {
                lobbyNotifyData.mGoldCount = ngsc;
                lobbyNotifyData.mGoldRemainTime = ngst;
            }

            if (ncsc != -1)
            {
                lobbyNotifyData.mCrystalCount = ncsc;
                lobbyNotifyData.mCrystalRemainTime = ncst;
            }

            // No free gold or crystal pulls left turns the shop badge off. With gold count 2 and a
            // gold timer at 0 the second branch turns it on.
            if (lobbyNotifyData.mGoldCount <= 0 && lobbyNotifyData.mCrystalCount <= 0)
            {
                ShowNotyifyFreeShop(false);
            }
            else if ((lobbyNotifyData.mGoldCount > 0 && lobbyNotifyData.mGoldRemainTime <= 0) || (lobbyNotifyData.mCrystalCount > 0 || lobbyNotifyData.mCrystalRemainTime < 0))
            {
                ShowNotyifyFreeShop(true);
            }
            else
            {
                ShowNotyifyFreeShop(false);
            }
        }
       
        /// <summary>
        /// 이벤트 버튼 new
        /// </summary>
        public void SetTimeSpecialEvent()
        {
            // The special event and monthly pay badges come from the shop's special event panel,
            // and the mission badge from SetBounsStageEable.
            topMenuUpperObject.mLobbyNotifyUI.mNotifySpecial.SetActive(shopUpperObject.mSpecialEvent.SetNewBtn());
            topMenuUpperObject.mLobbyNotifyUI.mNotifyMontly.SetActive(shopUpperObject.mSpecialEvent.SetMonthPayNewInfo());
            topMenuUpperObject.mLobbyNotifyUI.IsNotifySpecial = shopUpperObject.mSpecialEvent.SetNewBtn();
            topMenuUpperObject.SetMissionNew(SetBounsStageEable());
        }

        /// <summary>
        /// 미션 new
        /// </summary>
        /// <returns></returns>
        private bool SetBounsStageEable()
        {
            bool IsNew = false;
            bool IsClearCount = false;

            // Looks for a bonus content entry that is open, unlocked at the player's team level
            // and has an entry count of zero at the current time. The first such entry returns
            // true. For example, entries with counts 2 then 0 give true, while all counts above
            // zero give false.
            for (int i = 0; i < ContentsInfoTableKey.bonus_party_count; i++)
            {
                // 입장 제한 count
                var Data = GameDataRepository.Inst.GetContentsInfoTableData(ContentsInfoTableKey.bonus + i);
                if (Data.GetValueInt(ContentsTableKey.open_status) == 0)
                {
                    continue;
                }
                
                // 팀레벨 제한
                var TeamLevel = Data.GetValueInt(ContentsTableKey.open_level + "_1");
                // The unlock level is read from the column named open_level with "_1" appended.
                if (References._GamerData.teamLevel < TeamLevel)
                {
                    continue;
                }

                // GetCount is queried for the current server time, so the result reflects today's
                // remaining entries.
                if (References._GamerData.mBonusStageEnterInfo.GetCount(ContentsInfoTableKey.bonus + i, (int)References._GamerData.nowTime).count > 0)
                {
                    IsClearCount = false;
                }
                else
                {
                    IsClearCount = true;
                    break;
                }
            }

            return IsClearCount;
        }
        /// <summary>
        /// 시간 계산.
        /// </summary>
        /// <returns></returns>
        private int TimeStampToDateTime(int _uTime)
        {
            // Treats the input as Unix seconds and returns minutes past midnight UTC rather than a
            // DateTime. For example, 90120 seconds is 01:02 on the second day, which gives 62.
            System.DateTime originDateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            System.DateTime changeDateTime = originDateTime.AddSeconds(_uTime);

            return changeDateTime.Hour * 60 + changeDateTime.Minute;
        }

        /// <summary>
        /// player infomation
        /// </summary>
        public void UpdatePlayerInfo()
        {


            // Caches the party 1 hero for ArrangeCharacters. GetHeroInParty returning null would
            // fail on the next line.
            hero = References._GamerData.GetHeroInParty(1);
            ANewGDR.AData data = hero.GetCharacterTableData();

            string accountName      = References._GamerData.userId;

            //icon
            
            topMenuUpperObject.mPlayerInfo.icon.spriteName = References.GetIconName(References._GamerData.iconName);
            // The user id is passed through GetShorter before display.
            topMenuUpperObject.mPlayerInfo.nick.text    = References._GamerData.GetShorter(accountName);
            // Uses NGUI colour tags, so 5 tickets of 30 renders as "5[626262]/[409FFF]30" with the
            // slash and maximum in separate colours.
            topMenuUpperObject.mPlayerInfo.ticket.text  = References._GamerData.ticket.ToString() + "[626262]/[409FFF]" + References._GamerData.GetTicketMax().ToString();
            // {0:N0} adds thousands separators for the current culture, for example 1234567
            // becomes "1,234,567".
            topMenuUpperObject.mPlayerInfo.gold.text    = string.Format("{0:N0}", References._GamerData.mGold.mValue);
            topMenuUpperObject.mPlayerInfo.cash.text    = string.Format("{0:N0}", References._GamerData.mCrystal.mValue);
            topMenuUpperObject.mPlayerInfo.teamLevel.text = References._GamerData.teamLevel.ToString();

            //VIP 정보
            topMenuUpperObject.mPlayerInfo.vipLevel.text = References._GamerData.mVip.mLv.ToString();
            
            //팀경험치
            ANewGDR.AData teamLevelTableData = GameDataRepository.Inst.GetTeamLevelTableData(References._GamerData.teamLevel);
            
            // Progress is current team exp over the exp needed at this level. With 250 of 1000 the
            // bar is 0.25 and the label reads "25%".
            float bar = ((float)References._GamerData.teamExp / (float)teamLevelTableData.GetValueInt(TeamLevelTableKey.team_exp));

            //default는 -1이지만 처음 시작할 때는 0이어야 한다.
            if (References._GamerData.teamExp <= 0)
            {
                bar = 0.0f;
            }

            // The percentage is truncated, so 0.259 shows as "25%".
            topMenuUpperObject.mPlayerInfo.teamExp.text = ((int)(bar * 100)).ToString() + "%";
            topMenuUpperObject.mPlayerInfo.teamExpBar.value    = bar;

            //vip경험치
            float NextVipExp = References._GamerData.mVip.GetNextCount();

            // A negative next-level count marks the top VIP level, shown as "MAX" with a full bar.
            if (NextVipExp >= 0)
            {
                topMenuUpperObject.mPlayerInfo.vipExp.text = ((int)(References._GamerData.mVip.mExpValue * 100)).ToString() + "%";
                topMenuUpperObject.mPlayerInfo.vipExpBar.value = References._GamerData.mVip.mExpValue;
            }
            else
            {
                topMenuUpperObject.mPlayerInfo.vipExp.text = "MAX";
                topMenuUpperObject.mPlayerInfo.vipExpBar.value = 1;
            }
            
            // Player info changes can affect the reward and mail badges, so both are refreshed
            // here.
            ShowNotyifyReward();
            ShowNotyifyMail();
        }

        public void SetIcon()
        {
            contentUpperObject.SetIcon();
        }

        /// <summary>
        /// Gold만 변경됐을때
        /// </summary>
        /// <param name="_Gold"></param>
        public void SetGold(int _Gold)
        {
            // Updates only the gold label with the given value, using the same N0 format as
            // UpdatePlayerInfo.
            topMenuUpperObject.mPlayerInfo.gold.text = string.Format("{0:N0}", _Gold);
        }

        /// <summary>
        /// 5. 캐릭모델.
        /// </summary>

        private void ClearCharacterData()
        {
            // Empties both lookups without touching the GameObjects; ClearCharacters destroys them
            // first.
            characters.Clear();
            pcInfos.Clear();
        }

        private void AddCharacterData(GameObject _go, Servant _servant)
        {
            characters.Add(_go);
            pcInfos.Add(_go, _servant);
        }

        private void ClearCharacters()
        {
            foreach (GameObject go in characters)
            {
                // Models destroyed elsewhere compare equal to null in Unity and are skipped.
                if (go == null)
                {
                    continue;
                }
                // Deactivates before Destroy because Unity only removes the object at the end of
                // the frame, so hiding it stops it rendering for the rest of this frame.
                go.SetActive(false);
                UnityEngine.Object.Destroy(go);
            }
            ClearCharacterData();
        }

        private string GetLobbyIdle(GameObject _go)
        {
            // Models without a legacy Animation component get an empty clip name.
            if (_go.animation == null)
            {
                return string.Empty;
            }

            AnimationState ast = _go.animation[Define.AnimName.LobbyIdle];

            // Prefers the LobbyIdle clip when the model has it and otherwise falls back to the
            // plain Idle name.
            if (ast != null)
            {
                return Define.AnimName.LobbyIdle;
            }

            return Define.AnimName.Idle;
        }

        public GameObject CreateCharacterGuardianUI(Servant _Guaridan)
        {
            // The model goes through CreateCharacter and is therefore also added to the characters
            // list, so the next ClearCharacters destroys it.
            GameObject go = CreateCharacter(_Guaridan, charPos.guardianShowPos);
            return go;
        }

        public void ActiveCreatrue(bool _IsActive)
        {
            // Toggles the hero slot and all creature slots together with their child models.
            charPos.heroPos.gameObject.SetActive(_IsActive);

            foreach (Transform Pos in charPos.creaturePos)
            {
                Pos.gameObject.SetActive(_IsActive);
            }

            // On activation, each occupied slot's first child restarts its looping idle and the
            // character info UI is shown. Deactivation leaves the info UI as it was.
            if (_IsActive)
            {
                if (charPos.heroPos.childCount > 0)
                {
                    GameObject go = charPos.heroPos.GetChild(0).gameObject;
                    PlayLobbyAnim(go);
                }

                foreach (Transform Pos in charPos.creaturePos)
                {
                    if (Pos.childCount == 0)
                    {
                        continue;
                    }

                    PlayLobbyAnim(Pos.GetChild(0).gameObject);
                }

                ShowCharacterInfo(true);
            }
        }

        private void PlayLobbyAnim(GameObject _go)
        {
            // Models without a legacy Animation component are left as they are.
            if (_go.animation != null)
            {
                // 자기 Idle을 찾는다
                string name = GetLobbyIdle(_go);

                AnimationState ast = _go.animation[name];

                // random start point
                ast.wrapMode = WrapMode.Loop;
                // Starts the loop at a random point, for example anywhere between 0 and 2 s of a 2
                // s clip, so models placed together do not move in step.
                float RandomTime = Random.Range(0f, ast.length);
                ast.time = RandomTime;

                _go.animation.Play(name);
            }
        }

        private GameObject CreateCharacter(Servant _servant, Transform _parent)
        {
            // A null servant, such as an empty party slot, produces no model and returns null.
            if (_servant == null)
            {
                return null;
            }

            // The prefab is looked up only to pick its idle clip name; the model itself is created
            // from the servant's table data.
            GameObject Prefab = ActionAgentHelper.GetPrefabUnLoad(_servant.tableID);
            
            GameObject Item = ActionAgentHelper.CreatePrefabIP(_servant.GetCharacterTableData(), _parent, GetLobbyIdle(Prefab));

            ActionAgentHelper.ApplyScale(Item, _servant.tableID);

            AgentVisualChanger changer = Item.GetComponent<AgentVisualChanger>();
            if (changer != null)
            {
                // AgentVisualChanger, when present, applies the servant's visual variant after
                // scaling.
                changer.Do(_servant.tableID, Item);
            }

            // 가디언화면에서 찾기 위해..
            Item.AddComponent<AttachedData>().data = _servant;
            // The Player layer is the mask both input raycasts use, so models outside it could not
            // be picked or tapped.
            Item.layer = Define.LayerIndex.Player;

            MeleeWeaponTrail[] Weapons = Item.GetComponentsInChildren<MeleeWeaponTrail>();

            foreach (MeleeWeaponTrail _Weapon in Weapons)
            {
                // Trail effects are switched off so idling lobby models leave no trails.
                _Weapon.enabled = false;
            }

            PlayLobbyAnim(Item);
            // Registering the model in characters and pcInfos lets ClearCharacters destroy it
            // later.
            AddCharacterData(Item, _servant);

            return Item;
        }

        public void ArrangeCharacters()
        {
            // Removes every previously spawned model before respawning, so repeated calls do not
            // stack models.
            ClearCharacters();

            characterInfosUI.AllInActive();

            GameObject Item = CreateCharacter(hero, charPos.heroPos);
            // Info slot 0 always shows the hero.
            characterInfosUI.characterInfos[0].Show(Item, References._GamerData.GetHeroInParty(1));

            int i = 0;
            // Guardians fill creaturePos in party order. Because i is incremented between spawning
            // and showing, creaturePos[0] pairs with characterInfos[1]; for example the second
            // guardian uses creaturePos[1] and characterInfos[2].
            foreach (int Each in References._GamerData.GetPartyTableGaurdianIDs(1))
            {
                Servant Gaurdian            = References._GamerData.GetServantByTableID(Each);
                GameObject ItemCreature     = CreateCharacter(Gaurdian, charPos.creaturePos[i]);
                i++;
                characterInfosUI.characterInfos[i].Show(ItemCreature, Gaurdian);
            }

            // The party 1 power total is rewritten after the party is rebuilt.
            topMenuUpperObject.mPlayerInfo.power.text = References._GamerData.GetPartyPower( 1 ).ToString();
        }



        public void RefreshCharacterInfo()
        {
            // Refreshes the info cards with the same index layout as ArrangeCharacters but keeps
            // the existing models.
            characterInfosUI.characterInfos[0].Refresh(References._GamerData.GetHeroInParty(1));

            int i = 0;
            foreach (int Each in References._GamerData.GetPartyTableGaurdianIDs(1))
            {
                Servant Gaurdian        = References._GamerData.GetServantByTableID(Each);
                ++i;
                characterInfosUI.characterInfos[i].Refresh(Gaurdian );
            }

            topMenuUpperObject.mPlayerInfo.power.text = References._GamerData.GetPartyPower( 1 ).ToString();
        }

        public float ShowGuardian (Servant _Guardian)
        {
            // Saves and clears the new-quest flag while the detail model is shown;
            // ClearShowGuardian(Servant, int) restores it.
            IsNewQuest = References.Inst.IsNewQuest;
            References.Inst.IsNewQuest = false;

            IsShowGuardian = true;
            // Hides the lobby menu for the detail view and switches input handling through
            // IsShowGuardian.
            menu.SetActive(false);
            // 모든 가디언에게 등장 스킨이 있다
            var animName = Define.AnimName.ShopCard;

            // The model is created with the ShopCard entrance animation, which a tap in OnInputUp
            // replays.
            showGuardianObj = ActionAgentHelper.CreatePrefabIP(_Guardian.GetCharacterTableData(), cameraInfo.detailModelParent, animName);

            showGuardian = _Guardian;

            AgentVisualChanger changer = showGuardianObj.GetComponent<AgentVisualChanger>();

            showGuardianObj.layer = Define.LayerIndex.Player;

            if (changer != null)
            {
                changer.Do(_Guardian.tableID, showGuardianObj);
            }

            var timeline = showGuardianObj.GetComponent<TimeLineAnimator>();
            // TimeLineAnimator, when present, is initialised from the same table data. Otherwise
            // only a warning with the character id is logged.
            if (timeline != null)
            {
                timeline.Init(_Guardian.GetCharacterTableData());
            }
            else
            {
                Debug.LogWarning("No time line animator!!! ID: " + _Guardian.GetCharacterTableData().GetValueInt(CharacterTableKey.id));
            }

            // Returns 0 in every case.
            return 0.0f;
        }

        public void ClearShowGuardian (Servant _Guardian, int _Index)
        {
            // Returns to the lobby: clears the detail flag, shows the menu, opens the guardian
            // view on the Skill tab and destroys the detail model.
            IsShowGuardian = false;
            menu.SetActive(true);
            servantUpperObject.ShowGuardianView(_Guardian, GuardianSelectUI.TabType.Skill, 0);
            Destroy(showGuardianObj);
            showGuardianObj = null;
            

            // Writes back the new-quest flag that ShowGuardian saved.
            References.Inst.IsNewQuest = IsNewQuest;
        }

        public void ClearShowGuardian()
        {
            // Only destroys the detail model; IsShowGuardian and the menu state stay as they were.
            Destroy(showGuardianObj);
            showGuardianObj = null;
        }

        public void SetShowGuardianAni(string _AniName)
        {
            // Needs an active detail model with a legacy Animation component.
            showGuardianObj.animation.Play(_AniName);
        }

        public void SetBack()
        {
            // The back button is shown only when consecutive-stage play is active.
            topMenuUpperObject.mBack.SetActive(References._GamerData.IsConsecutivelyStage);
        }

        private void OnEndOpening()
        {
            // Unsubscribes before checking tutorials so later scenario endings do not run this
            // again.
            References.Inst.scenarioSceneSystem.eventOnEnd  -= OnEndOpening;
            CheckLobbyTutorial();
        }

        private bool CheckOpening()
        {
            // The opening only plays when no stage has been cleared, and a false return lets Start
            // continue with the tutorial check.
            if (References._GamerData.StageData.ClearStages.Count > 0)
            {
                return false;
            }

            mTutorialObj            = Util.InstantiatePrefab(mTutorial, References.Inst.uiRoot.transform);
            // NGUI's EventDelegate calls the method by its name, so StartOpening must keep that
            // name and stay public.
            EventDelegate CallBack  = new EventDelegate(this, "StartOpening");
            // Depends on the tutorial prefab's layout: the tween sits on the second child of its
            // first child.
            mTutorialObj.transform.GetChild(0).transform.GetChild(1).GetComponent<UITweener>().SetOnFinished(CallBack);

            // The black overlay is turned off one second after the opening prefab appears.
            MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(1.0f, delegate(object[] _params)
            {
                References2D.Inst.black.SetActive(false);
            });
            
            return true;
        }

        public void StartOpening()
        {
            // Subscribes before Show so the end event reaches OnEndOpening, which continues to the
            // lobby tutorial.
            References.Inst.scenarioSceneSystem.eventOnEnd  += OnEndOpening;
            References.Inst.scenarioSceneSystem.Show(19031);

            mTutorialObj.SetActive(false);
            // The opening prefab has done its job once the scenario starts, so it is hidden and
            // destroyed.
            Destroy(mTutorialObj);
        }

        public bool CheckLobbyTutorial()
        {
            int Index = LobbyTutorialChecker.Do();

            // An index of 0 means no lobby tutorial is due.
            if (Index == 0)
            {
                return false;
            }

            // Clears the stage selection and return flags so StageView, later in Start, does not
            // navigate away from the tutorial.
            References._GamerData.selectStageID = 0;

            Igaw.FirstTime("LobbyTutorial: " + Index);
            References.Inst.uiRoot.GetComponent<ReferencesUIRoot>().SetTutorial(Index);

            References._GamerData.mStageEndType = GamerData.StageEndType.Lobby;
            References._GamerData.IsWorld   = false;
            References._GamerData.IsConsecutivelyStage = false;

            StageNoView();
            // 업적
            if (Index == 2)
            {
                References.Inst.IsNewQuest = true;
                achievementUpperObject.mAchieveShowUI.OpenContent();
            }
            return true;
        }

        private void OnEndCutscene()
        {
            // Reads the client data saved for the last server group and takes the last touchStages
            // entry, the id that CheckCutscene appended just before the scene started.
            References.ClientServerData    ServerDatas     = UserData.GetValue(Define.Value.UserServerDataKey) as References.ClientServerData;
            References.ClientData          ClientData      = UserData.GetValue(ServerDatas.mLastServer.mGroupNum) as References.ClientData;
            int                 StageID         = (int)ClientData.touchStages[ClientData.touchStages.Count - 1];
            ANewGDR.AData               CutsceneTable   = GameDataRepository.Inst.GetCutsceneTableData(StageID);

            // After the cutscene, opens the servant card shop with the table's gacha value.
            shopUpperObject.mShopServantCard.Show(new object[] { CutsceneTable.GetValueInt(CutsceneDataKey.gacha) });
            
            References.Inst.scenarioSceneSystem.eventOnEnd  -= OnEndCutscene;
        }

        private bool CheckCutscene()
        {
            // Returns true when no cutscene starts, so Start continues as normal, and false when
            // one has begun. A current stage that was not cleared gives true.
            Stage.Clear ClearStage = References._GamerData.StageData.GetClearStage(References.CurrentStageID);
            if (ClearStage == null)
            {
                return true;
            }

            // 유저의 스테이지와 cutscene에 등록된 스테이지가 같으면 및 마지막 플레이한 스테이지가 같으면 시나리오 출력
            References.ClientServerData    ServerDatas     = UserData.GetValue(Define.Value.UserServerDataKey) as References.ClientServerData;
            
            // Missing saved server or client data also gives true, so the lobby opens normally.
            if (ServerDatas == null)
            {
                return true;
            }
            
            References.ClientData          ClientData      = UserData.GetValue(ServerDatas.mLastServer.mGroupNum) as References.ClientData;
            
            if (ClientData == null)
            {
                return true;
            }

            ANewGDR.AHandle             Handle          = GameDataRepository.Inst.GetCutsceneHandle();
            Hashtable           Datum           = GameDataRepository.Inst.GetCutsceneTableData();

            // Only entries for the current stage with trigger 1 are considered; the first matching
            // entry decides the result.
            foreach (DictionaryEntry Each in Datum)
            {
                ANewGDR.AData           Data            = ANewGDR.Inst.GetData(Handle, (string)Each.Key);
                
                if (Data.GetValueInt(CutsceneDataKey.stageid) != References.CurrentStageID)
                {
                    continue;
                }

                if (Data.GetValueInt(CutsceneDataKey.trigger) != 1)
                {
                    continue;
                }

                int                 CutsceneID      = Data.GetValueInt(CutsceneDataKey.id);

                // A cutscene already recorded in touchStages stops the search with true, so it
                // plays only once per client data.
                if (ClientData.touchStages.Contains(CutsceneID) == true)
                {
                    return true;
                }

                // Gacha cutscenes are skipped when the following stage is already cleared;
                // otherwise OnEndCutscene is hooked to open the card shop afterwards.
                if (Data.GetValueInt(CutsceneDataKey.gacha) > 0)
                {
                    // 임시: 진입시점에 다음 스테이지의 유무
                    if (References._GamerData.StageData.GetClearStage(References.CurrentStageID + 1) != null)
                    {
                        return true;
                    }

                    References.Inst.scenarioSceneSystem.eventOnEnd += OnEndCutscene;
                }

                References.Inst.scenarioSceneSystem.Show( Data.GetValueInt( CutsceneDataKey.scene ), false );
                // Recorded right after starting, which both marks it as seen and lets
                // OnEndCutscene find it as the last entry.
                ClientData.touchStages.Add( CutsceneID );
                // A positive back value makes the stage return go to the plain lobby.
                if( Data.GetValueInt(CutsceneDataKey.back) > 0 )
                {
                    References._GamerData.mStageEndType = GamerData.StageEndType.Lobby;
                }

                return false;
            }
            return true;
        }
        #endregion

        private void LoadUI()
        {
            // The system message panel loads first so the other panels can report through it.
            LoadUI<SystemMsgUI>(ref sysMsgUI, "UIPrefabs/MainUI/00_SysMsgUI", menu.transform, false);

            GameObject GO = null;

            // Prefers prefabs cached by LobbyUIReferences and falls back to Resources when it is
            // absent.
            if (LobbyUIReferences.Inst != null)
            {
                GameObject Prefab = LobbyUIReferences.Inst.GetObject("UIPrefabs/MainUI/01_LobbyUI");
                GO = Util.InstantiatePrefab(Prefab, menu.transform);
            }
            else
            {
                GO = Util.InstantiateResource("UIPrefabs/MainUI/01_LobbyUI", menu.transform);
            }

            // The top and bottom menu components both live on the instantiated lobby UI root.
            topMenuUpperObject = GO.GetComponent<TopMenuUpperObject>();
            bottomMenuUpperObject = GO.GetComponent<BottomMenuUpperObject>();
            bottomMenuUpperObject = GO.GetComponent<BottomMenuUpperObject>();
            GO.SetActive(true);

            LoadUI<CharacterInfosUI>(ref characterInfosUI, "UIPrefabs/MainUI/02_CharacterInfo", menu.transform, true);
            LoadUI<PartyInfoUI>(ref partyInfoUI, "UIPrefabs/MainUI/04_Party_list", menu.transform, false);
            LoadUI<GuardianSystemMsgUI>(ref mNeedItemMsgUI, "UIPrefabs/MainUI/08_SystemMsgUI", menu.transform, false);

            LoadUI<AttendUI>(ref attendUI, "UIPrefabs/MainUI/05_Attend", menu.transform, false);
            LoadUI<RewardInfoUI>(ref rewardInfoUI, "UIPrefabs/MainUI/06_RewardInfo", menu.transform, false);
            LoadUI<VipInfoUI>(ref vipInfoUI, "UIPrefabs/MainUI/07_VipInfo", menu.transform, false);

            

            // Each content area then loads its own prefabs; these objects must already be assigned
            // in the inspector.
            worldUpperObject.LoadUI();
            servantUpperObject.LoadUI();
            invenUpperObject.LoadUI();
            achievementUpperObject.LoadUI();
            shopUpperObject.LoadUI();                  
            contentUpperObject.LoadUI();
            friendUpperObject.LoadUI();
            chatUpperObject.LoadUI();
            mailUpperObject.LoadUI();
            guildUpperObject.LoadUI();
        }

        public static void LoadUI<T>(ref T _Component, string _Path, Transform _Parent, bool _IsActive)
             where T : Component
        {
            // Fields already set, for example in the inspector, are left alone, so each panel is
            // instantiated at most once per field.
            if (_Component == null)
            {
                GameObject GO = null;

                if (LobbyUIReferences.Inst == null)
                {
                    GameObject Prefab = Resources.Load<GameObject>(_Path);
                    GO = Util.InstantiatePrefab(Prefab, _Parent);
                }
                else
                {
                    GameObject Prefab = LobbyUIReferences.Inst.GetObject(_Path);
                    GO = Util.InstantiatePrefab(Prefab, _Parent);
                }

                // Writes through the ref parameter into the caller's field; the new object then
                // takes the requested active state.
                _Component  =   GO.GetComponent<T>();
                GO.SetActive(_IsActive);
            }
        }

        void Start()
        {
            // Sets the scene state before the null check, so it happens even without gamer data.
            References.InitSecenStatue(References.SystemBack.Lobby);

            if (References._GamerData == null)
            {
                return;
            }

            //현재 타입
            if (Define._BuildType == Define.BuildType.OneStore)
            {
                References._GamerData.buildType = "onestore";
            }
            else if (Define._BuildType == Define.BuildType.Google)
            {
                References._GamerData.buildType = "google";
            }

            if (LobbySceneLauncher.CustomLobby)
            {
                return;
            }

            ResourcesLoader.UnloadAssets();
            LobbyTutorialChecker.Init();

            // && stops early: when CheckOpening starts the opening, CheckLobbyTutorial is not
            // called here, and OnEndOpening calls it later. The plugin call runs only when neither
            // starts.
            if (CheckOpening() == false && CheckLobbyTutorial() == false)
            {
                AndroidPlugin.getInstance().startWithHug();
            }

            // No cutscene means the achievement popup may show unless consecutive-stage play is
            // active. A running cutscene ends consecutive-stage play instead.
            if (CheckCutscene())
            {
                if (References._GamerData.IsConsecutivelyStage == false)
                {
                    ShowAchievemnet();
                }
            }
            else
            {
                References._GamerData.IsConsecutivelyStage = false;
            }

            References.Inst.uiRoot.GetComponent<ReferencesUIRoot>().SetChatUI();

            // Sets the last stage values that NoLobbyMove clamps against, so it must run before
            // StageView.
            SetXmlData();

            SetBack();
            mPvPTime = 0f;
            mSPvPTime = 0f;
			
            //유저 정보 업데이트.            
            References._GamerData.mVip.SetInfo();
            // Has to precede ArrangeCharacters, which spawns the hero cached here.
            UpdatePlayerInfo();

            //캐릭터 배치 및 정보 업데이트
            ArrangeCharacters();
            // Input is registered only after the models exist, so the first pick always finds
            // spawned colliders.
            GetComponent<UserInputProcessor>().AddListener(this);

            ShowNotyifyServent();
            ShowNotyifyMail();
            SetTimeFreeShop();
            SetTimeSpecialEvent();

            // 길드 던전일때 필요한 데이터 받기.
            if (References._GamerData.myGuild.mNum > 0)
            {
                References._GamerData.SetGuildDungeonData();
            }

            References._GamerData.IsGuardianUpdate();

            IsClickChar = false;

            IsGuardianShop = false;

            // When PvP data is stale, StageView waits for the update request and runs as its
            // callback; otherwise it runs at once.
            if (References._GamerData.IsPvPUpdate)
            {
                                                   // 업데이트
                References._GamerData.RquestPvPDatUpdata(StageView);
            }
            else
            {
                StageView();
            }

            ///////// ///////// ///////// ///////// ///////// ///////// ///////// ///////// ///////// /////////
            //                                                                                                //
            // 원스토어와 구글 BillingManager를 이미 별도 오브젝트로 분리하고 있으니, 굳이 서로 연결하지    //
            // 않아도 될 것으로 판단하였습니다. 서로 연격하는 코드는 불필요할 뿐만 아니라 발생하지 않아서    //
            // 도 되는 버그 원인이 될 수 있습니다. 서로 연격하지 않고, 각각의 빌링 매니저가 자신을 생성하    //
            // 는 방식으로 정리하였습니다.
            //                                                                                                //
            ///////// ///////// ///////// ///////// ///////// ///////// ///////// ///////// ///////// /////////
            if (Define._BuildType == Define.BuildType.OneStore)
            {
                // Adds the store response component by type name, matching the OneStore build.
                var Store = new GameObject("OneStoreIapManager");
                var OSRM = Store.AddComponent("OneStoreResponseManager");
            }
            else if (Define._BuildType == Define.BuildType.Google)
            {
                // Billing을 통해 구글스토어에서 신비한 사탕이 들어올 경우
                GameObject gameObj = new GameObject("GooglePurchaseManager");
                // The Google build adds its purchase response component the same way, by type
                // name.
                Component googlePurchaseResponseManager = gameObj.AddComponent("GooglePurchaseResponseManager");            
            }

            // 구글 리더보드 아이템 스타 갯수
            Social.ReportScore(
                References._GamerData.StageData.GetAllStarCount(), 
                "YOUR_STAR_COUNT_LEADERBOARD_ID", 
                (bool succ) =>
                {
                    // The callback from Unity's Social.ReportScore only logs whether the report
                    // succeeded.
                    Debug.Log("starcount leaderboard:" + succ);
                }
            );

            // 구글 리더보드 가디언 파워
            Social.ReportScore(
                References._GamerData.guardians.GetGuardiansPower(), 
                "YOUR_GUARDIAN_POWER_LEADERBOARD_ID", 
                (bool succ) =>
                {
                    Debug.Log("guardian power leaderboard:" + succ);
                }
            );

            // Chat starts with the address held in the gamer data.
            ChattingManager.initInstance(References._GamerData.chatting_ip);
        }

        public void SetXmlData()
        {
            References._GamerData.SetXmlData();
            // Star rewards come from the chapter_reward_star event XML, and both the normal and
            // hell last-stage values are derived from them.
            XmlNode eventNode = References.Inst.eventXmls.GetEventNode(EventXmls.FileName.chapter_reward_star);
            Dictionary<int, StagePerfactRewardUI.StageStarReward> items = EventXmls.GetStarRewards(eventNode);
            WorldMapUI.SetLastStage(items);
            WorldMapUI.SetHellLastStage(items);
        }

        private void StageView()
        {
            // When returning from world content, selectPartyID picks the screen to reopen: 1 or 2
            // go to stage selection, 4 to PvP or the friend screen, 6 to 8 to the bonus event,
            // then 16, 21, 24, 25 and 27 to their panels. Other values open nothing here.
            if (References._GamerData.IsWorld)
            {
                int Index = References._GamerData.selectPartyID;

                if (Index == 1 || Index == 2)
                {
                    NoLobbyMove();
                }
                else if (Index == 4)
                {
                    if (References._GamerData.IsFriendFight == false)
                    {
                        contentUpperObject.mPvPUpperUI.Show((object)null);
                        contentUpperObject.mPvPUpperUI.mNomralPvP.Show();
                    }
                    else
                    {
                        friendUpperObject.mFriendUI.Show();
                    }
                }
                else if (Index >= 6 && Index <= 8)
                {
                    contentUpperObject.mBonusEventUI.ShowNoLobby();
                }
                else if (Index == 16)
                {
                    contentUpperObject.mInfiniteDungeonUI.Show();
                }
                else if (Index == 21)
                {
                    contentUpperObject.mPvPUpperUI.Show((object)null);
                    contentUpperObject.mPvPUpperUI.mSuperiorPvPUI.Show();
                }
                else if (Index == 24)
                {
                    contentUpperObject.mGuildContentUI.ShowWorldBoss();
                }
                else if (Index == 25)
                {
                    contentUpperObject.mGuildContentUI.ShowGuildDungeon();
                }
                else if (Index == 27)
                {
                    contentUpperObject.mBonusEventUI.Show();
                    contentUpperObject.mMissionUI.Show();
                }
            }

            // Independently of that, the stage end type can open the guardian Skill or Equip tab,
            // the gacha shop or the event shop.
            if (References._GamerData.mStageEndType == GamerData.StageEndType.GuardianList)
            {
                servantUpperObject.ShowGuardianView(null, GuardianSelectUI.TabType.Skill, 0);
            }

            if (References._GamerData.mStageEndType == GamerData.StageEndType.GuardianEquip)
            {
                servantUpperObject.ShowGuardianView(null, GuardianSelectUI.TabType.Equip, 0);
            }

            if( References._GamerData.mStageEndType == GamerData.StageEndType.Gacha )
            {
                shopUpperObject.mShopMainUI.Show(ShopMainUI.ShopType.eShopType_Gacha);
            }
            if( References._GamerData.mStageEndType == GamerData.StageEndType.EventShop )
            {
                shopUpperObject.mSpecialEvent.Show( 0 );
            }

            // Both markers are reset so the routing happens only once per return.
            References._GamerData.mStageEndType = GamerData.StageEndType.Lobby;
            References._GamerData.IsWorld = false;
        }

        public void StageNoView()
        {
            int Index = References._GamerData.selectPartyID;

            // Hides every top-menu panel. For party 4 during a friend fight the friend screen is
            // hidden as well.
            topMenuUpperObject.AllHideUI();

            if (Index == 4)
            {
                if (References._GamerData.IsFriendFight == true)
                {
                    friendUpperObject.mFriendUI.Hide();
                }
            }
        }

        public void NoLobbyMove ()
        {
            int StageID = References._GamerData.selectStageID;

            // The mode follows the selected id: above hardModeIndex is hard, between HellModeIndex
            // and hardModeIndex is hell, and anything else, including hardModeIndex itself, is
            // normal.
            if (References._GamerData.selectStageID > Stage.hardModeIndex)
            {
                StageSelectUI.stageMode = StageSelectUI.StageMode.hard;
            }
            else if( References._GamerData.selectStageID < Stage.hardModeIndex && References._GamerData.selectStageID > Stage.HellModeIndex)
            {
                StageSelectUI.stageMode = StageSelectUI.StageMode.hell;
            }
            else
            {
                StageSelectUI.stageMode = StageSelectUI.StageMode.normal;
            }

            // 시나리오에서 새로운 세계로 왔을 때 월드 오픈
            if (References._GamerData.mStageEndType == GamerData.StageEndType.World)
            {
                // Arriving at a new world from a scenario clears the stage selection so the world
                // opens with nothing selected.
                References._GamerData.selectStageID = 0;
            }
            
            // 모험하기 누를 때 이리로 들어오게 하려는 용도
            worldUpperObject.mStageSelectUI.mStageType = StageSelectUI.StageType.General;
            worldUpperObject.mStageSelectUI.Show(null);

            // 다음 스테이지에 전투력이 정해져있기 때문에 해주는 처리
            if (References._GamerData.mStageEndType == GamerData.StageEndType.NextStage)
            {
                References._GamerData.IsSubStage = false;

                References._GamerData.selectStageID = References._GamerData.StageData.NextStage(StageID);
                if (References._GamerData.StageData.IsClearRestSubStage(References._GamerData.selectStageID))
                {
                    References._GamerData.selectStageID = References._GamerData.StageData.NextStage(References._GamerData.selectStageID);
                }
                if (References._GamerData.StageData.IsClearFightSubStage(References._GamerData.selectStageID))
                {
                    // 스테이지 아이디 넘기기
                    References._GamerData.selectStageID = References._GamerData.StageData.NextStage(References._GamerData.selectStageID);
                    // 쉼터 스테이지를 또 확인함
                    if (References._GamerData.StageData.IsClearRestSubStage(References._GamerData.selectStageID))
                    {
                        References._GamerData.selectStageID = References._GamerData.StageData.NextStage(References._GamerData.selectStageID);
                    }
                }

                // 모드 별 예외 처리
                if (StageSelectUI.stageMode == StageSelectUI.StageMode.hard)
                {
                    // The hard id is capped at hardModeIndex plus mLastStage once it reaches that
                    // offset. Hell uses mLastHellStage the same way.
                    if (References._GamerData.selectStageID - Stage.hardModeIndex >= WorldMapUI.mLastStage)
                    {
                        References._GamerData.selectStageID = Stage.hardModeIndex + WorldMapUI.mLastStage;
                    }
                }
                else if (StageSelectUI.stageMode == StageSelectUI.StageMode.hell)
                {
                    if (References._GamerData.selectStageID - Stage.HellModeIndex >= WorldMapUI.mLastHellStage)
                    {
                        References._GamerData.selectStageID = Stage.HellModeIndex + WorldMapUI.mLastHellStage;
                    }
                }
                else if (References._GamerData.selectStageID > Stage.FightSubIndex && References._GamerData.selectStageID < Stage.RestSubIndex)
                {
                    References._GamerData.IsSubStage = true;
                }
                else if (References._GamerData.selectStageID < Stage.hardModeIndex && References._GamerData.selectStageID > Stage.RestSubIndex)
                {
                    References._GamerData.IsSubStage = true;
                }
                else if (References._GamerData.selectStageID >= WorldMapUI.mLastStage)
                {
                    References._GamerData.selectStageID = WorldMapUI.mLastStage;
                }
            }
            
            // The stage info panel opens for every end type except World.
            if (References._GamerData.mStageEndType != GamerData.StageEndType.World)
            {
                worldUpperObject.mStageInfoPanelUI.Show(References._GamerData.selectStageID, StageSelectUI.StageType.General);
            }

            // 모드 별 예외처리
            if (StageSelectUI.stageMode == StageSelectUI.StageMode.hard && References._GamerData.StageData.GetStageInfo(References._GamerData.selectStageID - Stage.hardModeIndex) == null)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$ClearNormalStage"));
                return;
            }

            if (References._GamerData.mStageEndType == GamerData.StageEndType.NextStage)
            {
                return;
                // 다음 스테이지로 왔을 때 Stage를 출력하지 않는다.
            }

            // 클릭하여 들어오면 바로 보여주고
            if (References._GamerData.mStageEndType == GamerData.StageEndType.Stage)
            {
            }
            else if (References._GamerData.IsSubStage)
            {
                // A sub-stage arrival only consumes the IsSubStage flag here.
                References._GamerData.IsSubStage = false;
                return;
            }
        }

        /// <summary>
        /// Refresh data and show.
        /// </summary>
        public void RefreshData()
        {
            // Player info runs first because ArrangeCharacters spawns the hero it caches.
            UpdatePlayerInfo();
            ArrangeCharacters();
        }

        public void Refresh()
        {
            RefreshData();
            // After the refresh, the camera turns back to its rest rotation and the selection is
            // cleared.
            Restore();
        }

        private void Restore()
        {
            // Rotates the main camera back to cameraInfo.org over one second.
            iTween.RotateTo(Camera.main.gameObject, cameraInfo.org.eulerAngles, 1.0f);
            selectCharInfo = null;
        }

        public void ChangeHero(GameObject _leaderItem)
        {
        }

        public void ChangeHeroN(GameObject _leaderItem)
        {
        }

        private void ShowCharStat()
        {
        }

        private void ShowEquipments()
        {
        }

        /// <summary>
        /// 캐릭터 클릭!!
        /// </summary>
        /// <param name="_index">_index[0] : hero, _index[1-3] : gaurdians.</param>
        private void ClickCharacter(int _index)
        {
            Transform T = null;

            // The hero uses cameraInfo.hero; guardian index n uses creatures[n - 1] and is ignored
            // when the characters list has no entry at n.
            if (_index == 0)
            {
                T = cameraInfo.hero;
            }
            else
            {
                if (characters.Count <= _index)
                {
                    return;
                }

                T = cameraInfo.creatures[_index - 1];
            }

            lastSelCharIndex = _index;


            GameObject go = characters[_index] as GameObject;

            //주인공 캐릭을 끌고 가는 게 아니라, 카메라를 이동시킴
            iTween.RotateTo(Camera.main.gameObject, T.eulerAngles, 1.0f);
            int i = 0;
            Servant gaurdian = References._GamerData.GetParty()[_index] as Servant;
            foreach (Servant guardian in References._GamerData.guardians.mGuardianList)
            {
                if (gaurdian.tableID == guardian.tableID)
                {
                    break;
                }
                i++;
            }
        }

        public void ClickCharPanel()
        {
        }

        public void ReleseBox()
        {
        }

        public override void OnInputDown(Vector3 _point)
        {
            // Without a main camera there is nothing to raycast from.
            if (Camera.main == null)
            {
                return;
            }

            // Presses over an NGUI widget are left to the UI, except in guardian detail view.
            if (IsShowGuardian == false && UICamera.hoveredObject != null &&
                UICamera.hoveredObject.GetComponent<UIWidget>() != null)
            {
                return;
            }

            RaycastHit hit;
            Ray ray;
            ray = Camera.main.ScreenPointToRay(_point);
            // Only colliders on the Player layer can be picked; a miss leaves the previous pick
            // untouched.
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity,
                Util.ToLayerMask(Define.LayerName.Player)) == false)
            {
                return;
            }

            pickedCharacter = hit.collider.gameObject;

            // Both positions start at the press point, so the first drag step measures from there.
            downPoint = prevPos = _point;

            IsClickChar = true;

            clickTime = Time.time;
        }

        public override void OnInputDrag(Vector3 _point)
        {
            if (Camera.main == null)
            {
                return;
            }
            if (pickedCharacter == null)
            {
                return;
            }

            // In detail view, two-touch drags do not rotate the model.
            if (IsShowGuardian == true && Input.touchCount == 2)
            {
                return;
            }

            // Only horizontal movement rotates. For example, moving 20 units right with rotSpeed 1
            // adds 20 degrees of yaw.
            float xOffset = (_point - prevPos).x;

            // A purely vertical move returns early; prevPos keeps the same x, so later deltas stay
            // correct.
            if (xOffset == 0.0f)
            {
                return;
            }

            Vector3 v = pickedCharacter.transform.rotation.eulerAngles;

            v.y += xOffset * rotSpeed;

            pickedCharacter.transform.rotation = Quaternion.Euler(v);

            prevPos = _point;
        }

        public void ShowCharacterInfo(bool _show)
        {
            // Shows or hides the character info cards as a group.
            characterInfosUI.gameObject.SetActive(_show);
        }

        public override void OnInputUp(Vector3 _point)
        {
            if (Camera.main == null)
            {
                return;
            }

            if (pickedCharacter == null)
            {
                return;
            }

            // Any release ends the drag, including long presses that are not taps.
            pickedCharacter = null;
            IsClickChar = false;

            // Presses longer than 0.5 s count as rotations, not taps.
            if (Time.time - clickTime > 0.5f)
            {
                return;
            }

            if (References._GamerData == null)
            {
                return;
            }

            // 가이디언창 열려있으면 안되게
            if (servantUpperObject.mGuardianSelectUI.isActiveAndEnabled == true)
            {
                return;
            }

            if (IsShowGuardian )
            {
                // rotation 때문에 클릭으로 인식되지 않도록, 클릭할 때 시간을 0.2초로 제한
                if (Time.time - clickTime > 0.2f)
                {
                    return;
                }

                if ((_point - downPoint).magnitude > 3.0f)
                {
                    return;
                }

                // A tap in detail view replays the ShopCard entrance and re-initialises the
                // timeline from showGuardian.
                if (showGuardianObj.animation != null)
                {
                    showGuardianObj.animation.Play(Define.AnimName.ShopCard);
                    var timeline = showGuardianObj.GetComponent<TimeLineAnimator>();
                    if (timeline != null)
                    {
                        timeline.Init(showGuardian.GetCharacterTableData());
                    }
                }

                return;
            }


            RaycastHit hit;

            // Raycasts again at the release point, so releasing off the model opens nothing.
            Ray ray = Camera.main.ScreenPointToRay(_point);
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity,
                Util.ToLayerMask(Define.LayerName.Player)) == false)
            {
                return;
            }

            // Reads the Servant that CreateCharacter attached to the model, then opens its Info
            // tab.
            Servant Gaurdian = hit.collider.GetComponent<AttachedData>().data as Servant;

            servantUpperObject.ShowGuardianView(Gaurdian, GuardianSelectUI.TabType.Info, 0);
        }

        private void LoadLevel(int _index)
        {
            // Loads a scene by build index through Unity's Application.LoadLevel.
            Application.LoadLevel(_index);
        }

        public void InitPickedCharacter()
        {
            // Clears the pick so further drag and release events do nothing until the next press.
            pickedCharacter = null;
        }

        /// <summary>
        /// Serializable holder for the player panel's icon and labels, so they can be assigned in
        /// the inspector.
        /// </summary>
        [System.Serializable]
        public class PlayerInfo
        {
            public UISprite icon;
            public UILabel  nick;
            public UILabel  ticket;
            public UILabel  ticketMax;
            public UILabel  gold;
            public UILabel  cash;
            public UILabel  fp;
            public UILabel  teamLevel;
            
        }

        /// <summary>
        /// Serializable camera setup: org is the rest rotation Restore returns to, hero and
        /// creatures are ClickCharacter's rotation targets, and detailModelParent is where
        /// ShowGuardian places the detail model.
        /// </summary>
        [System.Serializable]
        public class CameraInfo
        {
            public Transform org;
            public Transform hero;
            public Transform[] creatures;

            public Transform defailModelViewPivot;
            public Transform detailModelParent;

            public GameObject cam;

        }
    }
}
