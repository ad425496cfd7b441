/*
 * A scene singleton that holds references to the battle 2D UI. Awake registers the instance as
 * Inst, and OnDestroy clears Inst only if it still points to this object. The static helpers do
 * nothing when Inst is null and skip any field that is not set. Clear2D hides the extra UI, the
 * result panels and the overlays, releases post effects through pem, and destroys the children of
 * each portrait effect parent.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
    /// <summary>
    /// 전투 화면의 2D UI 들의 모음
    /// (References2D 프리팹이 References.Check2D 로 만들어지고 자기 Awake 에서 Inst 로 등록된다)
    /// </summary>
    public class References2D : MonoBehaviour
    {
        public static References2D Inst;

        public RefInGameUI refInGameUI;
        public USTextureAnim usTexAnim;
        public GroupCoolTimeProc groupCoolTimeProc;
        public PostEffectManager pem;
        public ScoreRace scoreRace;
        public PlayerLevelUpDescUI playerLevelUpDescUI;
        public GameUDEndUI gameUDEndUI;
        public BattleCoinUI battleCoinUI;

        /// 전투 시작 알림 글
        public UILabel startMsg;
        /// 제한 시간
        public UILabel timer;
        public UISprite timerIcon;

        public GameObject gameInfo;
        public GameObject menu;
        public GameObject skipMenu;
        public GameObject victory;
        public GameObject failed;
        public GameObject caution;
        public GameObject black;
        /// 2배속 연출 중에 켜진다
        public GameObject doubleSpeed;
        /// 필살기 그룹 쿨타임 중에 켜진다
        public GameObject ultimateSkillBlock;
        /// 화면 가운데 연출이 붙는 곳
        public Transform centerEffects;

        void Awake()
        {
            // A later instance's Awake replaces an earlier one.
            Inst = this;
        }

        void OnDestroy()
        {
            // The check keeps a newer instance's registration from being wiped when an older one
            // is destroyed.
            if (Inst == this) Inst = null;
        }

        /// 지난 전투의 2D UI 상태를 지운다
        public static void Clear2D()
        {
            if (Inst == null) return;

            // The menus and timer are hidden through the same helper that other code can call
            // alone.
            HideSubBattleUI();

            SetActive(Inst.victory, false);
            SetActive(Inst.failed, false);
            SetActive(Inst.caution, false);
            SetActive(Inst.black, false);
            SetActive(Inst.doubleSpeed, false);
            // Only the block object is hidden. GroupCoolTimeProc's countdown is left as it is.
            SetActive(Inst.ultimateSkillBlock, false);
            if (Inst.startMsg != null) Inst.startMsg.gameObject.SetActive(false);
            if (Inst.usTexAnim != null) Inst.usTexAnim.gameObject.SetActive(false);

            // This works only when pem is set, and it removes all of pem's children as well as the
            // tracked effects.
            ReleasePostFXs();

            if (Inst.refInGameUI != null && Inst.refInGameUI.portraitEffectParents != null)
            {
                foreach (Transform t in Inst.refInGameUI.portraitEffectParents)
                {
                    if (t == null) continue;
                    // Children are destroyed but each parent is kept, so effects can be added to
                    // it again.
                    for (int i = t.childCount - 1; i >= 0; i--)
                    {
                        Object.Destroy(t.GetChild(i).gameObject);
                    }
                }
            }
        }

        /// 부가 전투 UI 를 감춘다
        public static void HideSubBattleUI()
        {
            if (Inst == null) return;

            SetActive(Inst.gameInfo, false);
            SetActive(Inst.menu, false);
            SetActive(Inst.skipMenu, false);
            // The timer is a label component, so its GameObject is toggled.
            if (Inst.timer != null) Inst.timer.gameObject.SetActive(false);
            if (Inst.timerIcon != null) Inst.timerIcon.gameObject.SetActive(false);
        }

        /// 화면 후처리 연출들을 거둔다
        public static void ReleasePostFXs()
        {
            if (Inst == null || Inst.pem == null) return;
            Inst.pem.Release();
        }

        /// <summary>
        /// Null objects are skipped, so fields left unset in the prefab do not throw.
        /// </summary>
        static void SetActive(GameObject _go, bool _active)
        {
            if (_go != null) _go.SetActive(_active);
        }
    }
}
