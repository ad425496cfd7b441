/*
 * Holds the lobby mail panel and fills it through LobbySceneLogic.LoadUI when LoadUI runs.
 */
using UnityEngine;

namespace Torvaria {
public class MailUpperObject : MonoBehaviour {

    public MailUI mMailUI;      //전서구 (우편)

    public void LoadUI()
    {
        LobbySceneLogic.LoadUI<MailUI>(ref this.mMailUI, "UIPrefabs/Mail/01_Mail", this.transform, false);
    }
}

}
