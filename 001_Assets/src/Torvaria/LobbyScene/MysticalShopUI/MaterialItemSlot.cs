/*
 * Shows one inventory item in a reusable scroll cell and lets the player pick how many of the
 * stack to use. Clicking the icon takes one from Item.Count, and the minus button puts one back.
 * Count starts at the full stackCount and stays between 0 and stackCount. The label shows
 * stackCount minus Count over stackCount. UpdateData stores the cell's Item and redraws, and
 * Refresh redraws only once an Item has been stored.
 */
using static Fensanix.ANewGDR;
using Fensanix;
using System;
using System.Linq;
using UnityEngine;

namespace Torvaria
{
    public class MaterialItemSlot : UIReuseScrollViewCell
    {
        public UISprite mIcon;
        public UISprite mFrame;
        public UILabel mCount;
        public GameObject mMinus;

        /// <summary>
        /// Per-cell data that the scroll view passes to UpdateData; Count is copied from the stack
        /// size when the item is built and changes with clicks afterwards.
        /// </summary>
        public class Item
        {
            public int Index;
            public int Count;
            public Inventory.Item ItemInfo;
            public GameObject Target;

            public Item(int _index, Inventory.Item _info, GameObject _target)
            {
                Index = _index;
                ItemInfo = _info;
                Count = _info.stackCount;
                Target = _target;
            }
        }

        Item mItem;

        public override void UpdateData(object CellData, int index)
        {
            mItem = CellData as Item;

            SetData();
        }
    
        /// <summary>
        /// Rarity comes from the item table, and the frame colour is looked up by casting it to
        /// ServantTable.RarityType.
        /// </summary>
        public void SetData(AData _td)
        {
            mIcon.spriteName = _td.GetValue(ItemTableKey.icon);
            int nGrade = _td.GetValueInt(ItemTableKey.rarity_type);
            Color c = ServantTable.GetRarityColor((ServantTable.RarityType)nGrade);
            mFrame.color = c;
        }

        public void SetData()
        {
            SetData(GameDataRepository.Inst.GetItemTableData(mItem.ItemInfo.tableID));

            // For example, with stackCount 5 and Count 3 the label reads "2/5".
            mCount.text = (mItem.ItemInfo.stackCount - mItem.Count).ToString() + "/" + mItem.ItemInfo.stackCount;

            // The minus button shows only while at least one unit is picked; if Count were above
            // stackCount, neither branch would run and its state would stay as it was.
            if(mItem.ItemInfo.stackCount > mItem.Count)
            {
                mMinus.SetActive(true);
            }
            else if(mItem.ItemInfo.stackCount == mItem.Count)
            {
                mMinus.SetActive(false);
            }

            // A reused cell already has a UIClickEvent, so its first function is pointed at
            // OnClickItemIcon again rather than a second event being added.
            if(transform.GetComponent<UIClickEvent>() == null)
            {
                UIClickEvent.AddSendMsgEvent(true, gameObject, gameObject, "OnClickItemIcon"); 
            }
            else
            {
                transform.GetComponent<UIClickEvent>().signalOnClick.functions[0].param2 = "OnClickItemIcon";
            }
        }

        public void Refresh()
        {
            if(mItem != null)
            {
                SetData();
            }
        }
     
        void OnClickItemIcon()
        {
            // Count 0 means the whole stack is picked, so further clicks do nothing.
            if (mItem.Count <= 0)
            {
                return;
            }

            mItem.Count--;

            // The first pick (Count going from stackCount to stackCount-1) is the moment the minus
            // button appears.
            if(mItem.ItemInfo.stackCount - 1== mItem.Count)
            {
                mMinus.SetActive(true);
            }

            mCount.text = (mItem.ItemInfo.stackCount - mItem.Count).ToString() + "/" + mItem.ItemInfo.stackCount;
        }

        public void OnClickMinus()
        {
            // Nothing is picked, so there is nothing to give back.
            if(mItem.ItemInfo.stackCount == mItem.Count)
            {
                return;
            }

            mItem.Count++;

            if(mItem.ItemInfo.stackCount == mItem.Count)
            {
                mMinus.SetActive(false);
            }

            mCount.text = (mItem.ItemInfo.stackCount - mItem.Count).ToString() + "/" + mItem.ItemInfo.stackCount;
        }
    }
}
