/*
 * Holds the lobby's two guild panels and fills both through LobbySceneLogic.LoadUI when LoadUI
 * runs.
 */
using UnityEngine;

namespace Torvaria {
public class GuildUpperObject : MonoBehaviour {

    public MyGuildInfoUI mMyGuildInfoUI;    //내 길드 (정보/멤버/관리)
    public GuildSearchUI mGuildSearchUI;    //길드 찾기/만들기

    public void LoadUI()
    {
        // Each field is passed by ref, so the call can assign it. Both calls use this object's
        // transform.
        LobbySceneLogic.LoadUI<MyGuildInfoUI>(ref this.mMyGuildInfoUI, "UIPrefabs/Guild/01_MyGuild", this.transform, false);
        LobbySceneLogic.LoadUI<GuildSearchUI>(ref this.mGuildSearchUI, "UIPrefabs/Guild/02_GuildSearch", this.transform, false);
    }
}

}
