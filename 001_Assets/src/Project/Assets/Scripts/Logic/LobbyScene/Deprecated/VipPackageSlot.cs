/*
 * Draws one VIP package card and handles buying it. Init fills the reward icons, then the texts,
 * then the buy button state from the player's VIP data, and stores the package and its Once or
 * Week type for the buy flow. A purchase passes a crystal check, a confirmation popup and a server
 * request; the response updates the player's data before SetBtn redraws the button. A horizontal
 * swipe on the card is forwarded to the step method of the Once or Week panel, chosen by mType.
 */
using System;
using UnityEngine;
using Torvaria.ServerDataScheme;
using Fensanix;
using Torvaria.Net;
using static Torvaria.AttendUI;

namespace Torvaria
{
    public class VipPackageSlot : MonoBehaviour
    {
        #region Enum
        public enum VipPackageType
        {
            Once,
            Week
        }
        #endregion

        #region Field
        public UIGrid mItemGrid;
        public GameObject mReward;

        public UILabel mTitle;
        public UILabel mOriCrystal;
        public UILabel mCrystal;
        public UILabel mSalePercent;

        public UILabel mBtnCrsytal;

        public UILabel mOriLabel;
        public UILabel mSaleLabel;
        public UILabel mSalePercnetLabel;

        public UILabel mBuyCompleteLabel;
        public UILabel mBuyLabel;

        public UILabel mDesc;
        public UILabel mItemName;

        public GameObject mBtn;
        public GameObject mBtnLock;

        VipPackageType mType;
        VipOnceEvent.VipPackage mPackageInfo;

        int Move = 0;//0：无 1：右移 2：左移
        #endregion

        #region Unity
        private void OnDrag(Vector2 delta)
        {
            // A single drag event of more than 40 units sets the direction; smaller events leave
            // the earlier value in place.
            if (delta.x > 40f)
            {
                Move = 1;
            }
            else if (delta.x < -40f)
            {
                Move = 2;
            }
        }
        private void OnPress(bool isDown)
        {
            if (!isDown)
            {
                // Dragging left (2) brings in the next card, so it steps right; dragging right (1)
                // steps left.
                if (Move == 2)
                {
                    if (mType == VipPackageType.Once)
                        LobbySceneLogic.Inst.shopUpperObject.mSpecialEvent.mVipOnceEvent.OnClickRightVip();
                    else
                        LobbySceneLogic.Inst.shopUpperObject.mSpecialEvent.mVipWeekEvent.OnClickRightVip();
                }
                else if (Move == 1)
                {
                    if (mType == VipPackageType.Once)
                        LobbySceneLogic.Inst.shopUpperObject.mSpecialEvent.mVipOnceEvent.OnClickLeftVip();
                    else
                        LobbySceneLogic.Inst.shopUpperObject.mSpecialEvent.mVipWeekEvent.OnClickLeftVip();
                }
            }
            // The value is reset on every press and release, so a tap without a swipe does not
            // reuse an old direction.
            Move = 0;
        }
        #endregion

        #region Link    
        private void AddIcon(AttendUI.AttendRewardData _Data)
        {
            GameObject reward = Util.InstantiatePrefab(mReward, mItemGrid.transform);
            reward.GetComponent<AttendRewardSlot>().Init(_Data);
            reward.SetActive(true);
        }
        public void Init(VipOnceEvent.VipPackage _Package, VipPackageType _Type)
        {
            mType = _Type;
            mPackageInfo = _Package;
            // Items are added before gold, so the gold icon comes last and its name from SetReward
            // replaces any item name set by SetItem.
            SetItem(_Package);
            SetReward(_Package);
            SetLabel(_Package);
            SetBtn(_Package);
        }
        public void SetLabel(VipOnceEvent.VipPackage _Package)
        {
            string _sTitle = string.Empty;
            string _BtnTitle = string.Empty;

            // The title and description strings depend only on mType.
            if (mType == VipPackageType.Once)
                _sTitle = StringTable.Get("$$VipPackage");
            else
                _sTitle = StringTable.Get("$$VipWeekGoods");

            if (mType == VipPackageType.Once)
                _BtnTitle = StringTable.Get("$$VipPackageDesc");
            else
                _BtnTitle = StringTable.Get("$$VipWeekGoodsDesc");

            mTitle.text = "Vip" + _Package.mVipLevel.ToString() + " " + _sTitle;
            mOriCrystal.text = _Package.mOriCrystal.ToString();
            mCrystal.text = _Package.mCrystal.ToString();

            mBtnCrsytal.text = _Package.mCrystal.ToString();


            // The percent off is computed from the two prices: 700 of 1000 gives 0.7, then 70,
            // then 30%. The cast truncates, so 667 of 1000 gives 66.7, then 66, then 34%.
            int _percent = 100 - (int)(((float)_Package.mCrystal / (float)_Package.mOriCrystal) * 100);
            mSalePercent.text = _percent.ToString() + "%";

            mOriLabel.text = StringTable.Get("$$PrimeCost");
            mSaleLabel.text = StringTable.Get("$$SaleCost");
            mSalePercnetLabel.text = StringTable.Get("$$Discount");
            mBuyCompleteLabel.text = StringTable.Get("$$BuyComplete");         
            mBuyLabel.text = StringTable.Get("$$Purchase");

            mDesc.text = _BtnTitle;
        }
        private void SetReward(VipOnceEvent.VipPackage _Package)
        {
            if (_Package.mGold > 0)
            {
                AttendUI.AttendRewardData _data = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Gold, 0, _Package.mGold);
                AddIcon(_data);
                SetName(StringTable.Get("$$RewardGold"));
            }
        }
        private void SetItem(VipOnceEvent.VipPackage _Package)
        {
            foreach (NItem Item in _Package.mItems)
            {
                AttendUI.AttendRewardData _data = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Item, Item.item_no, Item.count);
                AddIcon(_data);

                // Names are looked up only when the card has a name label; each item overwrites
                // the one before, so the last item's name stays.
                if (mItemName != null)
                {
                    ANewGDR.AData _ItemTbl = GameDataRepository.Inst.GetItemTableData(Item.item_no);
                    string _sName = StringTable.GetItemText(Item.item_no, ItemTableKey.name_str, _ItemTbl);
                    SetName(_sName);
                }
            }
        }

        private void SetName(string _Name)
        {
            if (mItemName != null)
                mItemName.text = _Name;
        }

        private void SetBtn(VipOnceEvent.VipPackage _Package)
        {
            // The button and label are reset first because SetBtn also runs again after a
            // purchase.
            mBtn.SetActive(true);
            mBuyCompleteLabel.gameObject.SetActive(false); 
            // A card above the player's VIP level shows the lock and returns before its purchase
            // state is checked.
            if (_Package.mVipLevel > References._GamerData.mVip.mLv)
            {//Vip Lv check
                mBtnLock.SetActive(true);
                return;
            }
            else if (_Package.mVipLevel <= References._GamerData.mVip.mLv)
            {
                mBtnLock.SetActive(false);
            }

            if (mType == VipPackageType.Once)
            {
                // When the player's VIP data returns true for this level, the button and lock are
                // hidden and the completion label is shown.
                if (References._GamerData.mVip.BuyOncePackage(_Package.mVipLevel))
                {
                    mBtn.SetActive(false);
                    mBtnLock.SetActive(false);
                    mBuyCompleteLabel.gameObject.SetActive(true); 
                }
            }
            else if (mType == VipPackageType.Week)
            {
                if (References._GamerData.mVip.BuyWeekPackage(_Package.mVipLevel))
                {
                    mBtn.SetActive(false);
                    mBtnLock.SetActive(false);
                    mBuyCompleteLabel.gameObject.SetActive(true);
                }
            }
        }
        public void OnClickBuy()
        {
            // When CheckCrystal returns false, nothing else happens and no popup opens.
            if (!LobbySceneLogic.Inst.CheckCrystal(mPackageInfo.mCrystal))
                return;

            // The yes and no callbacks are registered before the popup is shown; Buy runs only on
            // confirm.
            References.Inst.sysMsgUI.SetFuncYes(Buy, null);
            References.Inst.sysMsgUI.SetFuncNo(BuyCancle, null);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$ShopItemBuy"), false);
        }
        private void Buy(params object[] _params)
        {
            if (mType == VipPackageType.Once)
            {
                // The card type picks both the request and its response handler.
                NetworkProcessor.Inst.Request(new Net.Request.VipEvent.Once(mPackageInfo.mVipLevel), OnResponseVipOnceEvent);
            }
            else
            {
                NetworkProcessor.Inst.Request(new Net.Request.VipEvent.Week(mPackageInfo.mVipLevel), OnResponseVipWeekEvent);
            }
        }
        private void BuyCancle(params object[] _params)
        {
        }

        private void OnResponseVipOnceEvent(Torvaria.Msg.ResultRequestServer _msg)
        {
            // On an error result the handler returns before touching the player data, so the
            // button stays as it was.
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
                return;
            Igaw.Retention(IgawString.Purchase_Vip_Limit_Package);
            // The server's current time is read from the "now" field by parsing its JSON text as a
            // double.
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            References._GamerData.Inven.AddItem(_msg);
            References._GamerData.SetPayment(_msg);
            // The VIP info is updated before SetBtn, so the redraw sees the new purchase and shows
            // the completion label.
            References._GamerData.mVip.SetInfo(_msg, true);
            LobbySceneLogic.Inst.UpdatePlayerInfo();
            SetBtn(mPackageInfo);
        }
        private void OnResponseVipWeekEvent(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
                return;
            Igaw.Retention(IgawString.Purchase_Vip_Week);
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            References._GamerData.Inven.AddItem(_msg);
            References._GamerData.SetPayment(_msg);
            References._GamerData.mVip.SetInfo(_msg, true);
            LobbySceneLogic.Inst.UpdatePlayerInfo();
            SetBtn(mPackageInfo);
        }
        #endregion
    }
}
