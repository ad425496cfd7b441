/*
 * Draws one good in the special-goods shop and handles buying it. Init stores the slot index, the
 * price type and the price. A click checks the player's balance, asks for confirmation, and on yes
 * sends a Buy request for the slot index. The response updates inventory, payment, event state,
 * tickets, server time and achievements, then reopens the special-goods panel from the refreshed
 * event data.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using static Fensanix.ANewGDR;
using Torvaria.Msg;
using Torvaria.Net;
using Torvaria.Net.Request.Shop.EventShop;
using Torvaria.ServerDataScheme;

namespace Torvaria
{ 
    public class SpecialGoodsSlot : MonoBehaviour 
    {
        public AttendRewardSlot mGoods;
        public UISprite mBuyTypeSprite;
        public UILabel mName;
        public UILabel mBuyValue;
        public GameObject mSoldOut;

        /// <summary>
        /// Price currency code: 1 means crystal and 0 means gold, as handled in Init and
        /// OnClickSoldGoods.
        /// </summary>
        private int mBuyType;
        private int mBuyAmount;
        /// <summary>
        /// 0-based slot position, sent as the purchase target.
        /// </summary>
        private int mIndex;

        public void Init(int _Index, AttendUI.AttendRewardData _Data, int _BuyType, int _BuyValue,
                         bool _IsSoldOut)
        {
            mIndex = _Index;
            mGoods.InitReward(_Data.mType, 0, _Data.mItemId);
            mSoldOut.SetActive(_IsSoldOut);
            SetName(_Data);
            mBuyType = _BuyType;
            mBuyAmount = _BuyValue;

            // Price types other than 1 and 0 leave the sprite unchanged.
            switch(_BuyType)
            {
                case 1:
                    mBuyTypeSprite.spriteName = "IconCryolite";                    
                    break;

                case 0:
                    mBuyTypeSprite.spriteName = "IconGold";
                    break;
            }
            mBuyValue.text = _BuyValue.ToString();
            SetName(_Data);
        }

        void SetName(AttendUI.AttendRewardData _Data)
        {
            // Sets the name to the type's label plus the count; for the point and team-exp types
            // the label keeps its previous text.
            switch(_Data.mType)
            {
                case AttendRewardSlot.RewardType.Crystal:
                    mName.text = StringTable.Get("$$RewardCash") + " " + 
                                                           _Data.mCount.ToString();
                    break;

                case AttendRewardSlot.RewardType.Gold:
                    mName.text = StringTable.Get("$$RewardGold") + " " +
                                                           _Data.mCount.ToString();
                    break;

                case AttendRewardSlot.RewardType.Leaf:
                    mName.text = StringTable.Get("$$Ticket") + " " + 
                                                           _Data.mCount.ToString();
                    break;

                case AttendRewardSlot.RewardType.GuildShopPoint:                    
                    break;

                case AttendRewardSlot.RewardType.PvPShopPoint:
                    break;

                case AttendRewardSlot.RewardType.SPvPShopPoint:
                    break;

                case AttendRewardSlot.RewardType.TeamExp:
                    break;

                case AttendRewardSlot.RewardType.Item:
                    // Items take their name from the item table row for mItemId.
                    AData Base_Data = GameDataRepository.Inst.GetItemTableData(_Data.mItemId);
                    mName.text = StringTable.GetItemText(_Data.mItemId, ItemTableKey.name_str, 
                                                Base_Data) + " " + _Data.mCount.ToString();                    
                    break;
            }
        }

        public void OnClickSoldGoods()
        {
            // Stops before the dialog when the balance is too low; a price type other than 1 or 0
            // skips the check.
            switch(mBuyType)
            {
                case 1:
                    if (!LobbySceneLogic.Inst.CheckCrystal(mBuyAmount))
                        return;
                    break;

                case 0:
                    if (!LobbySceneLogic.Inst.CheckGold(mBuyAmount))
                        return;
                    break;
            }

            References.Inst.sysMsgUI.SetFuncYes(ClickYes, null);
            References.Inst.sysMsgUI.SetFuncNo(ClickCancle, null);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$PurchaseConfirmation"), false);
        }

        void ClickYes(params object[] _params)
        {
            // The server decides the outcome, and local state changes only in OnResponseReward.
            NetworkProcessor.Inst.Request(new Buy(mIndex), OnResponseReward);
        }

        void ClickCancle(params object[] _params)
        {
        }

        void OnResponseReward(ResultRequestServer _msg)
        {
            // On an error nothing is applied.
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
                return;

            var itemDatas = JsonMapper.ToObject<Dictionary<string, NItem>>(_msg.data["items"].ToJson());
            foreach (KeyValuePair<string, NItem> item in itemDatas)
            {
                References._GamerData.Inven.AddItem(item.Value);
            }

            References._GamerData.SetPayment(_msg);
            References._GamerData.mSpecialGoodsEvent.Set(JsonMapper.ToObject<EventShop>(_msg.data["user"]["e_shop"].ToJson()));

            // The ticket count and update time are read only when the response contains the ticket
            // key.
            if (_msg.data["user"].Keys.Contains("ticket"))
            {
                References._GamerData.GetTicket = int.Parse(_msg.data["user"]["ticket"]["count"].ToString());
                References._GamerData.ticketUTime = double.Parse(_msg.data["user"]["ticket"]["u_time"].ToString());
            }

            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            References._GamerData.SetAchievement(_msg.data["user"]);

            // Reopens the special-goods panel through the lobby's shop panel, which recomputes
            // TimeOut from the refreshed event.
            LobbySceneLogic.Inst.shopUpperObject.mSpecialEvent.mSpecialGoodsEvent.Show();

            LobbySceneLogic.Inst.UpdatePlayerInfo();
        }
    }
}
