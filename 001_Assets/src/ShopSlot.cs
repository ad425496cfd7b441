/*
 * Fills one shop cell from an item id. AddData keeps the id, slot number, count and sold flag for
 * the getters, looks up the item's table row, and writes to whichever parts are assigned: the icon
 * slot, the name, the total price with its currency sprite, and the sold-out marker.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	//상점 목록(ShopList)의 상품 한 칸.. 아이템 아이콘, 이름, 개수, 값(골드/크리스탈), 다 팔림
	public class ShopSlot : MonoBehaviour
	{
		public ShopItemSlot	mItemSlot;
		public UILabel		mName;
		public UILabel		mPrice;
		public UISprite		mPriceIcon;
		public GameObject	mSoldOut;

		private int		mItemID;
		private int		mSlotNum;
		private int		mCount;
		private bool	mSold;

		public int ItemID { get { return mItemID; } }
		public int SlotNum { get { return mSlotNum; } }
		public bool IsSold { get { return mSold; } }

		public void AddData(int _ItemID, int _SlotNum, int _Count, bool _Sold)
		{
			mItemID = _ItemID;
			mSlotNum = _SlotNum;
			mCount = _Count;
			mSold = _Sold;

			AData td = GameDataRepository.Inst.GetItemTableData(_ItemID);
			if (mItemSlot != null)
			{
				mItemSlot.InitData(_ItemID, _Count, false);
			}
			if (mName != null)
			{
				// With no table row, the name is cleared rather than left from an earlier item.
				mName.text = (td != null) ? StringTable.GetItemText(_ItemID, ItemTableKey.name_str, td) : string.Empty;
			}

			// With no table row, the price label and currency sprite keep whatever they showed
			// before.
			if (td != null)
			{
				int cash = td.GetValueInt(ItemTableKey.cash);
				int gold = td.GetValueInt(ItemTableKey.buy);
				if (mPrice != null)
				{
					// The cash price wins whenever it is above zero; otherwise the buy price is
					// used. The count is raised to at least 1: buy 50 with count 3 gives "150",
					// and with count 0 gives "50".
					mPrice.text = ((cash > 0 ? cash : gold) * Mathf.Max(1, _Count)).ToString();
				}
				if (mPriceIcon != null)
				{
					mPriceIcon.spriteName = (cash > 0) ? "IconCryolite" : "IconGold";
				}
			}

			if (mSoldOut != null)
			{
				mSoldOut.SetActive(_Sold);
			}
		}
	}
}
