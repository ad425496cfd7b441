/*
 * Fills one reusable scroll cell for hero gear or gear materials. UpdateData binds a
 * HeroItemSlot.Item, and SetData looks up its table row to set the icon, a rarity-coloured frame
 * and a count. Materials appear greyed, with owned over required of their recipe's first
 * ingredient and a combine marker. Gear shows an "x" count instead. SetMaterialData is a separate
 * path for a GearMaterial requirement, with a red count when the player is short, and clicking the
 * cell opens HeroItemInfoUI.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;
using Torvaria;
namespace Torvaria
{
	public class HeroItemSlot : UIReuseScrollViewCell
	{
		/// <summary>
		/// Pairs an inventory entry with its list index; Count snapshots stackCount when the
		/// wrapper is built.
		/// </summary>
		public class Item
		{
			public int Index;
			public int Count;
			public Inventory.Item ItemInfo;

			public Item(int _index, Inventory.Item _info)
			{
				Index = _index;
				ItemInfo = _info;
				Count = _info.stackCount;
			}
		}
		public HeroItemInfoUI		mHeroItemInfoUI;
		public UIReuseSprite		mIcon;
		public UISprite				mFrame;
		public UILabel				mCount;
		public GameObject			mMakingObject;
		public UILabel				mMakingLabel;
		private HeroItemSlot.Item	mItem;
		private int					mItemId;

		public override void UpdateData(object CellData, int index)
		{
			// CellData must be a HeroItemSlot.Item; any other type becomes null and SetData then
			// throws.
			mItem = CellData as HeroItemSlot.Item;

			SetData();
		}


		public void SetData( AData _td)
		{
			mIcon.spriteName = _td.GetValue(ItemTableKey.icon);
			int rarityType = _td.GetValueInt(ItemTableKey.rarity_type);
			mMakingLabel.text = StringTable.Get("$$Combination");

			mMakingObject.SetActive(false);

			if ( mItem.ItemInfo.GetItemType() == ItemTable.ItemType.HeroNeckMaterial ||  mItem.ItemInfo.GetItemType() == ItemTable.ItemType.HeroRingMaterial )
			{
				// The gear id is derived the same way as in HeroItemInfoUI, by removing the
				// material offset.
				int iItemID  = mItem.ItemInfo.tableID - Define.Value.HeroGearMaterial;
				AData SealCreateTD = GameDataRepository.Inst.GetServantSealCreationTableData(iItemID);

				int iMaterial1ItemID		= 0;
				int iMaterial1ItemCount		= 0;
				// Without a recipe, the material's own id is counted and the required count stays
				// 0, giving text like "4/0".
				if ( SealCreateTD == null)
				{
					iMaterial1ItemID = mItem.ItemInfo.tableID;
				}
				else
				{
					iMaterial1ItemID	= SealCreateTD.GetValueInt(SealCreationTableKey.item1_id);
					iMaterial1ItemCount	= SealCreateTD.GetValueInt(SealCreationTableKey.item1_count);
				}
				mCount.text = References._GamerData.Inven.GetItemCount(iMaterial1ItemID).ToString()+ "/" + iMaterial1ItemCount.ToString();
				mIcon.GrayScale(true);
				// The marker compares the requirement with this material's stackCount, not with
				// the ingredient count shown. Required 5 with stack 5 shows it, and a required
				// count of 0 always shows it.
				if (iMaterial1ItemCount <= mItem.ItemInfo.stackCount)
				{
					mMakingObject.SetActive(true);
				}
			}
			else
			{
				mCount.text = "x" + References._GamerData.Inven.GetItemCount(mItem.ItemInfo.tableID).ToString();
				mIcon.GrayScale(false);
			}


			Color frameColor	= ServantTable.GetRarityColor((ServantTable.RarityType)rarityType);
			mFrame.color = frameColor;
		}
		public void SetMaterialData( GearMaterial _Material )
		{
			mItemId			= _Material.mTableId;
			AData td		= GameDataRepository.Inst.GetItemTableData(_Material.mTableId);
			mIcon.spriteName = td.GetValue(ItemTableKey.icon);
			mIcon.GrayScale(false);
			int rarityType	= td.GetValueInt(ItemTableKey.rarity_type);
			string sColor	= string.Empty;
			int iMyCount	= References._GamerData.Inven.GetItemCount(_Material.mTableId);


			// Short counts are red, for example own 2 of 3 gives "[FF3636]2[FFFFFF]/3", while
			// enough gives "3[FFFFFF]/3".
			if(iMyCount < _Material.mCount)
			{
				sColor = "[FF3636]";
			}

			mCount.text =  sColor + References._GamerData.Inven.GetItemCount(_Material.mTableId).ToString() + "[FFFFFF]/" + _Material.mCount.ToString();

			Color frameColor	= ServantTable.GetRarityColor((ServantTable.RarityType)rarityType);
			mFrame.color = frameColor;

		}
		public void SetData()
		{
			SetData(GameDataRepository.Inst.GetItemTableData(mItem.ItemInfo.tableID));
		}


		public void Refresh()
		{
			// A cell that has never received data is skipped.
			if ( mItem != null)
			{
				SetData();
			}
		}
		public void OnClickItem()
		{
			if ( mItem.ItemInfo.GetItemType() == ItemTable.ItemType.HeroRingMaterial ||  mItem.ItemInfo.GetItemType() == ItemTable.ItemType.HeroNeckMaterial ) 
			{
				// Both item kinds open the same info panel with the bound item.
				mHeroItemInfoUI.Show(mItem);
			}
			else
			{
				mHeroItemInfoUI.Show(mItem);
			}
		}
		public void OnClickItemShowStage()
		{
		}
	}
}
