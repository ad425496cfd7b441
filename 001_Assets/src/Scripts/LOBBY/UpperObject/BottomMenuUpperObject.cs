using UnityEngine;

namespace Torvaria {
//로비 하단 메뉴 (모험, 길드 컨텐츠).. 01_LobbyUI 에 TopMenuUpperObject 와 함께 붙어 있다.
public class BottomMenuUpperObject : MonoBehaviour {

    //모험 (월드맵).. 지금 난이도(StageSelectUI.stageMode)로 연다
    public void ShowWorldUI()
    {
        LobbySceneLogic.Inst.PlayAudio(LobbyAudio.Button1);
        LobbySceneLogic.Inst.topMenuUpperObject.AllHideUI();

        StageSelectUI stageSelectUI = LobbySceneLogic.Inst.worldUpperObject.mStageSelectUI;
        stageSelectUI.mStageType = StageSelectUI.StageType.General;
        stageSelectUI.Show(null);
    }

    //다른 컨텐츠에서 모험으로 들어간다 (일반 난이도, 마지막 스테이지 월드)
    public void InToWorld()
    {
        StageSelectUI.stageMode = StageSelectUI.StageMode.normal;
        References._GamerData.selectStageID = 0;
        ShowWorldUI();
    }

    //길드 컨텐츠 (길드던전/월드보스).. 길드에 들어 있어야 한다
    public void ShowGuildUI()
    {
        if (References._GamerData.myGuild == null || !References._GamerData.myGuild.IsJoinGuild())
        {
            References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildJoinNotAllow"));
            return;
        }

        LobbySceneLogic.Inst.PlayAudio(LobbyAudio.Button1);
        LobbySceneLogic.Inst.topMenuUpperObject.AllHideUI();
        LobbySceneLogic.Inst.contentUpperObject.mGuildContentUI.Show();
    }

    public void OnClickWorld()
    {
        ShowWorldUI();
    }

    public void OnClickGuild()
    {
        ShowGuildUI();
    }
}

}
