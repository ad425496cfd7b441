/*
 * Draws one inventory slot in a reusable scroll list from an Item record. UpdateData stores the
 * record, and the parameterless SetData looks up its table row and passes it to SetData(AData),
 * which picks one of four looks: an evolution-material panel, a piece sprite, a character portrait
 * or a plain icon tinted by rarity. The table-id overloads build a fresh record first, because
 * every drawing step and the click handler read the shared item field. Clicks reach
 * OnClickItemIcon by message. SetIconData draws straight from a table row and never touches item.
 */
using UnityEngine;
using static Fensanix.ANewGDR;
using static Fensanix.FunctionCollection;

namespace Torvaria
{
    public class ItemSlot : UIReuseScrollViewCell
    {
        public UISprite Icon;
        public UISprite Frame;
        public UISprite Back;
        public UILabel Count;
        public UISprite Charcter;

        public EvolutionMaterialSlot mMaterialSlot;
        public GameObject mSelect;

        /// <summary>
        /// Record now shown. UpdateData or the table-id overloads set it, and it stays null until
        /// one of them runs.
        /// </summary>
        Item item;

        /// <summary>
        /// Per-row data passed in by the scroll list. The selection flag lives here, so it stays
        /// with the record rather than with the reused cell.
        /// </summary>
        public class Item
        {
            public int Index;
            public Inventory.Item ItemInfo;
            public GameObject Target;
            bool IsSelect;

            public Item(int _index, Inventory.Item _info, GameObject _target)
            {
                Index = _index;
                ItemInfo = _info;
                Target = _target;
                IsSelect = false;
            }

            /// <summary>
            /// Builds a record from a table id alone, with index 0 and no target. The stack count
            /// is whatever a new Inventory.Item starts with.
            /// </summary>
            public Item(int _TableId)
            {
                Index = 0;
                Target = null;
                ItemInfo = new Inventory.Item();
                ItemInfo.tableID = _TableId;
                IsSelect = false;
            }

            public void SetSelect(bool _IsSelect)
            {
                IsSelect = _IsSelect;
            }

            public bool GetSelect()
            {
                return IsSelect;
            }
        }

        /// <summary>
        /// Stores the row's record and redraws the whole cell from it.
        /// </summary>
        public override void UpdateData(object CellData, int index)
        {
            item = CellData as Item;

            SetData();
        }

        /// <summary>
        /// Uses only the given table row and leaves item, mSelect, Count and the material slot
        /// unchanged.
        /// </summary>
        public void SetIconData(AData _td)
        {
            ItemTable.ItemType type = ItemTable.GetItemType(_td);

            // Soul cards leave the slot exactly as it was, because this return comes before any
            // reset.
            if(type == ItemTable.ItemType.SoulCard) 
            {
                return;
            }

            // Reset first, so a reused cell does not keep the previous item's sprites or colors.
            Icon.gameObject.SetActive(false);
            Charcter.gameObject.SetActive(false);
            Frame.color = Color.white;
            Frame.spriteName = "Icon_back_Case";

            int table_id = _td.GetValueInt(ItemTableKey.id);

            // Upgrade materials hide the background and use the piece sprite and frame for their
            // id. They return before the rarity tint, so the frame stays white.
            if(type == ItemTable.ItemType.UpgradeMaterial) 
            {
                Back.gameObject.SetActive(false);
                Icon.gameObject.SetActive(true);
                Icon.spriteName = DataInfoExtractor.GetPiceSpriteName(table_id);
                Frame.spriteName = DataInfoExtractor.GetFrameSpriteName(table_id);
                return;
            }
            else if(type == ItemTable.ItemType.SoulStone)
            {
                Charcter.gameObject.SetActive(true);

                var characterData = GameDataRepository.Inst.GetCharacterTableData(_td.GetValueInt(ItemTableKey.servant_id));

                // Without a character row for servant_id, the item's own icon is used as the
                // portrait.
                if(characterData == null) 
                {
                    Charcter.spriteName = _td.GetValue(ItemTableKey.icon);
                }
                else 
                {
                    Charcter.spriteName = characterData.GetValue(CharacterTableKey.character_icon);
                }
            }
            else 
            {
                Icon.gameObject.SetActive(true);
                Icon.spriteName = _td.GetValue(ItemTableKey.icon);
            }

            // Soul stones and every type that did not return above tint both frame and background
            // with the rarity color.
            Color color = ServantTable.GetRarityColor((ServantTable.RarityType)_td.GetValueInt(ItemTableKey.rarity_type));
            Frame.color = color;
            Back.color = color;
        }

        /// <summary>
        /// The evolution-material lookup and piece check use item's table id, but icon, type,
        /// servant and rarity come from _td. So _td should be the row for that same id.
        /// </summary>
        public void SetData(AData _td)
        {
            bool bEvolutionMaterial = false;
            DataInfoExtractor.EvolutionMaterialInfo _emi = DataInfoExtractor.GetEvolutionMaterialInfo(item.ItemInfo.tableID);
            if(_emi != null)
            {
                bEvolutionMaterial = true;
            }
            else
            {
                bEvolutionMaterial = false;
            }

            // For an evolution material nothing below shows the icon or portrait, so the frame
            // stays the plain white case and the material slot carries the content.
            Icon.gameObject.SetActive(false);
			Charcter.gameObject.SetActive(false);
            Frame.color = Color.white;
            Frame.spriteName = "Icon_back_Case";

            if(mMaterialSlot != null)
            {
                mMaterialSlot.gameObject.SetActive(bEvolutionMaterial);
                if(bEvolutionMaterial)
                {
                    mMaterialSlot.Init(_emi);
                }
            }


            if(!bEvolutionMaterial)
            {
                bool bPice = DataInfoExtractor.IsPice(item.ItemInfo.tableID);
                if(!bPice)
                {
                    // Type value 1 draws a character portrait; any other type draws the plain
                    // icon.
                    if(_td.GetValueInt(ItemTableKey.type) == 1 && Charcter != null)
                    {
                        Charcter.gameObject.SetActive(true);

                        var characterData = GameDataRepository.Inst.GetCharacterTableData(_td.GetValueInt(ItemTableKey.servant_id));

                        if(characterData == null) 
                        {
                            Charcter.spriteName = _td.GetValue(ItemTableKey.icon);
                        }
                        else 
                        {
                            Charcter.spriteName = characterData.GetValue(CharacterTableKey.character_icon);
                        }
                    }
                    else
                    {
                        Icon.gameObject.SetActive(true);
                        Icon.spriteName = _td.GetValue(ItemTableKey.icon);
                    }

                    int rarity = _td.GetValueInt(ItemTableKey.rarity_type);
                    Color _color = ServantTable.GetRarityColor((ServantTable.RarityType)rarity);
                    Frame.color = _color;
                    Back.color = _color;
                }
                else
                {
                    // Pieces keep the white frame tint and get no rarity color.
                    Icon.gameObject.SetActive(true);
                    Icon.spriteName = DataInfoExtractor.GetPiceSpriteName(item.ItemInfo.tableID);
                    Frame.spriteName = DataInfoExtractor.GetFrameSpriteName(item.ItemInfo.tableID);
                }
            }
        }

        public void SetData(int _TableId)
        {
            // Replaces any record the cell held, which also drops a previous selection flag.
            item = new Item(_TableId);
            SetData(GameDataRepository.Inst.GetItemTableData(item.ItemInfo.tableID));

            if(Count != null)
            {
                Count.text = "x" + item.ItemInfo.stackCount.ToString();
            }
        }
        // Inventory Count
        public void SetDataInvenUI(int _TableId, int _Count)
        {
            SetData(_TableId);
            // Overwrites the count that SetData(int) just wrote with the given value.
            Count.text = "x" + _Count.ToString();
        }

        public void SetData()
        {
            SetData(GameDataRepository.Inst.GetItemTableData(item.ItemInfo.tableID));

            // The selection marker is optional; when present, it mirrors the record's flag.
            if(mSelect != null)
                mSelect.SetActive(item.GetSelect());

            Count.text = "x" + item.ItemInfo.stackCount.ToString();
            // Adds the click route on the first draw. Later draws of the same cell rewrite the
            // method name on the existing handler instead of adding another one.
            if(transform.GetComponent<UIClickEvent>() == null)
            {
                UIClickEvent.AddSendMsgEvent(true, this.gameObject, this.gameObject, "OnClickItemIcon");
            }
            else
            {
                var uiClick = transform.GetComponent<UIClickEvent>();
                Param _param = (Param)uiClick.signalOnClick.functions[0];
                _param.param2 = "OnClickItemIcon";
            }
		}

        public void SetData(int _TableId, int _Count)
        {
            // Like SetData(int) followed by a fixed count, but this overload also wires the click
            // route.
            item = new Item(_TableId);
            SetData(GameDataRepository.Inst.GetItemTableData(item.ItemInfo.tableID));
            Count.text = "x" + _Count.ToString();

            if(transform.GetComponent<UIClickEvent>() == null)
            {
                UIClickEvent.AddSendMsgEvent(true, this.gameObject, this.gameObject, "OnClickItemIcon");
            }
            else
            {
                var uiClick = transform.GetComponent<UIClickEvent>();
                Param _param = (Param)uiClick.signalOnClick.functions[0];
                _param.param2 = "OnClickItemIcon";
            }
        }

		/// <summary>
		/// Redraws from the current record, for example after its selection changed. Does nothing
		/// before a record is set.
		/// </summary>
		public void Refresh()
		{
			if(item != null)
			{
				SetData();
			}
		}

		void OnClickItemIcon()
		{
			if(item != null)
			{
				// Marks the record selected without redrawing mSelect. Refresh or the next
				// UpdateData makes the marker show it.
				item.SetSelect(true);
				LobbySceneLogic.Inst.invenUpperObject.mInventoryUI.OnClickItem(item);
			}
		}
    }
}
