/*
 * Runs the window for paying for a shop item with soul stones. Show stores the item and its slot,
 * and OnShow clears any earlier pick, then fills the item view, the grid of owned stones and the
 * price label in that order. Clicking a stone makes it the payment and recomputes the label, and
 * IsEnough compares that stone's stack with the item's price. Hide clears the pick, so each
 * opening starts with no stone chosen.
 */
using UnityEngine;
using System.Collections.Generic;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    //수호석 상점의 교환 창.. 살 아이템(ShopRandomUI.ShopItemData)과 값(수호석 개수), 가진 수호석(SoulStoneSlot 그리드)을 보여준다.
    //수호석을 누르면 그 수호석을 값으로 낼 것으로 고른다.
    public class ShopSoulStoneUI : BaseSceneUI
    {
        public SkillDescUI          mSkillDescUI;       //수호석 가디언의 스킬 설명 (SkillIconSlot 이 누를 때 띄운다)
        public UIReuseGrid          mStoneGrid;
        public UIReuseScrollView    mStoneView;
        public ShopItemSlot         mItemSlot;          //살 아이템
        public UILabel              mItemName;
        public UILabel              mNeedCount;         //필요한 수호석 / 고른 수호석
        public UILabel              mSelectName;        //고른 수호석
        public GameObject           mEmpty;             //가진 수호석 없음

        private ShopRandomUI.ShopItemData   mItem;
        private ShopRandomSlot              mSlot;
        private ItemSlot.Item               mSelectStone;

        public ShopRandomUI.ShopItemData Item { get { return mItem; } }
        public ItemSlot.Item SelectStone { get { return mSelectStone; } }

        public void Show(ShopRandomUI.ShopItemData _Item, ShopRandomSlot _Slot)
        {
            mItem = _Item;
            mSlot = _Slot;
            // The item and slot are stored before the parameterless Show, so they are already set
            // when the window fills its views.
            Show(null);
        }

        protected override void OnShow(object _param)
        {
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.Button1);
            // The pick resets on each show, so the label starts at zero owned: for a price of 5 it
            // reads "0/5" in red.
            mSelectStone = null;

            if (mSkillDescUI != null)
            {
                mSkillDescUI.Hide();
            }

            SetItem();
            SetStones();
            SetNeed();
        }

        void SetItem()
        {
            // With no item set, the item slot and name keep whatever they showed before.
            if (mItem == null)
            {
                return;
            }

            AData td = mItem.GetItemTableData();
            if (mItemSlot != null)
            {
                mItemSlot.InitData(mItem.mID, mItem.mCount, false);
            }
            if (mItemName != null && td != null)
            {
                mItemName.text = StringTable.GetItemText(mItem.mID, ItemTableKey.name_str, td);
            }
        }

        //가진 수호석들
        void SetStones()
        {
            List<Inventory.Item> stones = new List<Inventory.Item>();
            foreach (KeyValuePair<int, Inventory.Item> pair in References._GamerData.Inven.GetInvenItems())
            {
                // Only soul-stone items with a positive stack are listed.
                if (pair.Value != null && pair.Value.stackCount > 0 && pair.Value.GetItemType() == ItemTable.ItemType.SoulStone)
                {
                    stones.Add(pair.Value);
                }
            }
            // Sorted by stack count, largest first: stacks of 3, 10 and 7 appear as 10, 7, 3, and
            // the index given to each slot is its place after sorting.
            stones.Sort((a, b) => b.stackCount.CompareTo(a.stackCount));

            // The grid is emptied before refilling so reopening does not add cells twice; mEmpty
            // shows only when no stone qualified.
            mStoneGrid.ClearItem(false);
            for (int i = 0; i < stones.Count; ++i)
            {
                mStoneGrid.AddItem(new ItemSlot.Item(i, stones[i], gameObject), false);
            }
            mStoneGrid.UpdateAllCellData();
            mStoneGrid.ResetPosition();

            if (mEmpty != null)
            {
                mEmpty.SetActive(stones.Count == 0);
            }
        }

        void SetNeed()
        {
            // With no item the price is 0, and with no pick the owned count is 0.
            int need = (mItem != null) ? mItem.GetPoint() : 0;
            int have = (mSelectStone != null) ? mSelectStone.ItemInfo.stackCount : 0;

            if (mNeedCount != null)
            {
                // The owned count shown is capped at the price: 12 stones for a price of 5 read
                // "5/5" in white, 3 stones read "3/5" in red.
                mNeedCount.text = Mathf.Min(have, need).ToString() + "/" + need.ToString();
                mNeedCount.color = (have >= need) ? Color.white : Color.red;
            }
            if (mSelectName != null)
            {
                if (mSelectStone != null)
                {
                    AData td = mSelectStone.ItemInfo.GetTableData();
                    mSelectName.text = (td != null) ? StringTable.GetItemText(mSelectStone.ItemInfo.tableID, ItemTableKey.name_str, td) : string.Empty;
                }
                else
                {
                    mSelectName.text = string.Empty;
                }
            }
        }

        //수호석을 누르면 (SoulStoneSlot.OnClickItemIcon)
        public void OnClickItem(ItemSlot.Item _Item)
        {
            // The old stone is unselected only when a different one is clicked; clicking the same
            // stone again keeps it and just redraws the grid and label.
            if (mSelectStone != null && mSelectStone != _Item)
            {
                mSelectStone.SetSelect(false);
            }

            mSelectStone = _Item;
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.GuardianSelect);
            mStoneGrid.UpdateAllCellData();
            SetNeed();
        }

        //고른 수호석이 값만큼 있나
        public bool IsEnough()
        {
            // Uses the same comparison as the label colour, but is also false with no item or no
            // pick, so a price of 0 with nothing picked shows white yet still returns false.
            return mItem != null && mSelectStone != null && mSelectStone.ItemInfo.stackCount >= mItem.GetPoint();
        }

        public override void Hide()
        {
            // The pick is unselected and the skill description closed before the window is turned
            // off.
            if (mSelectStone != null)
            {
                mSelectStone.SetSelect(false);
            }
            mSelectStone = null;
            if (mSkillDescUI != null)
            {
                mSkillDescUI.Hide();
            }
            window.SetActive(false);
        }
    }
}
