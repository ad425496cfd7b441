/*
 * Lists inventory items for one hero gear type in a reusable grid, filtered by tab. OnShow takes
 * the item type as an int, picks which of the guardian's gear slots to compare against, resets to
 * the first tab and fills the list with everything. Tab changes and Refresh rebuild it through
 * SetItem, which clears the grid and re-adds matching entries each time. SetGuardian must run
 * before the gear tab is shown, since that tab reads the guardian's equipped gear.
 */
using UnityEngine;

using System.Collections.Generic;
using Torvaria.ServerDataScheme;
using Fensanix;
using static Fensanix.ANewGDR;
namespace Torvaria
{
    public class HeroGearListUI : BaseSceneUI
    {
        public HeroItemInfoUI mHeroItemInfoUI;

        public UIReuseGrid mItemList;

        public UILabel mTitle;

        public UIToggle[] ToggleArr;
        public UILabel[] Tabs;
        public UILabel[] NoSelectTabs;

        private ItemTable.ItemType mItemType;
        /// <summary>
        /// Guardian whose equipped gear the gear tab skips; also handed to the info panel.
        /// </summary>
        private Servant mGaurdian;

        /// <summary>
        /// Last tab shown, kept so Refresh rebuilds the same filter.
        /// </summary>
        private HeroGearType mHeroGearType;
        /// <summary>
        /// Index into the guardian's heroGear array: 0 for the ring type, 1 for any other.
        /// </summary>
        private int mSlot;

        #region MONOBEHAVIOUR METHODS
        void Start()
        {
            SetLabel();
            mHeroItemInfoUI.Hide();
        }
        #endregion
        public void SetGuardian(Servant _Guardian)
        {
            mGaurdian = _Guardian;
            mHeroItemInfoUI.SetGuardian(mGaurdian);
        }

        protected override void OnShow(object _param)
        {
            // The parameter must be a boxed int holding an ItemTable.ItemType value.
            mItemType = (ItemTable.ItemType)(int)_param;

            if(mItemType == ItemTable.ItemType.HeroRing)
                mSlot = 0;
            else
                mSlot = 1;

            ToggleArr[0].value = true;
            ToggleArr[1].value = false;
            ToggleArr[2].value = false;
            SetItem((int)HeroGearType.All);
        }
        public void SetLabel()
        {
            Tabs[0].text = StringTable.Get("$$All");
            Tabs[1].text = StringTable.Get("$$Equipment");
            Tabs[2].text = StringTable.Get("$$Material");


            NoSelectTabs[0].text = StringTable.Get("$$All");
            NoSelectTabs[1].text = StringTable.Get("$$Equipment");
            NoSelectTabs[2].text = StringTable.Get("$$Material");
        }

        public override void Hide()
        {
            mHeroItemInfoUI.Hide();
            base.Hide();
        }

        public void Refresh()
        {
            SetItem((int)mHeroGearType);
            mHeroItemInfoUI.Refresh();
        }


        #region IUIEvents Interface

        public void Close()
        {
            Hide();
        }
        #endregion

        public void SetItem(int _Type)
        {
            // The grid is initialised only while it has no child cells, which is the first fill.
            if (mItemList.transform.childCount == 0)
            {
                mItemList.InitData(null, null, string.Empty); //최초에만 실행
            }

            // 원래 있었떤 슬롯 정보 삭제
            mItemList.ClearItem(true);

            mHeroGearType = (HeroGearType)_Type;            

            Dictionary<int, Inventory.Item> itemDatas = References._GamerData.Inven.GetInvenItems();

            // The All tab lists gear of the shown type first, then materials: ring materials for
            // rings, neck materials for any other type. Within each group, entries follow the
            // inventory dictionary's enumeration order.
            if (mHeroGearType == HeroGearType.All)
            {
                mTitle.text = StringTable.Get("$$All");
                // 장비
                foreach (Inventory.Item data in itemDatas.Values)
                {
                    if (ItemTable.GetItemType(data.GetTableData()) == mItemType)
                    {
                        var item = new HeroItemSlot.Item(data.tableID, data);
                        mItemList.AddItem(item, false);
                    }
                }

                // 재료
                foreach (Inventory.Item data in itemDatas.Values)
                {
                    ItemTable.ItemType type = ItemTable.ItemType.HeroNeckMaterial;
                    if (mItemType == ItemTable.ItemType.HeroRing)
                        type = ItemTable.ItemType.HeroRingMaterial;

                    if (ItemTable.GetItemType(data.GetTableData()) == type)
                    {
                        var item = new HeroItemSlot.Item(data.tableID, data);
                        mItemList.AddItem(item, false);
                    }
                }
            }
            else if (mHeroGearType == HeroGearType.HeroGear)
            {
                mTitle.text = StringTable.Get("$$Equipment");

                // 장비
                foreach (Inventory.Item data in itemDatas.Values)
                {
                    if (ItemTable.GetItemType(data.GetTableData()) == mItemType)
                    {
                        // Skips an item whose tableID matches the gear in the guardian's compared
                        // slot.
                        if (mGaurdian.heroGear[mSlot] != null && mGaurdian.heroGear[mSlot].tableID == data.tableID)
                            continue;

                        var item = new HeroItemSlot.Item(data.tableID, data);
                        mItemList.AddItem(item, false);
                    }
                }
            }
            else
            {
                mTitle.text = StringTable.Get("$$Material");

                // 재료
                foreach (Inventory.Item data in itemDatas.Values)
                {
                    ItemTable.ItemType type = ItemTable.ItemType.HeroNeckMaterial;
                    if (mItemType == ItemTable.ItemType.HeroRing)
                        type = ItemTable.ItemType.HeroRingMaterial;

                    if (ItemTable.GetItemType(data.GetTableData()) == type)
                    {
                        var item = new HeroItemSlot.Item(data.tableID, data);
                        mItemList.AddItem(item, false);
                    }
                }
            }
            // Cell data is pushed and the scroll position reset only after all items are added.
            mItemList.UpdateAllCellData();
            mItemList.ResetPosition();
        }

        public enum HeroGearType
        {
            All,
            HeroGear,
            HeroMaterial
        }
    }
}
