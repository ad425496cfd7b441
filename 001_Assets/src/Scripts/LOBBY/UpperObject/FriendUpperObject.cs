/*
 * Holds the lobby friend panel and fills it through LobbySceneLogic.LoadUI when LoadUI runs.
 */
using UnityEngine;

namespace Torvaria {
public class FriendUpperObject : MonoBehaviour {

    public FriendUI mFriendUI;      //친구

    public void LoadUI()
    {
        LobbySceneLogic.LoadUI<FriendUI>(ref this.mFriendUI, "UIPrefabs/Friend/01_Friend", this.transform, false);
    }
}

}
