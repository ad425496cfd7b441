/*
 * Fills the account panel with the stored account id and last server group, and sends the log-out
 * and server-change buttons back to the login scene. OnShow needs the server data entry in
 * UserData. Both handlers set a flag on References.Inst first and load Login only when it is not
 * already the current scene.
 */
using UnityEngine;

namespace Torvaria
{
    public class AccountInfoUI : BaseSceneUI
    {
        public UILabel mAccountId;
        public UILabel mServer;
        public UILabel mLogOutBtnLabel;
        public UILabel mServerChangeBtnLabel;

        protected override void OnShow(object _param)
        {
            References.ClientServerData data = UserData.GetValue(Define.Value.UserServerDataKey) as References.ClientServerData;
            mAccountId.text = StringTable.Get("$$Account") + ": [FFC843]" + data.mID;
            // The server name is a string-table key built from the group number; for example,
            // group 3 looks up "$$3".
            mServer.text = StringTable.Get("$$Server") + ": [409FFF]" + StringTable.Get("$$" + data.mLastServer.mGroupNum);
            mLogOutBtnLabel.text = StringTable.Get("$$LogOutIng");
            mServerChangeBtnLabel.text = StringTable.Get("$$ServerChange");
        }

        public void OnClickLogOut()
        {
            UserData.Clear();

            References.Inst.IsLogOut = true;
            if (References.Inst.sceneMgr.CurLevel.sceneName != SceneManager.SceneName.Login)
            {
                References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Login);
            }
        }

        /// <summary>
        /// 서버 선택 UI
        /// </summary>
        public void OnClickServerSeletUI()
        {
            References.Inst.WriteData();
            References.Inst.IsServerSelet = true;
            if (References.Inst.sceneMgr.CurLevel.sceneName != SceneManager.SceneName.Login)
            {
                References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Login);
            }
        }
    }
}
