/*
 * Fills the chat window field, first from the UI root's ReferencesUIRoot if that exists, then
 * hands the field by reference to LobbySceneLogic.LoadUI with the chat prefab path.
 */
using UnityEngine;

namespace Torvaria {
public class ChatUpperObject : MonoBehaviour {

    public ChatUI mChatUI;      //채팅 (월드/길드)

    public void LoadUI()
    {
        //채팅창은 UI 루트(ReferencesUIRoot.chatUI)에 있다.. 없을 때만 만든다.
        if (mChatUI == null && References.Inst != null && References.Inst.uiRoot != null)
        {
            ReferencesUIRoot root = References.Inst.uiRoot.GetComponent<ReferencesUIRoot>();
            if (root != null)
            {
                mChatUI = root.chatUI;
            }
        }
        LobbySceneLogic.LoadUI<ChatUI>(ref this.mChatUI, "UIPrefabs/Chat/01_Chat", this.transform, false);
    }
}

}
