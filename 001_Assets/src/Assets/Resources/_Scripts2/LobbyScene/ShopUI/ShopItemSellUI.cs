/*
 * Shows a popup listing each sellable inventory item with the summed sell price, and sells the
 * whole list in one server request. On show it asks the inventory for sellable items and closes at
 * once when there are none. Otherwise it sizes the frame by item count, spawns one slot per item
 * and records a matching sell entry in mSellItem. The sell button sends that list. The reply
 * updates time, currency and inventory, then closes the popup, which also destroys the spawned
 * slots.
 */
using System.Collections.Generic;

using Fensanix;

using LitJson;

using UnityEngine;

namespace Torvaria
{
    public class ShopItemSellUI : BaseSceneUI
    {
        public UIGrid mItemGrid;
        public GameObject mItem;
        public UISprite mBox;
        public UISprite mBack;
        public GameObject mMoveObject;
        public UILabel mTotalGold;
        public UILabel mDescLabel;
        public UILabel mSellBtnLabel;
        public UILabel mTitle;

        /// <summary>
        /// Frame heights for lists of five or more items (Down) and for shorter lists (Ori). With 4
        /// items the box stays 382 and the back 153; with 5 they become 463 and 243.
        /// </summary>
        private int mBoxDownSize = 463;
        private int mBackDownSize = 243;
        private int mBoxOriSize = 382;
        private int mBackOriSize = 153;

        /// <summary>
        /// Local position of mMoveObject for short lists; lists of five or more move it to the
        /// origin instead.
        /// </summary>
        private Vector3 mMoveOriPos = new Vector3(0f, 90f, 0f);
        private Vector3 mMoveMovePos = new Vector3(0f, 0f, 0f);
        
        private System.Collections.Generic.List<ServerDataScheme.SellItem> mSellItem = new System.Collections.Generic.List<ServerDataScheme.SellItem>();
        
        void Start() 
        {
            SetLabel();
        }
        
        void ClearIcon()
        {
            foreach (Transform item in mItemGrid.transform)
            {
                GameObject.Destroy(item.gameObject);
            }
        }
        
        void AddIcon(int _TableId, int _Count)
        {
            GameObject obj = Util.InstantiatePrefab(mItem, mItemGrid.transform);
            ShopItemSlot slot = obj.GetComponent<ShopItemSlot>();
            slot.InitData(_TableId, _Count, false);
            obj.SetActive(true);
        }

        void SetLabel()
        {
            mDescLabel.text = StringTable.Get("$$SellDesc");
            mSellBtnLabel.text = StringTable.Get("$$Sell");
        }
        
        protected override void OnShow(object _param)
        {
            Inventory.Item[] items = References._GamerData.Inven.SellItem();

            if (items.Length <= 0)
            {
                Hide();
                return;
            }
            mTitle.text = StringTable.Get("$$Sell");

            // The short-list layout is restored first, so a popup reopened with fewer items does
            // not keep the tall layout.
            mBox.height = mBoxOriSize;
            mBack.height = mBackOriSize;
            mMoveObject.transform.localPosition = mMoveOriPos;

            if (items.Length >= 5)
            {
                mBox.height = mBoxDownSize;
                mBack.height = mBackDownSize;
                mMoveObject.transform.localPosition = mMoveMovePos;
            }

            int Point = 0;

            // Cleared before refilling so the sell request carries only the items listed this
            // time.
            mSellItem.Clear();

            foreach (var item in items)
            {
                AddIcon(item.tableID, item.stackCount);

                ServerDataScheme.SellItem tempItem = new ServerDataScheme.SellItem();
                tempItem.count = item.stackCount;
                tempItem.item_no = item.tableID;

                mSellItem.Add(tempItem);

                // The total is each per-unit sell value times its stack count: stacks of 3 at 10
                // and 2 at 5 give 30 + 10 = 40.
                Point += item.GetTableData().GetValueInt(ItemTableKey.sell) * item.stackCount;
            }

            mItemGrid.Reposition();
            mTotalGold.text = StringTable.Get("$$TotalPrice") + " : [FFCD12]" + Point;
        }

        public override void Hide()
        {
            // Slots are destroyed before the base hide, so the next OnShow does not add to the old
            // ones.
            ClearIcon();
            base.Hide();
        }
        
        public void OnClickSell()
        {
            ServerRequsetSellItem();
        }
        void ServerRequsetSellItem()
        {
            // Sends the entries collected by the last OnShow; the reply goes to
            // OnSellItemResponse.
            NetworkProcessor.Inst.Request(new Net.Request.Inventory.Sell(mSellItem)
                , new NetworkProcessor.DelegateOnResponse(OnSellItemResponse));
        }

        void OnSellItemResponse(Msg.ResultRequestServer _msg)
        {
            if (Net.Response.CheckErrorMsg(_msg.error,_msg.result) == false)
                return;

            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            References._GamerData.SetPayment(_msg);

            // Each returned item goes to the inventory. An entry with count 0 or less hides
            // through the base class without clearing slots, and the Hide call below then clears
            // the slots on every successful reply.
            Dictionary<string, ServerDataScheme.NItem> item = JsonMapper.ToObject<Dictionary<string, ServerDataScheme.NItem>>(_msg.data["items"].ToJson());

            foreach (KeyValuePair<string, ServerDataScheme.NItem> _item in item)
            {
                References._GamerData.Inven.AddItem(_item.Value);

                if(_item.Value.count <= 0)
                    base.Hide();
            }

            Hide();
            LobbySceneLogic.Inst.UpdatePlayerInfo();
        }
    }
}
