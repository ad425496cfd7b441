/*
 * Shows the special-goods shop panel, either with one slot per configured good or with every slot
 * hidden once the event has ended. The ended state lives in TimeOut, which compares
 * mSpecialGoodsEvent.mEndTime with nowTime, and OnShow picks the drawing path from it.
 * OnResponseInfo takes the server's event-shop data, updates the stored event and reopens the
 * panel.
 */
using UnityEngine;
using LitJson;
using Fensanix;
using static Fensanix.ANewGDR;
using Torvaria.Msg;
using Torvaria.Net;
using Torvaria.Net.Request.Shop.EventShop;
using Torvaria.ServerDataScheme;

namespace Torvaria
{
    public class SpecialGoodsEvent : BaseSceneUI 
    {
        public GameObject mNewObj;
        public SpecialGoodsSlot[] mSlots;

        /// <summary>
        /// True once the event end time has passed or the server has reported a timeout; it decides
        /// which drawing path OnShow takes.
        /// </summary>
        private bool TimeOut;

        void Start()
        {
        }

        /// <summary>
        /// Recomputes TimeOut before opening, so the end time is checked anew each time the panel
        /// opens.
        /// </summary>
        public void Show()
        {
            SetTimeOut();
            Show(null);
        }

        protected override void OnShow(object _param)
        {
            if (!TimeOut)
            {
                SetGoods();
            }
            else
            {
                SetItemOutGoods();
            }
        }

        private void SetTimeOut()
        {
            TimeOut = References._GamerData.mSpecialGoodsEvent.mEndTime < References._GamerData.nowTime;
        }

        private void OnResponseInfo(ResultRequestServer _msg)
        {
            // On failure only the timeout result changes state, redrawing the panel on the
            // hidden-slots path; other errors leave it as it is.
            if(Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
            {
                //실패처리 시간 초과
                if(_msg.result == Define.ServerResult.ERR_FAILED_ALREADY_TIMEOUT)
                {
                    TimeOut = true;
                    Show(null);
                }

                return;    
            }

            References._GamerData.mServerEnter.SpecialGoodsEvent = true;

            // Replaces the stored event with the user's e_shop JSON, then recomputes TimeOut from
            // the new end time.
            References._GamerData.mSpecialGoodsEvent.Set(JsonMapper.ToObject<EventShop>(_msg.data["user"]["e_shop"].ToJson()));

            SetTimeOut();

            Show(null);
        }

        private void SetGoods()
        {
            // Fills slots 0 to slot_count - 1 from the event's table row, so mSlots must hold at
            // least slot_count entries. Table keys use the 1-based slot number: slot 0 reads the
            // keys for number 1.
            AData Table_Data = 
                GameDataRepository.Inst.GetEventShopTableData(References._GamerData.mSpecialGoodsEvent.mId);

            for(int i = 0; i < EventShopTableKey.slot_count; ++i)
            {
                AttendUI.AttendRewardData GoodsData = GetGoodsData(i + 1, Table_Data);
                int nBuyType = Table_Data.GetValueInt(EventShopTableKey.slot + (i + 1).ToString() + 
                                                      "_" + EventShopTableKey.buy_type);
                int nBuyValue= Table_Data.GetValueInt(EventShopTableKey.slot + (i + 1).ToString() +
                                                      "_" + EventShopTableKey.buy_value);
                bool Is_SoldOut = false;
                // Only the first three slots have a sold-out flag, so any later slot is never
                // shown as sold out.
                if (i == 0)
                    Is_SoldOut = References._GamerData.mSpecialGoodsEvent.IsFristEnter;
                else if (i == 1)
                    Is_SoldOut = References._GamerData.mSpecialGoodsEvent.IsSecondEnter;

                else if (i == 2)
                    Is_SoldOut = References._GamerData.mSpecialGoodsEvent.IsThirdEnter;

                mSlots[i].Init(i, GoodsData, nBuyType, nBuyValue, Is_SoldOut);
            }
        }

        private void SetItemOutGoods()
        {
            for(int i = 0; i < EventShopTableKey.slot_count; ++i)
            {
                mSlots[i].gameObject.SetActive(false);
            }
        }

        private AttendUI.AttendRewardData GetGoodsData(int _Index, AData _Td)
        {
            // Builds a slot's reward from its type, id and value columns. Types 0, 1 and 2 map to
            // gold, crystal and leaf, types 3 and 4 both map to item, and any other number falls
            // back to gold.
            int nRewardType = _Td.GetValueInt(EventShopTableKey.slot + _Index.ToString() + "_" + EventShopTableKey.type);
            AttendRewardSlot.RewardType nRewardEnumType = AttendRewardSlot.RewardType.Gold;
            switch(nRewardType)
            {
                case 0:
                    nRewardEnumType = AttendRewardSlot.RewardType.Gold;
                    break;

                case 1:
                    nRewardEnumType = AttendRewardSlot.RewardType.Crystal;
                    break;

                case 2:
                    nRewardEnumType = AttendRewardSlot.RewardType.Leaf;
                    break;

                case 3:
                    nRewardEnumType = AttendRewardSlot.RewardType.Item;
                    break;
                case 4:
                    nRewardEnumType = AttendRewardSlot.RewardType.Item;
                    break;
            }
            int nItemIndex = _Td.GetValueInt(EventShopTableKey.slot + _Index.ToString() + "_" + EventShopTableKey.id);
            int nValue= _Td.GetValueInt(EventShopTableKey.slot + _Index.ToString() + "_" + EventShopTableKey.value);

            AttendUI.AttendRewardData Value = new AttendUI.AttendRewardData(nRewardEnumType, nItemIndex, nValue);
            return Value;
        }

        public override void Hide()
        {
            base.Hide();
        }

    }
}
