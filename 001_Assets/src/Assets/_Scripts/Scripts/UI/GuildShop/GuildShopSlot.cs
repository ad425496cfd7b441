/*
 * Shows one purchasable shop entry in a reusable scroll cell, for guild, PvP or superior PvP
 * shops. UpdateData takes the item, and SetPanel fills the currency sprite, icon, name, stock,
 * sold-out overlay and price. OnClick compares the price with the balance for that shop type
 * before asking for confirmation. Yes sends the matching purchase request, and the response
 * updates the balance, this slot's stock and the inventory, then refreshes the point shop.
 */
using UnityEngine;

namespace Torvaria
{
    public class GuildShopSlot : UIReuseScrollViewCell
    {
        public UISprite mPointSprite;
        public UISprite mIcon;
        public UILabel mName;
        public UILabel mPoint;
        public UILabel mCount;
        public UISprite mSoldOut;

        ShopRandomUI.ShopItemData mItem;

        public override void UpdateData(object CellData, int index)
        {
            // CellData must be a ShopItemData. Any other type makes mItem null, and SetPanel then
            // fails on mItem.mType.
            mItem = CellData as ShopRandomUI.ShopItemData;

            SetData();
        }

        void SoldOut(bool bSoldout)
        {
            mSoldOut.gameObject.SetActive(bSoldout);
        }

        public void SetData()
        {
            SetLabel();
            SetPanel();
        }

        void SetPanel()
        {
            // Types other than these three leave the sprite as it was, which matters because cells
            // are reused.
            switch(mItem.mType)
            {
                case ShopRandomUI.ShopType.Guild:
                    {
                        mPointSprite.spriteName = "guildshop";
                    }
                    break;

                case ShopRandomUI.ShopType.PvP:
                    {
                        mPointSprite.spriteName = "PvPShop";
                    }
                    break;

                case ShopRandomUI.ShopType.SuperiorPvP:
                    {
                        mPointSprite.spriteName = "SuperiorPvPShop";
                    }
                    break;
            }
                



            Fensanix.ANewGDR.AData table = mItem.GetItemTableData();
            mIcon.spriteName = table.GetValue(ItemTableKey.icon);
            mName.text = StringTable.GetItemText(mItem.mID, ItemTableKey.name_str, table);
            mCount.text = "x" + mItem.mCount.ToString();
            // The sold-out overlay shows at zero stock or below.
            SoldOut(mItem.mCount <= 0);

            mPoint.text = mItem.GetPoint().ToString();
        }

        /// <summary>
        /// The balance defaults to guild shop points and is replaced by the PvP or superior PvP
        /// balance for those types. A price of 300 against a balance of 250 shows the no-point
        /// message and stops.
        /// </summary>
        public void OnClick()
        {
            long havePoint = References._GamerData.myGuild.MyGuildShopPoint;
            if (mItem.mType == ShopRandomUI.ShopType.PvP)
                havePoint = References._GamerData.pvpPoint;
            else if (mItem.mType == ShopRandomUI.ShopType.SuperiorPvP)
                havePoint = References._GamerData.spvpPoint;

            if (havePoint < mItem.GetPoint())
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildMenuShopNoPoint"));
                return;
            }

            // The yes and no handlers are registered before the confirmation dialog is shown.
            References.Inst.sysMsgUI.SetFuncYes(Yes);
            References.Inst.sysMsgUI.SetFuncNo(Cancle);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$PurchaseConfirmation"), false);
        }

        /// <summary>
        /// Sends the slot number as a string together with the item ID. A type outside the three
        /// sends no request.
        /// </summary>
        void Yes(params object[] _params)
        {
            switch(mItem.mType)
            {
                case ShopRandomUI.ShopType.Guild:
                    {
                        NetworkProcessor.Inst.Request(
                            new Net.Request.Shop.GuildBuyItem(mItem.mSlot.ToString(), mItem.mID), OnResponseAddItem);
                    }
                    break;

                case ShopRandomUI.ShopType.PvP:
                    {
                        NetworkProcessor.Inst.Request(
                            new Net.Request.Shop.PvPBuyItem(mItem.mSlot.ToString(), mItem.mID), OnResponseAddItem);
                    }
                    break;

                case ShopRandomUI.ShopType.SuperiorPvP:
                    {
                        NetworkProcessor.Inst.Request(
                           new Net.Request.Shop.SPvPBuyItem(mItem.mSlot.ToString(), mItem.mID), OnResponseAddItem);
                    }
                    break;
            }            
        }

        /// <summary>
        /// key names the shop's sub-object under "user", and each case reads its own coin field
        /// from the same "user" object. int.Parse throws if a field is missing or not numeric.
        /// </summary>
        void OnResponseAddItem(Msg.ResultRequestServer _msg)
        {
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
                return;

            string key = string.Empty;
            switch (mItem.mType)
            {
                case ShopRandomUI.ShopType.Guild:
                    {
                        key = "g_shop";
                        References._GamerData.myGuild.MyGuildShopPoint = int.Parse(_msg.data["user"]["g_coin"].ToString());
                    }
                    break;

                case ShopRandomUI.ShopType.PvP:
                    {
                        key = "l_shop";
                        References._GamerData.pvpPoint = int.Parse(_msg.data["user"]["l_coin"].ToString());
                    }
                    break;

                case ShopRandomUI.ShopType.SuperiorPvP:
                    {
                        key = "u_shop";
                        References._GamerData.spvpPoint = int.Parse(_msg.data["user"]["u_coin"].ToString());
                    }
                    break;
            }
            
            // The shop's items are keyed by slot number as a string. Only the entry for this slot
            // updates the local stock, and it marks sold out at exactly 0.
            var itemInfo = LitJson.JsonMapper.ToObject<System.Collections.Generic.Dictionary<string, Torvaria.ServerDataScheme.ShopItem>>(_msg.data["user"][key]["items"].ToJson());
            

            foreach (var item in itemInfo)
            {
                if (mItem.mSlot == int.Parse(item.Key))
                {
                    mItem.mCount = item.Value.count;
                    SoldOut(item.Value.count == 0);
                }
            }

            // Granted items are added to the inventory before the point shop display is refreshed.
            var items = LitJson.JsonMapper.ToObject<System.Collections.Generic.Dictionary<string, Torvaria.ServerDataScheme.NItem>>(_msg.data["items"].ToJson());
            foreach (var item in items)
            {
                References._GamerData.Inven.AddItem(item.Value);
            }
            LobbySceneLogic.Inst.shopUpperObject.mPointShopUI.Refresh();
        }

        void Cancle(params object[] _params)
        {

        }

        void SetLabel()
        {

        }
    }
}
