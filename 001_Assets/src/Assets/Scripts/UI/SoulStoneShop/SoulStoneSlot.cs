/*
 * Reusable scroll cell that shows one item icon for the soul stone shop. UpdateData stores the
 * cell's ItemSlot.Item, and SetData() draws it. SetData(AData) sets the frame, icon and rarity
 * colors, then the stack count decides between a normal clickable icon and a dimmed one with its
 * collider off. A click marks the item selected and hands it to the shop UI. SetData(int, int)
 * draws from an item id and a given count without needing a cell item.
 */
using static Fensanix.ANewGDR;
using Torvaria.Net.Request.Payment;
//using Torvaria.ANewGDR.Network;
using Torvaria.Msg;
using Torvaria.Net.Request.Worship;
using Torvaria.Net.Request.Poket;

namespace Torvaria
{
	public class SoulStoneSlot : UIReuseScrollViewCell
    {
        public UISprite Frame;
        public UISprite Back;
        public UILabel Count;
        public UISprite Charcter;
		public UnityEngine.GameObject mSelect;
		public UnityEngine.Collider		mCol;
		ItemSlot.Item item;

        public override void UpdateData(object CellData, int index)
        {
            item = CellData as ItemSlot.Item;
            SetData();
        }

        public void SetData(int _ItemId, int _ItemCount)
        {
            AData td = GameDataRepository.Inst.GetItemTableData(_ItemId);
            ItemTable.ItemType itemType = ItemTable.GetItemType(td);

			// Soul card items return before any sprite changes, so the cell keeps whatever it
			// showed before.
			if (itemType == ItemTable.ItemType.SoulCard)
                return;

			Frame.color = UnityEngine.Color.white;
			Frame.spriteName = "Icon_back_Case";

			int ItemId = td.GetValueInt(ItemTableKey.id);
			if (itemType == ItemTable.ItemType.SoulStone)
			{
				Charcter.gameObject.SetActive(true);

                // Soul stones use their linked character's icon when that character row exists and
                // fall back to the item icon otherwise.
                var td_charcter = GameDataRepository.Inst.GetCharacterTableData(td.GetValueInt(ItemTableKey.servant_id));

                if (td_charcter == null)
                {
                    Charcter.spriteName = td.GetValue(ItemTableKey.icon);
                }
                else
                {
                    Charcter.spriteName = td_charcter.GetValue(CharacterTableKey.character_icon);
                }
			}
			else
			{
				Charcter.spriteName = td.GetValue(ItemTableKey.icon);
			}

			// Frame and back share the rarity color, which replaces the white set above.
			UnityEngine.Color _color = ServantTable.GetRarityColor((ServantTable.RarityType)td.GetValueInt(ItemTableKey.rarity_type));
			Frame.color = _color ;
			Back.color = _color;

			// ## 개수
			Count.text = "x" + _ItemCount.ToString();
        }

        public void SetData(AData _td)
        {
            ItemTable.ItemType itemType = ItemTable.GetItemType(_td);

            if (itemType == ItemTable.ItemType.SoulCard)
                return;

            Frame.color = UnityEngine.Color.white;
            Frame.spriteName = "Icon_back_Case";

            int ItemId = _td.GetValueInt(ItemTableKey.id);
            if (itemType == ItemTable.ItemType.SoulStone)
            {
                Charcter.gameObject.SetActive(true);
                var td_charcter = GameDataRepository.Inst.GetCharacterTableData(_td.GetValueInt(ItemTableKey.servant_id));

                if (td_charcter == null)
                {
                    Charcter.spriteName = _td.GetValue(ItemTableKey.icon);
                }
                else
                {
                    Charcter.spriteName = td_charcter.GetValue(CharacterTableKey.character_icon);
                }
            }
            else
            {
                Charcter.spriteName = _td.GetValue(ItemTableKey.icon);
            }

            UnityEngine.Color _color = ServantTable.GetRarityColor((ServantTable.RarityType)_td.GetValueInt(ItemTableKey.rarity_type));
            Frame.color = _color;
            Back.color = _color;

        }

        public void SetData()
		{
            AData td = GameDataRepository.Inst.GetItemTableData(item.ItemInfo.tableID);
            SetData(td);

			if (mSelect != null)
				mSelect.SetActive(item.GetSelect());

            // A count of zero or less shows "x0", dims the icon to 30 percent and disables the
            // collider so it cannot be clicked; for example, a stack of 3 shows "x3" at full
            // color.
            if (item.ItemInfo.stackCount > 0)
            {
                Charcter.color = new UnityEngine.Color(1.0f, 1.0f, 1.0f);
                Count.text = "x" + (item.ItemInfo.stackCount).ToString();
                mCol.enabled = true;
            }
            else
            {
                Charcter.color = new UnityEngine.Color(0.3f, 0.3f, 0.3f);
                Count.text = "x0";
                mCol.enabled = false;
            }

			// The click handler is added only once; when the cell is reused, the existing
			// UIClickEvent's first function gets its message name set again instead of a second
			// handler being added.
			if (transform.GetComponent<UIClickEvent>() == null)
			{
				UIClickEvent.AddSendMsgEvent(true, gameObject, gameObject, "OnClickItemIcon");
			}
			else
			{
				var slot_click = transform.GetComponent<UIClickEvent>();
				((Fensanix.FunctionCollection.Param)slot_click.signalOnClick.functions[0]).param2 = "OnClickItemIcon";
			}
		}

		/// <summary>
		/// Does nothing until UpdateData has supplied an item.
		/// </summary>
		public void Refresh()
		{
			if(null != item)
				SetData();
		}

        void OnClickItemIcon()
		{

			if (null == item)
				return;

			item.SetSelect(true);

			LobbySceneLogic.Inst.shopUpperObject.mShopSoulStoneUI.OnClickItem(item);
		}
	}
}
