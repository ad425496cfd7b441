/*
 * Holds the lobby's content windows (duel arena, guild content, missions, day events and their
 * levels, expedition, dimension door) under this transform. LoadUI fills all of these up front
 * through LobbySceneLogic.LoadUI. The exploration window is loaded on demand by ShowExplorationUI
 * and destroyed by DeleteExplorationUI, so its field is null whenever it is closed.
 * OnClickInfiniteDungeon calls Show on the dimension door field directly, so that field must be
 * filled before the button is pressed.
 */
using UnityEngine;

namespace Torvaria {
public class ContentUpperObject : MonoBehaviour {

    public ExplorationUI mExplorationUI;            //탐험 (컨텐츠 모음).. 열 때 만들고 닫을 때 지운다
    public PvPUpperUI mPvPUpperUI;                  //결투장
    public GuildContentUI mGuildContentUI;          //길드 컨텐츠 (길드던전/월드보스)
    public MissionUI mMissionUI;                    //미션
    public BonusEventUI mBonusEventUI;              //요일 이벤트
    public BonusEventLevelUI mBonusEventLevelUI;    //요일 이벤트 난이도
    public ExpeditionUI mExpeditionUI;              //원정
    public InfiniteDungeonUI mInfiniteDungeonUI;    //차원의 문

    public void LoadUI()
    {
        LobbySceneLogic.LoadUI<PvPUpperUI>(ref this.mPvPUpperUI, "UIPrefabs/Content/01_PvP", this.transform, false);
        LobbySceneLogic.LoadUI<GuildContentUI>(ref this.mGuildContentUI, "UIPrefabs/Content/02_GuildContent", this.transform, false);
        LobbySceneLogic.LoadUI<MissionUI>(ref this.mMissionUI, "UIPrefabs/Content/03_Mission", this.transform, false);
        LobbySceneLogic.LoadUI<BonusEventUI>(ref this.mBonusEventUI, "UIPrefabs/Content/04_BonusEvent", this.transform, false);
        LobbySceneLogic.LoadUI<BonusEventLevelUI>(ref this.mBonusEventLevelUI, "UIPrefabs/Content/05_BonusEventLevel", this.transform, false);
        LobbySceneLogic.LoadUI<ExpeditionUI>(ref this.mExpeditionUI, "UIPrefabs/Content/06_Expedition", this.transform, false);
        LobbySceneLogic.LoadUI<InfiniteDungeonUI>(ref this.mInfiniteDungeonUI, "UIPrefabs/Content/07_InfiniteDungeon", this.transform, false);
    }

    //탐험 창을 연다.
    public void ShowExplorationUI()
    {
        // Unlike every call in LoadUI, this passes true as the last argument; the field is null
        // after DeleteExplorationUI, so it is loaded again here before Show.
        LobbySceneLogic.LoadUI<ExplorationUI>(ref this.mExplorationUI, "UIPrefabs/Content/00_Exploration", this.transform, true);
        mExplorationUI.Show();
    }

    //탐험 창을 지운다 (닫을 때).
    public void DeleteExplorationUI()
    {
        if (mExplorationUI == null)
        {
            return;
        }

        // The field is cleared before Destroy, so SetIcon and ShowExplorationUI see null instead
        // of a component that is about to be destroyed.
        GameObject go = mExplorationUI.gameObject;
        mExplorationUI = null;
        Destroy(go);
    }

    //결투장 아이콘 (New 표시) 갱신
    public void SetIcon()
    {
        // The exploration window only exists while it is open, so each window is checked for null
        // separately.
        if (mExplorationUI != null)
        {
            mExplorationUI.SetIcon();
        }
        if (mPvPUpperUI != null)
        {
            mPvPUpperUI.SetIcon();
        }
    }

    //차원의 문.. 팀 레벨이 되면 연다.
    public void OnClickInfiniteDungeon()
    {
        // The contents table row for the dimension door gives the team level needed; a missing row
        // yields 0, which lets every team level through.
        Fensanix.ANewGDR.AData td = GameDataRepository.Inst.GetContentsInfoTableData((int)PartyType.DimensionDoor);
        int openLevel = (td != null) ? td.GetValueInt("open_level_1") : 0;
        // Example: open_level_1 = 30 and team level 25 shows the lock message and returns without
        // opening the window.
        if (References._GamerData.teamLevel < openLevel)
        {
            // The message joins the "$$Team" text, the level and the "$$TeamPossible" text with
            // spaces.
            References.Inst.sysMsgUI.Show(StringTable.Get("$$Team") + " " + openLevel.ToString() + " " + StringTable.Get("$$TeamPossible"));
            return;
        }

        mInfiniteDungeonUI.Show();
    }
}

}
