/*
 * Lobby bag screen. Opening it runs InitTabs, then SetTab, then Refresh. Refresh reads the live
 * Inventory dictionary through References._GamerData.Inven, keeps the positive, table-backed items
 * of the current tab, sorts them by table number and refills the reusable grid. Clicking a slot
 * stores it as the selection and fills the info panel from the item table and the inventory count.
 * Refresh closes that panel once the selected item runs out.
 */
using UnityEngine;
using System.Collections.Generic;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    //가방.. 가진 아이템(GamerData.Inven)을 탭(전체/장비/재료/수호석)별로 ItemSlot 그리드에 보여주고, 누른 아이템의 정보를 띄운다.
    public class InventoryUI : BaseSceneUI
    {
        public enum InventoryTab
        {
            Item = 0,       //전체
            Equipment,      //장비, 장비 조각, 영웅 장비
            Material,       //강화/승급 재료, 경험치 물약
            SoulStone,      //수호석
        }

        public UIReuseGrid      mItemGrid;
        public UIReuseScrollView mItemView;
        public UITabSlot[]      mTabs;
        public UILabel          mTitle;
        public UILabel          mItemCount;     //아이템 종류 수
        public GameObject       mEmpty;         //빈 가방

        //누른 아이템 정보
        public GameObject       mInfoObj;
        public UILabel          mInfoName;
        public UILabel          mInfoDesc;
        public UILabel          mInfoCount;
        public UISprite         mInfoIcon;

        private InventoryTab    mTab = InventoryTab.Item;
        private ItemSlot.Item   mSelectItem;

        public InventoryTab CurrentTab { get { return mTab; } }
        public ItemSlot.Item SelectItem { get { return mSelectItem; } }

        void Start()
        {
            if (mTitle != null)
            {
                mTitle.text = StringTable.Get("$$MenuInven");
            }
        }

        /// <summary>
        /// Show(null) passes no tab, and OnShow keeps mTab when its parameter is not an
        /// InventoryTab, so the tab set here survives.
        /// </summary>
        public void Show(InventoryTab _Tab)
        {
            mTab = _Tab;
            Show(null);
        }

        protected override void OnShow(object _param)
        {
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);

            if (_param is InventoryTab)
            {
                mTab = (InventoryTab)_param;
            }

            InitTabs();
            SetTab(mTab);
        }

        void InitTabs()
        {
            if (mTabs == null)
            {
                return;
            }

            // The tab index is also the InventoryTab value, so this array's order must match the
            // enum order (All, Equipment, Material, SoulStone).
            string[] names = { "$$All", "$$Equipment", "$$Material", "$$SoulStone" };
            for (int i = 0; i < mTabs.Length && i < names.Length; ++i)
            {
                if (mTabs[i] != null)
                {
                    mTabs[i].Init(i, StringTable.Get(names[i]), OnClickTab);
                }
            }
        }

        public void OnClickTab(int _Tab)
        {
            // Clicking the tab already shown while the window is visible does nothing, which
            // avoids a redundant sound and redraw.
            if ((int)mTab == _Tab && window.activeSelf)
            {
                return;
            }

            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.UITab);
            SetTab((InventoryTab)_Tab);
        }

        void SetTab(InventoryTab _Tab)
        {
            mTab = _Tab;

            if (mTabs != null)
            {
                for (int i = 0; i < mTabs.Length; ++i)
                {
                    if (mTabs[i] != null)
                    {
                        mTabs[i].SetToggleObj(i == (int)_Tab);
                    }
                }
            }

            Refresh();
        }

        //가방 내용을 다시 그린다.
        public void Refresh()
        {
            List<ItemSlot.Item> items = GetItems(mTab);

            // The grid is cleared and fully refilled from the new list on every refresh.
            mItemGrid.ClearItem(false);
            foreach (ItemSlot.Item item in items)
            {
                mItemGrid.AddItem(item, false);
            }
            mItemGrid.UpdateAllCellData();
            mItemGrid.ResetPosition();

            if (mItemCount != null)
            {
                mItemCount.text = items.Count.ToString();
            }
            if (mEmpty != null)
            {
                mEmpty.SetActive(items.Count == 0);
            }

            //고른 아이템이 다 떨어졌으면 정보를 닫는다.
            if (mSelectItem != null && References._GamerData.Inven.GetItemCount(mSelectItem.ItemInfo.tableID) <= 0)
            {
                mSelectItem = null;
            }
            SetInfo(mSelectItem);
        }

        List<ItemSlot.Item> GetItems(InventoryTab _Tab)
        {
            List<Inventory.Item> list = new List<Inventory.Item>();
            foreach (KeyValuePair<int, Inventory.Item> pair in References._GamerData.Inven.GetInvenItems())
            {
                Inventory.Item info = pair.Value;
                // Skips empty stacks and items without a table row, which also keeps SetInfo from
                // receiving rowless items from this list.
                if (info == null || info.stackCount <= 0 || info.GetTableData() == null)
                {
                    continue;
                }
                if (!IsTabItem(_Tab, info.GetItemType()))
                {
                    continue;
                }
                list.Add(info);
            }
            // Ascending table number. Each slot's index is its position in this sorted list, for
            // example 0, 1, 2.
            list.Sort((a, b) => a.tableID.CompareTo(b.tableID));

            List<ItemSlot.Item> items = new List<ItemSlot.Item>();
            for (int i = 0; i < list.Count; ++i)
            {
                items.Add(new ItemSlot.Item(i, list[i], gameObject));
            }
            return items;
        }

        static bool IsTabItem(InventoryTab _Tab, ItemTable.ItemType _Type)
        {
            switch (_Tab)
            {
            case InventoryTab.Equipment:
                return _Type == ItemTable.ItemType.Equipment || _Type == ItemTable.ItemType.EquipPiece
                    || _Type == ItemTable.ItemType.HeroRing || _Type == ItemTable.ItemType.HeroNecklace
                    || _Type == ItemTable.ItemType.Costume;
            case InventoryTab.Material:
                return _Type == ItemTable.ItemType.UpgradeMaterial || _Type == ItemTable.ItemType.ExpWater
                    || _Type == ItemTable.ItemType.HeroRingMaterial || _Type == ItemTable.ItemType.HeroNeckMaterial
                    || _Type == ItemTable.ItemType.LimitMaterial || _Type == ItemTable.ItemType.SuperGradeUpMaterial
                    || _Type == ItemTable.ItemType.NormalGradeUpMaterial;
            case InventoryTab.SoulStone:
                return _Type == ItemTable.ItemType.SoulStone;
            default:
                // The All tab shows every type except SoulCard, so soul stones appear under both
                // All and SoulStone.
                return _Type != ItemTable.ItemType.SoulCard;
            }
        }

        //슬롯을 누르면 (ItemSlot.OnClickItemIcon)
        public void OnClickItem(ItemSlot.Item _Item)
        {
            // The old slot is unhighlighted only when a different slot is clicked.
            // UpdateAllCellData then redraws all cells.
            if (mSelectItem != null && mSelectItem != _Item)
            {
                mSelectItem.SetSelect(false);
            }

            mSelectItem = _Item;
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.Button1);
            SetInfo(_Item);
            mItemGrid.UpdateAllCellData();
        }

        void SetInfo(ItemSlot.Item _Item)
        {
            if (mInfoObj != null)
            {
                mInfoObj.SetActive(_Item != null);
            }
            if (_Item == null)
            {
                return;
            }

            int tableId = _Item.ItemInfo.tableID;
            // Without a table row, the panel stays active and its labels keep their previous text.
            AData td = GameDataRepository.Inst.GetItemTableData(tableId);
            if (td == null)
            {
                return;
            }

            if (mInfoName != null)
            {
                mInfoName.text = StringTable.GetItemText(tableId, ItemTableKey.name_str, td);
            }
            if (mInfoDesc != null)
            {
                mInfoDesc.text = StringTable.GetItemText(tableId, ItemTableKey.desc_str, td);
            }
            if (mInfoCount != null)
            {
                // Shows the inventory's current count rather than a value held by the slot.
                mInfoCount.text = References._GamerData.Inven.GetItemCount(tableId).ToString();
            }
            if (mInfoIcon != null)
            {
                mInfoIcon.spriteName = td.GetValue(ItemTableKey.icon);
            }
        }

        public void OnClickCloseInfo()
        {
            if (mSelectItem != null)
            {
                mSelectItem.SetSelect(false);
            }
            mSelectItem = null;
            SetInfo(null);
        }

        public override void Hide()
        {
            // The selection is cleared on hide, so the next Refresh closes the info panel.
            mSelectItem = null;
            base.Hide();
        }
    }
}
