/*
 * Confirmation window for starting an expedition beyond the free count. OnShow receives the
 * ExpeditionSlot that opened it and shows a crystal price of 50 times (running hunts minus
 * cash_count, plus one). OnClickOk checks the crystals and closes the top menu; on success it asks
 * that slot to open its party window. OnClickCancel only closes the top menu.
 */
using UnityEngine;

namespace Torvaria
{
    public class ExpeditionSystemUI : BaseSceneUI
    {
        public UILabel mSystemMsg;
        public UILabel mCrystal;
        public UILabel mBtnCacenl;

        ExpeditionSlot mExpeditionSlot;

        int mCash;

        void Start()
        {
            mBtnCacenl.text = StringTable.Get(StringTable.eText.Cancel);
        }
        protected override void OnShow(object _param)
        {
            // Must be an ExpeditionSlot, because OnClickOk calls ViewPartyUI on it.
            mExpeditionSlot = _param as ExpeditionSlot;
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);
            int overCount = References._GamerData.mExpeditions.Count - ExpeditionTableKey.cash_count;
            mSystemMsg.text = StringTable.Get(StringTable.eText.MoreExpedition)+"(" + overCount.ToString() + "/" + ExpeditionTableKey.cash_count.ToString() + ")";
            mCash = 50 * (overCount + 1);
            mCrystal.text = mCash.ToString();
        }

        public override void Hide()
        {
            base.Hide();
        }

        public void OnClickOk()
        {
            if (!LobbySceneLogic.Inst.CheckCrystal(mCash))
            {
                LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
                return;
            }

            LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
            mExpeditionSlot.ViewPartyUI();
               
        }

        public void OnClickCancel()
        {
            LobbySceneLogic.Inst.topMenuUpperObject.HideUI();          
        }
    }
}
