/*
 * Screen wrapper around ShopRandomUI. Show(type) opens the top menu with Hide as its close
 * callback and passes the shop type and window to ShopRandomUI.SetData. Refresh forwards to
 * ShopRandomUI.
 */
using UnityEngine;

namespace Torvaria
{
    public class GuildShopUI : BaseSceneUI
    {
        public UILabel mTitleLabel;
        public ShopRandomUI mShopRandomUI;

        void Start()
        {
            SetLabel();
        }

        public void Show(ShopRandomUI.ShopType _Type)
        {
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, base.Hide);


            this.mShopRandomUI.SetData(_Type, this.window, true);
        }


        protected override void OnShow(object _param)
        {
            
        }

        void SetPenal()
        {

        }

        void SetLabel()
        {

            mTitleLabel.text = StringTable.Get("$$MenuShop");
        }

        public void Refresh()
        {
            mShopRandomUI.Refresh();
        }

        /// <summary>
        /// Deletes the shop data before the base hide runs.
        /// </summary>
        public override void Hide()
        {
            mShopRandomUI.DeleteData();

            base.Hide();
        }
    }
}
