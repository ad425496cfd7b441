/*
 * Opens the friend window. Showing it raises the lobby's top menu with this window's Hide as its
 * close action, plays a button sound and shows the friend list; hiding closes that list before
 * hiding the window itself.
 */
using UnityEngine;

namespace Torvaria
{
    //친구 창.. 친구 목록(FriendListUI)을 연다.
    public class FriendUI : BaseSceneUI
    {
        public FriendListUI mFriendListUI;
        public UILabel      mTitle;

        void Start()
        {
            if (mTitle != null)
            {
                mTitle.text = StringTable.Get("$$Friend");
            }
        }

        public void Show()
        {
            Show(null);
        }

        protected override void OnShow(object _param)
        {
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.Button1);
            mFriendListUI.Show(null);
        }

        public override void Hide()
        {
            mFriendListUI.InGameUIClose();
            base.Hide();
        }
    }
}
