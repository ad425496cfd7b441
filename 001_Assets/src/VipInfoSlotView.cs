/*
 * Passes the VIP level given to OnShow to one description view's Init and another's InitNext.
 */
using UnityEngine;

namespace Torvaria
{
    public class VipInfoSlotView : BaseSceneUI
    {
        public VipDescView mVipDescView;
        public VipDescView mNextVipDescView;

        protected override void OnShow(object _param)
        {
			int vipLv = (int)_param;
			mVipDescView.Init(vipLv);
			mNextVipDescView.InitNext(vipLv);
        }

        /// <summary>
        /// Clears the current view's goods icons before hiding.
        /// </summary>
        public override void Hide()
        {
            mVipDescView.mVipGoodsInfoUI.ClearIcon();
            base.Hide();
        }
    }
}
