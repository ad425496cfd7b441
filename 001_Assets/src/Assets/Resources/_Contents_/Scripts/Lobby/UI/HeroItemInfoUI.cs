/*
 * Shows the detail panel for one hero gear item or gear material, taken from the HeroItemSlot.Item
 * passed to Show. OnShow decides whether the item is a material and then rewires the two bottom
 * buttons by writing a handler name into each UIClickEvent. For materials, the buttons open
 * SealCombineUI and show the dark backdrop. For gear, the first button sends an equip request, and
 * its response writes the new item into the guardian's heroGear and merges returned items into the
 * inventory. SetGuardian must run before equipping, because the request and response both read
 * mGuardian.
 */
using UnityEngine;
using System.Collections.Generic;
using Torvaria;
using Torvaria.ServerDataScheme;
using Fensanix;
using static Fensanix.ANewGDR;
using LitJson;
namespace Torvaria
{
	public class HeroItemInfoUI : BaseSceneUI
	{	
		public SealCombineUI		mSealCombineUI;
		public UISprite				mItemIcon;
		public GameObject 			mUpgradeBtn;
		public GameObject 			mBottomBtn1;
		public GameObject 			mBottomBtn2;
		public UILabel				mName;
		public UILabel				mCount;
		public UILabel				mDesc;
		public UILabel				mEffectDesc;
		public UILabel				mUpgradeBtnLabel;
		public UILabel				mGradeBtnLabel;
		public UILabel				mBtn1;
		public UILabel				mBtn2;
		public UILabel				mEffectLabel1;
		public GameObject 			mBackShadow;
		/// <summary>
		/// The item most recently passed to OnShow; Refresh and every click handler read it, so
		/// they need a prior Show.
		/// </summary>
		private HeroItemSlot.Item	mItem;
		/// <summary>
		/// Table id of the gear being described; for a material this is the derived gear id, which
		/// OnClickCombineItem passes on.
		/// </summary>
		private int					mItemId;
		/// <summary>
		/// Slot number sent to the server as text; it is 7 by default and 8 for necklaces, and the
		/// response subtracts 7 to index heroGear.
		/// </summary>
		private int					mSlotId;
		private Servant				mGuardian;

		void Start()
		{
			SetLabel();
		}
		
		public void SetGuardian(Servant _Guardian)
		{
			mGuardian = _Guardian;
		}
		public void SetLabel()
		{
			mUpgradeBtnLabel.text	= StringTable.Get("$$GearUpgrade");
			mGradeBtnLabel.text		= StringTable.Get("$$GearGradeUp");
		}

		/// <summary>
		/// Replays OnShow with the stored item; before any Show, mItem is null and reading ItemInfo
		/// throws.
		/// </summary>
		public void Refresh()
		{
			OnShow(mItem);
		}
		protected override void OnShow(object _param)
		{
			mItem = (HeroItemSlot.Item)_param;
			int iItemID = mItem.ItemInfo.tableID;
			bool isSeal = false;

			// Material ids are offset from their gear ids by Define.Value.HeroGearMaterial, so
			// subtracting it yields the gear whose icon, name and recipe are shown.
			if ( mItem.ItemInfo.GetItemType() == ItemTable.ItemType.HeroNeckMaterial ||  mItem.ItemInfo.GetItemType() == ItemTable.ItemType.HeroRingMaterial )
			{
				iItemID  = mItem.ItemInfo.tableID - Define.Value.HeroGearMaterial;
				isSeal = true;
			}
			mItemId = iItemID;
			AData td = GameDataRepository.Inst.GetItemTableData(iItemID);
			mItemIcon.spriteName = td.GetValue(ItemTableKey.icon);
			mName.text	= StringTable.GetItemText(iItemID, ItemTableKey.name_str, td);
			mDesc.text	= StringTable.GetItemText(iItemID, ItemTableKey.desc_str, td);
			mSlotId = 7;

			if( mItem.ItemInfo.GetItemType() == ItemTable.ItemType.HeroNecklace)
			{
				mSlotId = 8;
			}

			// The creation row is looked up for every item but is read only in the material branch
			// below.
			AData SealCreateTD = GameDataRepository.Inst.GetServantSealCreationTableData(iItemID);

			mUpgradeBtn.SetActive(false);

			if ( isSeal )
			{
				int iMaterial1ItemID	= SealCreateTD.GetValueInt(SealCreationTableKey.item1_id);
				int iMaterial1ItemCount	= SealCreateTD.GetValueInt(SealCreationTableKey.item1_count);
				// Shows the owned count of the recipe's first ingredient over the required count,
				// for example "3/5".
				mCount.text = References._GamerData.Inven.GetItemCount(iMaterial1ItemID).ToString() + "/" + iMaterial1ItemCount.ToString();

				// These strings match handler names in this class, so renaming a handler requires
				// changing the string here as well; the event's first function entry is
				// overwritten.
				mBottomBtn1.GetComponent<UIClickEvent>().signalOnClick.functions[0].param2 = "OnClickCombineItem";
				mBottomBtn2.GetComponent<UIClickEvent>().signalOnClick.functions[0].param2 = "OnClickHowToGet";
				mBtn1.text	= StringTable.Get("$$Combination");
				mBtn2.text	= StringTable.Get("$$GetPath"); 
				mEffectLabel1.text = string.Empty;
			}
			else
			{
				mCount.text = string.Empty;
				mUpgradeBtn.SetActive(true);
				mBottomBtn1.GetComponent<UIClickEvent>().signalOnClick.functions[0].param2 = "OnClickEquip";
				mBottomBtn2.GetComponent<UIClickEvent>().signalOnClick.functions[0].param2 = "OnClickSell";
				mBtn1.text	= StringTable.Get("$$PutOn");
				mBtn2.text	= StringTable.Get("$$Sell");
				// Gear shows its team buff effect text, taken from the item's own table row rather
				// than the derived id.
				mEffectLabel1.text = GuardianHeroGearUI.SetEffectDesc( mItem.ItemInfo.GetTableData().GetValueInt(ItemTableKey.team_buff_effect), 1);
				
			}
			// Each show starts with the backdrop hidden; the two seal handlers turn it on and
			// OnClickHideSeal turns it off again.
			mBackShadow.SetActive(false);
		}


		/// <summary>
		/// Raises the click how to get event.
		/// </summary>
		public void OnClickHowToGet()
		{
			mBackShadow.SetActive(true);
			// "How to get" passes the raw material id with true, while combining passes the
			// derived gear id with false.
			mSealCombineUI.ShowHeroGear(mItem.ItemInfo.tableID, true);
		}
		/// <summary>
		/// Raises the click combine item event.
		/// </summary>
		public void OnClickCombineItem()
		{
			mBackShadow.SetActive(true);
			mSealCombineUI.ShowHeroGear(mItemId, false);
		}
		public void OnClickEquip()
		{
			OnRequestPutOnItem();
		}
		public void OnRequestPutOnItem()
		{
			// Sends the guardian's table id, the slot number as text and the item's table id; the
			// reply arrives in OnResponsePutOnItem.
			NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Servant.HeroItemEquip(mGuardian.tableID,  mSlotId.ToString() , mItem.ItemInfo.tableID ), OnResponsePutOnItem); 
		}
		private void OnResponsePutOnItem(Msg.ResultRequestServer _msg)
		{
			// On a server error nothing is updated and the panel stays open.
			if( false == Net.Response.CheckErrorMsg(_msg.error, _msg.result) )
				return;
			
			JsonData data = _msg.data["heroes"][0]["equips"];
			// Slot 7 maps to heroGear[0] and slot 8 to heroGear[1]; the new id comes from the
			// first equip of the first returned hero.
			mGuardian.heroGear[(mSlotId - 7)].tableID = int.Parse( data[0]["item_no"].ToString() );
			
			// The "items" node is serialized back to JSON and mapped to a dictionary of NItem
			// keyed by string before it is merged into the inventory.
			Dictionary<string, Torvaria.ServerDataScheme.NItem> itemList= LitJson.JsonMapper.ToObject<Dictionary<string, Torvaria.ServerDataScheme.NItem> >(_msg.data["items"].ToJson());
			References._GamerData.Inven.AddItem(itemList);//인벤에 아이테 추가
			Hide();
		}

		/// <summary>
		/// Raises the click sell event.
		/// </summary>
		public void OnClickSell()
		{
			Hide();
		}
		public void OnClickHideSeal()
		{
			mBackShadow.SetActive(false);
			mSealCombineUI.Hide();
		}
		/// <summary>
		/// Closes the child combine panel first so it does not stay visible after this panel hides.
		/// </summary>
		public override void Hide()
		{
			mSealCombineUI.Hide();
			base.Hide();
		}
	}
}
