/*
 * Drives one purchasable entry in a shop list: it renders the item from a
 * ShopRandomUI.ShopItemData, checks that the player can pay, asks for confirmation and sends the
 * buy request for the entry's shop type. A reusable scroll view can fill the entry through
 * UpdateData, or a caller can fill it directly through SetData. After a successful purchase, the
 * reply updates the matching currency, the entry's remaining count, its sold-out mark and the
 * inventory. It then calls the data's mRefresh callback so the owning list can redraw.
 */
using UnityEngine;
using System.Collections.Generic;
using Fensanix;
using static Fensanix.ANewGDR;
using LitJson;

namespace Torvaria
{
    public class ShopRandomSlot : UIReuseScrollViewCell
    {
        public UISprite mPointSprite;
        public ShopItemSlot mItemSlot;
        public UILabel mName;
        public UILabel mPoint;
        public UILabel mCount;
        public UISprite mSoldOut;

        /// <summary>
        /// Balance for the entry's shop type. SetPanel caches it and OnClick compares it with the
        /// price; it is not re-read between the two.
        /// </summary>
        private int mShopPoint;
        
        private ShopRandomUI.ShopItemData mItem;

        public override void UpdateData(object CellData, int index)
        {
            mItem = CellData as ShopRandomUI.ShopItemData;
            SetData();
        }

        public void SoldOut(bool bSoldout)
        {
            mSoldOut.gameObject.SetActive(bSoldout);
        }

        public void SetData()
        {
            SetLabel();
            SetPanel();
        }

        public void SetData(ShopRandomUI.ShopItemData _Data)
        {
            mItem = _Data;

            SetLabel();
            SetPanel();
        }

        void SetPanel()
        {
            // Picks the price icon and the balance to compare by shop type. Normal and Vip both
            // read mGold. SoulStone only sets the icon and leaves mShopPoint as it was, which
            // OnClick does not use for that type.
            switch (mItem.mType)
            {
                case ShopRandomUI.ShopType.Guild:
                    mPointSprite.spriteName = "IconGold_GU";
                    mShopPoint = References._GamerData.myGuild.MyGuildShopPoint;
                    break;
                case ShopRandomUI.ShopType.PvP:
                    mPointSprite.spriteName = "IconGold_G";
                    mShopPoint = References._GamerData.pvpPoint;
                    break;
                case ShopRandomUI.ShopType.SuperiorPvP:
                    mPointSprite.spriteName = "IconGold_HG";
                    mShopPoint = References._GamerData.spvpPoint;
                    break;
                case ShopRandomUI.ShopType.Normal:
                    mPointSprite.spriteName = "IconGold";
                    mShopPoint = References._GamerData.mGold.mValue;
                    break;
                case ShopRandomUI.ShopType.Vip:
                    mPointSprite.spriteName = "IconCryolite";
                    mShopPoint = References._GamerData.mGold.mValue;
                    break;
                case ShopRandomUI.ShopType.SoulStone:
                    mPointSprite.spriteName = "Item_0037";
                    break;
            }

            AData itemData = mItem.GetItemTableData();
            mItemSlot.InitData(mItem.mID, mItem.mCount, false);
            mName.text = StringTable.GetItemText(mItem.mID, ItemTableKey.name_str, itemData);
            // An entry shows as sold out when its count is 0 or below. The shown price is
            // GetPoint, the per-unit price times that count, so a unit price of 20 with count 3
            // shows 60.
            SoldOut(mItem.mCount <= 0);
            mPoint.text = mItem.GetPoint().ToString();
        }

        public void OnClick()
        {
            // The Normal shop checks gold through LobbySceneLogic. SoulStone hands the entry and
            // this slot to the soul stone popup and never reaches the confirmation below. Every
            // other type compares the cached mShopPoint with the full price.
            if (mItem.mType == ShopRandomUI.ShopType.Normal)
            {
                if (!LobbySceneLogic.Inst.CheckGoldNoUI(mItem.GetPoint()))
                    return;
            }
            else if (mItem.mType == ShopRandomUI.ShopType.SoulStone)
            {
                LobbySceneLogic.Inst.shopUpperObject.mShopSoulStoneUI.Show(mItem, this);
                return;
            }
            else
            {
                if (mShopPoint < mItem.GetPoint())
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildMenuShopNoPoint"));
                    return;
                }
            }

            // Confirmation dialog: Yes sends the buy request and Cancel does nothing.
            References.Inst.sysMsgUI.SetFuncYes(new Util.BaseDelegateParams(Yes), null);
            References.Inst.sysMsgUI.SetFuncNo(new Util.BaseDelegateParams(Cancel), null);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$PurchaseConfirmation"), false);
        }

        void Yes(params object[] _params)
        {
            // Each type has its own buy request, carrying the slot number as a string and the item
            // id. SoulStone has no case here, and OnClick never confirms a SoulStone entry.
            switch (mItem.mType)
            {
                case ShopRandomUI.ShopType.Guild:
                    NetworkProcessor.Inst.Request(new Net.Request.Shop.GuildBuyItem(mItem.mSlot.ToString(),
                       mItem.mID), new NetworkProcessor.DelegateOnResponse(OnResponseAddItem));
                    break;
                case ShopRandomUI.ShopType.PvP:
                    NetworkProcessor.Inst.Request(new Net.Request.Shop.PvPBuyItem(mItem.mSlot.ToString(),
                       mItem.mID), new NetworkProcessor.DelegateOnResponse(OnResponseAddItem));
                    break;
                case ShopRandomUI.ShopType.SuperiorPvP:
                    NetworkProcessor.Inst.Request(new Net.Request.Shop.SPvPBuyItem(mItem.mSlot.ToString(),
                       mItem.mID), new NetworkProcessor.DelegateOnResponse(OnResponseAddItem));
                    break;
                case ShopRandomUI.ShopType.Normal:
                    NetworkProcessor.Inst.Request(new Net.Request.Shop.BuyItem(mItem.mSlot.ToString(),
                       mItem.mID), new NetworkProcessor.DelegateOnResponse(OnResponseAddItem));
                    break;
                case ShopRandomUI.ShopType.Vip:
                    NetworkProcessor.Inst.Request(new Net.Request.Shop.Vip.Buy(mItem.mSlot.ToString(),
                       mItem.mID), new NetworkProcessor.DelegateOnResponse(OnResponseAddItem));
                    break;
            }
        }

        /// <summary>
        /// Records a retention event only for Normal and Vip purchases.
        /// </summary>
        void SetLog(ShopRandomUI.ShopType _st)
        {
            switch (_st)
            {
                case ShopRandomUI.ShopType.Normal:
                    Igaw.Retention(IgawString.purchase_normal_random);
                    break;
                case ShopRandomUI.ShopType.Vip:
                    Igaw.Retention(IgawString.purchase_premium_random);
                    break;
            }
        }

        void OnResponseAddItem(Msg.ResultRequestServer _msg)
        {
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
                return;

            SetLog(mItem.mType);
            ReferencesSound.Inst.Play(GUIACType.snd_inventory_gold);

            string type = string.Empty;

            // Guild, PvP and SuperiorPvP balances come back as coin fields under data.user and are
            // written directly, while Normal and Vip go through SetPayment. The chosen key also
            // names the shop block under data.user that holds the updated stock.
            switch(mItem.mType)
            {
                case ShopRandomUI.ShopType.Guild:
                    type = "g_shop";
                    References._GamerData.myGuild.MyGuildShopPoint = int.Parse(_msg.data["user"]["g_coin"].ToString());
                    break;
                case ShopRandomUI.ShopType.PvP:
                    type = "l_shop";
                    References._GamerData.pvpPoint = int.Parse(_msg.data["user"]["l_coin"].ToString());
                    break;
                case ShopRandomUI.ShopType.SuperiorPvP:
                    type = "u_shop";
                    References._GamerData.spvpPoint = int.Parse(_msg.data["user"]["u_coin"].ToString());
                    break;
                case ShopRandomUI.ShopType.Normal:
                    type = "shop";
                    References._GamerData.SetPayment(_msg);
                    break;
                case ShopRandomUI.ShopType.Vip:
                    type = "v_shop";
                    References._GamerData.SetPayment(_msg);
                    break;
            }

            Dictionary<string, ServerDataScheme.ShopItem> item = JsonMapper.ToObject<Dictionary<string, ServerDataScheme.ShopItem>>(_msg.data["user"][type]["items"].ToJson());

            foreach (KeyValuePair<string, ServerDataScheme.ShopItem> _item in item)
            {
                // Stock keys are slot numbers as strings; only the entry whose key matches this
                // slot updates the local count and sold-out mark.
                if (mItem.mSlot == int.Parse(_item.Key))
                {
                    mItem.mCount = _item.Value.count;
                    SoldOut(_item.Value.count == 0);
                }
            }
            // Bought items arrive separately under data.items and are each added to the inventory.
            Dictionary<string, ServerDataScheme.NItem> itemDic = JsonMapper.ToObject<Dictionary<string, ServerDataScheme.NItem>>(_msg.data["items"].ToJson());
            foreach (KeyValuePair<string, ServerDataScheme.NItem> _item in itemDic)
            {
                References._GamerData.Inven.AddItem(_item.Value);
            }
            LobbySceneLogic.Inst.UpdatePlayerInfo();

            // When ShopRandomUI built the entry, this is its Refresh, which redraws every slot
            // from the shared list that holds this same data object.
            if (mItem.mRefresh != null)
                mItem.mRefresh();
        }

        void Cancel(params object[] _params)
        {

        }

        void SetLabel()
        {

        }
    }
}
