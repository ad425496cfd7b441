/*
 * Runs the restocking shop panel for six shop types: it requests the current stock, stores it in
 * the shared player data, spawns or reuses a ShopRandomSlot per entry and counts down to the next
 * restock. SetData(type, window, random) starts a load. OnShopResponse parses refresh usage,
 * builds the item list, computes the remaining time and redraws through SetPenal. The refresh
 * button checks the cost and the VIP reset limit, confirms, sends a reset request and feeds its
 * reply back through OnShopResponse. Hide and DeleteData stop the countdown and destroy the slots.
 */
using System.Collections;

using Fensanix;
using static Fensanix.ANewGDR;

using UnityEngine;

namespace Torvaria
{
    public class ShopRandomUI : MonoBehaviour
    {
        /// <summary>
        /// Every switch in this file branches on this type to pick the request, JSON keys, currency
        /// and price column.
        /// </summary>
        public enum ShopType { Guild, PvP, SuperiorPvP, Normal, Vip, SoulStone }

        public GameObject mNewObj;
        public GameObject mShopSlot;

        public UIGrid mShopGrid;
        public UIScrollView mShopView;

        public UISprite mPointSprite;
        public UILabel mMyShopPoint;

        public GameObject mRefreshBtn;

        public UILabel mRefreshLabel;
        public UILabel mRefreshBtnLabel;

        /// <summary>
        /// Slots in grid order. AddData and ClearIcon keep them in step with the grid children, and
        /// SetShop reuses them by index.
        /// </summary>
        System.Collections.Generic.List<ShopRandomSlot> mSlots = new System.Collections.Generic.List<ShopRandomSlot>();

        /// <summary>
        /// Window that a reply activates. It is null after DeleteData, in which case replies only
        /// redraw the list.
        /// </summary>
        GameObject mWindow;
        /// <summary>
        /// Seconds until restock, set from the server reply and counted down by the coroutine.
        /// </summary>
        int mRefreshTime;
        ShopType mType;

        /// <summary>
        /// A loaded reply starts the countdown only when this is true.
        /// </summary>
        bool IsRandomShop;

        /// <summary>
        /// Handle of the running countdown, kept so StopCoroutine can end that exact instance.
        /// </summary>
        IEnumerator mRemainTimeRoutine;
        
        void ClearIcon()
        {
            foreach (Transform item in mShopGrid.transform)
            {
                GameObject.Destroy(item.gameObject);
            }

            // Also empties mSlots, so the next SetShop builds the slots from zero.
            mSlots.Clear();
        }
        
        public void AddData(ShopItemData _Item)
        {
            GameObject obj = Util.InstantiatePrefab(mShopSlot, mShopGrid.transform);
            obj.GetComponent<ShopRandomSlot>().SetData(_Item);
            obj.SetActive(true);
            mSlots.Add(obj.GetComponent<ShopRandomSlot>());
        }

        /// <summary>
        /// Loads a shop: it stores the type and window, then SetShop(type) sends the list request
        /// whose reply lands in OnShopResponse.
        /// </summary>
        public void SetData(ShopType _Type, GameObject _Window, bool _IsRandomShop)
        {
            mType = _Type;
            mWindow = _Window;
            IsRandomShop = _IsRandomShop;

            SetShop(mType);
        }

        /// <summary>
        /// Changes only the type; nothing is requested or redrawn.
        /// </summary>
        public void SetData(ShopType _Type)
        {
            mType = _Type;
        }

        /// <summary>
        /// All six replies go to OnShopResponse, which reads mType rather than this argument, so
        /// mType must already match.
        /// </summary>
        public void SetShop(ShopType _Type)
        {
            switch (_Type)
            {
                case ShopType.Guild:
                    NetworkProcessor.Inst.Request(new Net.Request.Shop.GuildItemList(), new NetworkProcessor.DelegateOnResponse(OnShopResponse));
                    break;
                case ShopType.PvP:
                    NetworkProcessor.Inst.Request(new Net.Request.Shop.PvPItemList(), new NetworkProcessor.DelegateOnResponse(OnShopResponse));
                    break;
                case ShopType.SuperiorPvP:
                    NetworkProcessor.Inst.Request(new Net.Request.Shop.SPvPItemList(), new NetworkProcessor.DelegateOnResponse(OnShopResponse));
                    break;
                case ShopType.Normal:
                    NetworkProcessor.Inst.Request(new Net.Request.Shop.ItemList(), new NetworkProcessor.DelegateOnResponse(OnShopResponse));
                    break;
                case ShopType.Vip:
                    NetworkProcessor.Inst.Request(new Net.Request.Shop.Vip.Info(), new NetworkProcessor.DelegateOnResponse(OnShopResponse));
                    break;
                case ShopType.SoulStone:
                    NetworkProcessor.Inst.Request(new Net.Request.Shop.SoulStone.Info(), new NetworkProcessor.DelegateOnResponse(OnShopResponse));
                    break;
            }
        }

        /// <summary>
        /// Callback handed to each ShopItemData; redraws from held data without a new request.
        /// </summary>
        public void Refresh()
        {
            SetPenal();
        }

        /// <summary>
        /// Redraws from data already held: the balance label, the slots from the shared item list
        /// and the refresh button text. No request is sent.
        /// </summary>
        void SetPenal()
        {
            SetPotnt();
            SetShop();

            mRefreshBtnLabel.text = StringTable.Get("$$Refresh");
        }
        
        /// <summary>
        /// The balance label is set only for Guild, PvP and SuperiorPvP; other types leave it
        /// unchanged. Each call also asks the sell popup to show, and that popup's OnShow hides it
        /// again when nothing is sellable.
        /// </summary>
        void SetPotnt()
        {
            if (mPointSprite != null)
            {
                switch (mType)
                {
                    case ShopType.Guild:
                        mPointSprite.spriteName = "IconGold_GU";
                        mMyShopPoint.text = References._GamerData.myGuild.MyGuildShopPoint.ToString();
                        break;
                    case ShopType.PvP:
                        mPointSprite.spriteName = "IconGold_G";
                        mMyShopPoint.text = References._GamerData.pvpPoint.ToString();
                        break;
                    case ShopType.SuperiorPvP:
                        mPointSprite.spriteName = "IconGold_HG";
                        mMyShopPoint.text = References._GamerData.spvpPoint.ToString();
                        break;
                }
            }

            LobbySceneLogic.Inst.shopUpperObject.mShopItemSellUI.Show(null);
        }

        void OnShopResponse(Msg.ResultRequestServer _msg)
        {
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
            {
                // A guild-not-joined result also resets the local guild number and closes the top
                // menu UI. Every failure returns before any shop state changes.
                if (_msg.result == Define.ServerResult.ERR_FAILED_GUILD_NOT_JOIN)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildError_AlreadyOut"));
                    References._GamerData.myGuild.mNum = 0;
                    LobbySceneLogic.Inst.topMenuUpperObject.AllHideUI();
                }
                
                return;
            }

            string type = string.Empty;
            // Server time is applied first because the checks below compare nowTime with the
            // expiry times.
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            // For each type, the block under data.user is picked by key, and its vip.v_count
            // becomes the local refresh count. When nowTime has reached vip.e_time the count
            // resets to 0, so an expired period shows no refreshes used.
            switch (mType)
            {
                case ShopType.Guild:
                    type = "g_shop";
                    References._GamerData.mRefreshCount.mGuildShopRefresh = int.Parse(_msg.data["user"][type]["vip"]["v_count"].ToString());

                    if (References._GamerData.nowTime >= int.Parse(_msg.data["user"][type]["vip"]["e_time"].ToString()))
                        References._GamerData.mRefreshCount.mGuildShopRefresh = 0;
                    break;
                case ShopType.PvP:
                    type = "l_shop";
                    References._GamerData.mRefreshCount.mPvPShopRefresh = int.Parse(_msg.data["user"][type]["vip"]["v_count"].ToString());

                    if (References._GamerData.nowTime >= int.Parse(_msg.data["user"][type]["vip"]["e_time"].ToString()))
                        References._GamerData.mRefreshCount.mPvPShopRefresh = 0;
                    break;
                case ShopType.SuperiorPvP:
                    type = "u_shop";
                    References._GamerData.mRefreshCount.mSPvPShopRefresh = int.Parse(_msg.data["user"][type]["vip"]["v_count"].ToString());

                    if (References._GamerData.nowTime >= int.Parse(_msg.data["user"][type]["vip"]["e_time"].ToString()))
                        References._GamerData.mRefreshCount.mSPvPShopRefresh = 0;
                    break;
                case ShopType.Normal:
                    type = "p_shop";
                    References._GamerData.mRefreshCount.mShopRefesh = int.Parse(_msg.data["user"][type]["vip"]["v_count"].ToString());

                    if (References._GamerData.nowTime >= int.Parse(_msg.data["user"][type]["vip"]["e_time"].ToString()))
                        References._GamerData.mRefreshCount.mShopRefesh = 0;
                    break;
                case ShopType.Vip:
                    type = "v_shop";
                    References._GamerData.mRefreshCount.mVipShopRefresh = int.Parse(_msg.data["user"][type]["vip"]["v_count"].ToString());

                    if (References._GamerData.nowTime >= int.Parse(_msg.data["user"][type]["vip"]["e_time"].ToString()))
                        References._GamerData.mRefreshCount.mVipShopRefresh = 0;
                    break;
                case ShopType.SoulStone:
                    type = "shop_s";
                    References._GamerData.mRefreshCount.mSoulStoneShopRefresh = int.Parse(_msg.data["user"][type]["vip"]["v_count"].ToString());

                    if (References._GamerData.nowTime >= int.Parse(_msg.data["user"][type]["vip"]["e_time"].ToString()))
                        References._GamerData.mRefreshCount.mSoulStoneShopRefresh = 0;
                    break;
            }

            // The stock replaces mGuildShopItems for every shop type. Each entry keeps its slot
            // number from the JSON key and gets Refresh as its callback, which lets a purchase in
            // one slot redraw the whole list.
            System.Collections.Generic.Dictionary<string, ServerDataScheme.ShopItem> item = LitJson.JsonMapper.ToObject<System.Collections.Generic.Dictionary<string, ServerDataScheme.ShopItem>>(_msg.data["user"][type]["items"].ToJson());
            
            References._GamerData.mGuildShopItems = new System.Collections.Generic.List<ShopItemData>();
            foreach (System.Collections.Generic.KeyValuePair<string, ServerDataScheme.ShopItem> _item in item)
            {
                ShopItemData shopItem = new ShopItemData(int.Parse(_item.Key), _item.Value.item_no, _item.Value.count, mType, Refresh);
                References._GamerData.mGuildShopItems.Add(shopItem);
            }
            
            // Remaining time is the block's e_time minus now: with now 1000 and e_time 4600 the
            // countdown starts at 3600. It is also stored in shopRandomTime.
            int curTime = int.Parse(_msg.data["now"].ToJson());
            int expTime = int.Parse(_msg.data["user"][type]["e_time"].ToJson());

            mRefreshTime = expTime - curTime;

            References._GamerData.shopRandomTime = mRefreshTime;
            RefreshRemainTime(mRefreshTime);

            // Only a window set through SetData is shown, and the countdown runs only for random
            // shops. The list view is shown and redrawn either way.
            if (mWindow != null)
            {
                mWindow.SetActive(true);

                if (IsRandomShop)
                {
                    StartRemainTimeRoutine();
                }
            }
            mShopView.gameObject.SetActive(true);
            SetPenal();
        }

        /// <summary>
        /// While mSlots has fewer slots than there are items, each item is appended as a new slot;
        /// once the counts match, later items overwrite slots by index. From an empty list, 6 items
        /// make 6 new slots, and a second call with 6 items overwrites all 6. Slots beyond the item
        /// count keep their old data.
        /// </summary>
        public void SetShop()
        {
            int Index = 0;

            foreach (ShopItemData item in References._GamerData.mGuildShopItems)
            {
                if (mSlots.Count < References._GamerData.mGuildShopItems.Count)
                    AddData(item);
                else
                {
                    mSlots[Index].SetData(item);
                }
                Index++;
            }
            mShopGrid.Reposition();
        }

        /// <summary>
        /// Ticks once per second while the coroutine runs: it decrements the time, updates the
        /// label, and when the time reaches 0 or below adds 3600. From 1, the label shows 0 and the
        /// next tick shows 3599.
        /// </summary>
        IEnumerator RefreshReaminTime()
        {
            while (true)
            {
                yield return new WaitForSeconds(1f);
                mRefreshTime--;
                RefreshRemainTime(mRefreshTime);

                if (mRefreshTime <= 0)
                    mRefreshTime += 3600;
            }
        }

        void RefreshRemainTime(int remainTime)
        {
            mRefreshLabel.text = StringTable.Get("$$ShopRefreshText") + " : " + References.GetTime(remainTime);
        }

        void StartRemainTimeRoutine()
        {
            // Stopping first keeps a single countdown running when this is called again.
            StopRemainTimeRoutine();
            mRemainTimeRoutine = RefreshReaminTime();
            StartCoroutine(mRemainTimeRoutine);
        }

        void StopRemainTimeRoutine()
        {
            if (mRemainTimeRoutine != null)
            {
                StopCoroutine(mRemainTimeRoutine);
                mRemainTimeRoutine = null;
            }
        }

        public void StartTime()
        {
            StartRemainTimeRoutine();
        }

        /// <summary>
        /// DeleteData drops the window, destroys the slots and stops the countdown. Only the Normal
        /// shop hides its refresh button here.
        /// </summary>
        public void Hide()
        {
            DeleteData();

            if (mType == ShopType.Normal)
                SetActiveRefresh(false);

            mRefreshLabel.text = string.Empty;

            ClearIcon();
            mShopView.gameObject.SetActive(false);
        }

        public void DeleteData()
        {
            mWindow = null;
            ClearIcon();
            StopRemainTimeRoutine();
        }

        /// <summary>
        /// Passes the reset cost id, current balance, refreshes already used and the currency
        /// label. Guild, PvP and SuperiorPvP pay in their own points and the other three in
        /// crystals; Normal, Vip and SoulStone share the shopReset cost id.
        /// </summary>
        public void OnClickRefresh()
        {
            switch (mType)
            {
                case ShopType.Guild:
                    RefreshShop(RefillCostTable.typeId.guildShopRest, References._GamerData.myGuild.MyGuildShopPoint, References._GamerData.mRefreshCount.mGuildShopRefresh, StringTable.Get("$$Point_Use"));
                    break;
                case ShopType.PvP:
                    RefreshShop(RefillCostTable.typeId.pvpShopRest, References._GamerData.pvpPoint, References._GamerData.mRefreshCount.mPvPShopRefresh, StringTable.Get("$$Point_Use"));
                    break;
                case ShopType.SuperiorPvP:
                    RefreshShop(RefillCostTable.typeId.spvpReset, References._GamerData.spvpPoint, References._GamerData.mRefreshCount.mSPvPShopRefresh, StringTable.Get("$$Point_Use"));
                    break;
                case ShopType.Normal:
                    RefreshShop(RefillCostTable.typeId.shopReset, References._GamerData.mCrystal.mValue, References._GamerData.mRefreshCount.mShopRefesh, StringTable.Get("$$Crystal_Use"));
                    break;
                case ShopType.Vip:
                    RefreshShop(RefillCostTable.typeId.shopReset, References._GamerData.mCrystal.mValue, References._GamerData.mRefreshCount.mVipShopRefresh, StringTable.Get("$$Crystal_Use"));
                    break;
                case ShopType.SoulStone:
                    RefreshShop(RefillCostTable.typeId.shopReset, References._GamerData.mCrystal.mValue, References._GamerData.mRefreshCount.mSoulStoneShopRefresh, StringTable.Get("$$Crystal_Use"));
                    break;
            }
        }

        void RefreshShop(RefillCostTable.typeId _ID, int _Point, int _RefreshCount, string _PointType)
        {
            int[] shopData = null;
            // The cost row is looked up by how many refreshes were used; element 0 is the price
            // compared with the balance and shown in messages.
            shopData = RefillCostTable.GetRefillCostTableData(_ID, _RefreshCount);
            
            if (_Point < shopData[0])
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("NoPoint") + " (" + shopData[0].ToString() + " " + _PointType + ")");
                return;
            }

            int _maxCount = 0;

            // The reset limit comes from the VIP reset counts for the shop type.
            switch (mType)
            {
                case ShopType.Guild:
                    _maxCount = References._GamerData.mVip.mResetCount.mGuildShop;
                    break;
                case ShopType.PvP:
                    _maxCount = References._GamerData.mVip.mResetCount.mPvPShop;
                    break;
                case ShopType.SuperiorPvP:
                    _maxCount = References._GamerData.mVip.mResetCount.mSuperiorPvPShop;
                    break;
                case ShopType.Normal:
                    _maxCount = References._GamerData.mVip.mResetCount.mNormalShop;
                    break;
                case ShopType.Vip:
                    _maxCount = References._GamerData.mVip.mResetCount.mVipshop;
                    break;
                case ShopType.SoulStone:
                    _maxCount = References._GamerData.mVip.mResetCount.mSoulStoneShop;
                    break;
            }
            
            // When used refreshes reach the limit, a message shows used/limit and nothing is sent.
            if (_RefreshCount >= _maxCount)
            {
                LobbySceneLogic.Inst.ShowCheckCountMsg(StringTable.Get("$$NoReset") + " (" + _RefreshCount.ToString() + "/" + _maxCount.ToString() + ")");
                return;
            }

            References.Inst.sysMsgUI.SetFuncYes(new Util.BaseDelegateParams(SetRandomList), null);
            References.Inst.sysMsgUI.SetFuncNo(new Util.BaseDelegateParams(Cancel), null);

            // The confirmation shows remaining refreshes over the limit: with a limit of 5 and 2
            // used it reads (3/5).
            int Difference = _maxCount - _RefreshCount;
            string Count = "(" + Difference.ToString() + "/" + _maxCount.ToString() + ")";
            References.Inst.sysMsgUI.Show(StringTable.Get("$$ResetQuestion") + " \n(" + shopData[0].ToString() + " " + _PointType + ") " + Count, false);
        }

        /// <summary>
        /// Runs on Yes and sends the reset request for the current type.
        /// </summary>
        void SetRandomList(params object[] _params)
        {
            switch (mType)
            {
                case ShopType.Guild:
                    NetworkProcessor.Inst.Request(new Net.Request.Shop.RefreshGuildItemList(), new NetworkProcessor.DelegateOnResponse(OnRandomRefreshResponse));
                    break;
                case ShopType.PvP:
                    NetworkProcessor.Inst.Request(new Net.Request.Shop.RefreshPvPItemList(), new NetworkProcessor.DelegateOnResponse(OnRandomRefreshResponse));
                    break;
                case ShopType.SuperiorPvP:
                    NetworkProcessor.Inst.Request(new Net.Request.Shop.RefreshSPvPItemList(), new NetworkProcessor.DelegateOnResponse(OnRandomRefreshResponse));
                    break;
                case ShopType.Normal:
                    NetworkProcessor.Inst.Request(new Net.Request.Shop.RefreshItemList(), new NetworkProcessor.DelegateOnResponse(OnRandomRefreshResponse));
                    break;
                case ShopType.Vip:
                    NetworkProcessor.Inst.Request(new Net.Request.Shop.Vip.RefreshItemList(), new NetworkProcessor.DelegateOnResponse(OnRandomRefreshResponse));
                    break;
                case ShopType.SoulStone:
                    NetworkProcessor.Inst.Request(new Net.Request.Shop.SoulStone.RefreshItemList(), new NetworkProcessor.DelegateOnResponse(OnRandomRefreshResponse));
                    break;
            }
        }

        /// <summary>
        /// Writes the charged currency first, then hands the same message to OnShopResponse. A
        /// reset reply is therefore parsed like a list reply and needs data.now and the shop block
        /// under data.user.
        /// </summary>
        void OnRandomRefreshResponse(Msg.ResultRequestServer _msg)
        {
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
                return;

            switch (mType)
            {
                case ShopType.Guild:
                    References._GamerData.myGuild.MyGuildShopPoint = int.Parse(_msg.data["user"]["g_coin"].ToString());
                    break;
                case ShopType.PvP:
                    References._GamerData.pvpPoint = int.Parse(_msg.data["user"]["l_coin"].ToString());
                    break;
                case ShopType.SuperiorPvP:
                    References._GamerData.spvpPoint = int.Parse(_msg.data["user"]["u_coin"].ToString());
                    break;
                case ShopType.Normal:
                    References._GamerData.SetPayment(_msg);
                    break;
                case ShopType.Vip:
                    References._GamerData.SetPayment(_msg);
                    break;
                case ShopType.SoulStone:
                    References._GamerData.SetPayment(_msg);
                    break;
            }

            OnShopResponse(_msg);
            LobbySceneLogic.Inst.UpdatePlayerInfo();
        }

        public void Cancel(params object[] _params)
        {

        }

        public void SetActiveRefresh(bool _Active)
        {
            if (mRefreshBtn != null)
            {
                mRefreshBtn.SetActive(_Active);
            }
        }

        /// <summary>
        /// One shop entry: the server slot number, item id, remaining count, shop type, and the
        /// callback run after a purchase.
        /// </summary>
        public class ShopItemData
        {
            public delegate void Refresh();
            public int mSlot, mID, mCount;
            public ShopType mType;
            public Refresh mRefresh;

            public ShopItemData() { }
            public ShopItemData(int _Slot, int _ID, int _Count, ShopType _Type, Refresh _Function)
            {
                mSlot = _Slot;
                mID = _ID;
                mCount = _Count;
                mType = _Type;
                mRefresh = _Function;
            }

            /// <summary>
            /// Price of the whole remaining count: the per-unit value from the item table column
            /// for the type, times mCount. A missing item row gives 0. SoulStone reads the exchange
            /// cost table instead and uses 5 per unit when that row is missing, so count 2 gives
            /// 10.
            /// </summary>
            public int GetPoint()
            {
                AData tableData = GetItemTableData();

                if (tableData == null)
                    return 0;

                switch (mType)
                {
                    case ShopType.Guild:
                        return tableData.GetValueInt(ItemTableKey.Guild_Shop_Point) * mCount;
                    case ShopType.PvP:
                        return tableData.GetValueInt(ItemTableKey.pvp) * mCount;
                    case ShopType.SuperiorPvP:
                        return tableData.GetValueInt(ItemTableKey.pvp2) * mCount;
                    case ShopType.Normal:
                        return tableData.GetValueInt(ItemTableKey.buy) * mCount;
                    case ShopType.Vip:
                        return tableData.GetValueInt(ItemTableKey.cash) * mCount;
                    case ShopType.SoulStone:
                        AData data = GameDataRepository.Inst.GetCostTableData(CostTable.ID.soulstone_exchange);

                        if (data == null)
                        {
                            return 5 * mCount;
                        }

                        int CostID = data.GetValueInt(CostTableKey.value);
                        return CostID * mCount;
                    default:
                        return 0;
                }
            }

            public AData GetItemTableData()
            {
                return GameDataRepository.Inst.GetItemTableData(mID);
            }

            /// <summary>
            /// Joins the item id and the count with Define.String.ArraySep: id 1001 and count 3
            /// give 1001, the separator, then 3.
            /// </summary>
            public string GetNetworkData()
            {
                string type = string.Empty;

                type = mID + Define.String.ArraySep + mCount.ToString();
                return type;
            }
        }
    }
}
