/*
 * Fills the etc tab's labels with string table text and the app version, and answers clicks by
 * opening the community view or an external terms page.
 */
using UnityEngine;

namespace Torvaria
{
    //기타 탭 (PlayerUI).. 게임 버전, 커뮤니티, 약관
    public class EtcInfoUI : BaseSceneUI
    {
        public UILabel mVersion;
        public UILabel mCommunityLabel;
        public UILabel mTermsLabel;

        protected override void OnShow(object _param)
        {
            if (mVersion != null)
            {
                // The line reads the "$$Version" string, a space, then Application.version, the
                // version set in the player settings.
                mVersion.text = StringTable.Get("$$Version") + " " + Application.version;
            }
            if (mCommunityLabel != null)
            {
                mCommunityLabel.text = StringTable.Get("$$Community");
            }
            if (mTermsLabel != null)
            {
                mTermsLabel.text = StringTable.Get("$$Terms");
            }
        }

        public void OnClickCommunity()
        {
            // This needs the lobby scene logic to exist, since Inst is read with no null check.
            LobbySceneLogic.Inst.topMenuUpperObject.OpenCommunity();
        }

        public void OnClickTerms()
        {
            Application.OpenURL("http://community.example/terms");
        }

        public override void Hide()
        {
            window.SetActive(false);
        }
    }
}
