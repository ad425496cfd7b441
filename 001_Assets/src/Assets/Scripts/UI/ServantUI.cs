/*
 * Binds a servant's or skill's table data to a widget prefab through UILabel, UISprite and UIGrid
 * components. Each Info entry pairs a StatType key with a scene object. The Set overloads look
 * that key up in elements and write text, sprite names, colors, star counts or bar widths onto the
 * object. Init, InitExp, Init2 through Init5 and Clear4 are separate fill routines that write
 * different subsets of elements. Each reads rows through Servant accessors, GameDataRepository or
 * a passed table row, then calls Set. The only state kept between calls is the last parsed class
 * type.
 */
using UnityEngine;
using static Fensanix.Util;

namespace Torvaria
{
	public class ServantUI : MonoBehaviour 
	{
		/// <summary>
		/// One bindable widget: the key it answers to and the object whose components the Set
		/// methods write. It is serializable so the elements array can be filled in the Unity
		/// Inspector.
		/// </summary>
		[System.Serializable]
		public class Info
		{
			public ServantUI.StatType statType;
			public GameObject obj;
			/// <summary>
			/// Writes to whichever component the object has, preferring UILabel text over the
			/// UISprite sprite name. With neither component, the call does nothing. The same string
			/// therefore becomes a caption on a label and a sprite name on a sprite.
			/// </summary>
			public void Set(string _value)
			{
				Component comp = obj.GetComponent (typeof(UILabel));
				if(comp != null) {
					((UILabel)comp).text = _value;
					return;
				}
				comp = obj.GetComponent (typeof(UISprite));
				if(comp != null) {
					((UISprite)comp).spriteName = _value;
					return;
				}
			}
			/// <summary>
			/// Assigns a sprite and tints it white with the given alpha. An alpha of 0 hides the
			/// sprite but keeps its name, and 1 shows it untinted. The object needs a UISprite, or
			/// the member access throws.
			/// </summary>
			public void Set(string _value, float _alpha)
			{
				obj.GetComponent<UISprite>().spriteName = _value;
				obj.GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, _alpha);
			}
			public void Set(string _value, Color _colorTop, Color _colorBottom)
			{
				obj.GetComponent<UILabel>().text = _value;
				obj.GetComponent<UILabel>().gradientTop = _colorTop;
				obj.GetComponent<UILabel>().gradientBottom = _colorBottom;
			}
			/// <summary>
			/// Changes only gradientTop; gradientBottom keeps whatever it had before.
			/// </summary>
			public void Set(string _value, Color _color)
			{
				obj.GetComponent<UILabel>().text = _value;
				obj.GetComponent<UILabel>().gradientTop = _color;
			}
			public void Set(Color _color)
			{
				obj.GetComponent<UISprite>().color = _color;
			}
			/// <summary>
			/// Treats each child as one star and activates the first grade children in transform
			/// order, hiding the rest. For example, grade 3 with five children shows children 0 to
			/// 2. Zero or a negative grade hides every star. Reposition then lays out the UIGrid
			/// again after the visibility change, so the object must have a UIGrid.
			/// </summary>
			public void SetGradeStar(int grade)
			{
				foreach (Transform child in obj.transform) {
					if (grade > 0) {
						child.gameObject.SetActive(true);
					} else {
						child.gameObject.SetActive(false);
					}
					grade--;
				}

				obj.GetComponent<UIGrid>().Reposition();
			}

			/// <summary>
			/// The object's name must parse as a float giving the bar's full width, and the new
			/// width is that value times the ratio, truncated. For example, a bar named "200" at
			/// scale 0.375 gets width 75. A ratio of exactly 0 deactivates the bar instead of
			/// sizing it.
			/// </summary>
			public void SetBar(float _scale)
			{
				if(_scale == 0.0f)
				{
					obj.SetActive(false);
					return;
				}
				obj.SetActive(true);
				obj.GetComponent<UISprite>().width = (int)(float.Parse(obj.name) * _scale);
			}
		}

		/// <summary>
		/// Keys linking each Info entry to a value slot; the code only ever compares them.
		/// </summary>
		public enum StatType
		{
			Name = 0,
			Icon,
			ClassType,
			Level,
			GradeStar,
			Rarity,
			Exp,
			ExpMax,
			ExpBar,
			StoneCount,
			StoneCountBar,
			HP,
			MoveSpeed,
			AtkSpeed,
			ResistPhysical,
			ResistMagic,
			Atkdmg,
			SlotIcon1,
			SlotIcon2,
			SlotIcon3,
			SlotIcon4,
			SlotIcon5,
			SlotIcon6,
			SlotIconStatus1,
			SlotIconStatus2,
			SlotIconStatus3,
			SlotIconStatus4,
			SlotIconStatus5,
			SlotIconStatus6,
			SlotSkillName_1,
			SlotSkillName_2,
			SlotSkillName_3,
			SlotSkillName_4,
			SlotSkillName_5,
			Gold,
			/// <summary>
			/// Values run on from Name = 0: Gold is 34, Remark1 to Remark5 are 35 to 39, Selected
			/// is 40 and Remark6 is 41. Unity serializes statType as this integer, so reordering
			/// members would remap existing prefab entries.
			/// </summary>
			Remark1, Remark2, Remark3, Remark4, Remark5, Selected, Remark6, Remark7, Remark8, Remark9, Remark10,
			Cover,
			IconGray,
			Desc
		}

		/// <summary>
		/// If two entries share a key, only the first is ever used, both by GetInfo and by the
		/// string Set.
		/// </summary>
		public ServantUI.Info[] elements;
		/// <summary>
		/// Class type last parsed by Set(ClassType, ...); it stays 0 until that call.
		/// </summary>
		int classType;

		public int GetClassType()
		{
			return classType;
		}

		/// <summary>
		/// Linear scan that returns the first entry with the key, or null. The color and alpha Set
		/// overloads dereference the result directly, so their key must exist in elements. The
		/// Icon, Remark1, Remark2 and Cover lookups in the Init methods need the same.
		/// </summary>
		public ServantUI.Info GetInfo(ServantUI.StatType _statType)
		{
			foreach (Info data in elements) {
				if(data.statType == _statType)
				{
					return data;
				}
			}
			return null;
		}

		public void Set(ServantUI.StatType _statType, string _value, float _alpha)
		{
			GetInfo(_statType).Set(_value, _alpha);
		}
		public void Set(ServantUI.StatType _statType, string _value, Color _colorTop, Color _colorBottom)
		{
			GetInfo(_statType).Set(_value, _colorTop, _colorBottom);
		}
		public void Set(ServantUI.StatType _statType, string _value, Color _color)
		{
			GetInfo(_statType).Set(_value, _color);
		}
		public void Set(ServantUI.StatType _statType, Color _color)
		{
			GetInfo(_statType).Set(_color);
		}
		/// <summary>
		/// Parses the value according to the key. ClassType must be an integer string, which is
		/// stored in classType and replaced by its type icon. GradeStar must be an integer star
		/// count, and ExpBar and StoneCountBar a float ratio for SetBar. Any other key writes the
		/// raw string. Unlike the other overloads, a key missing from elements is skipped silently,
		/// while a non-numeric value for a parsed key throws FormatException.
		/// </summary>
		public void Set(ServantUI.StatType _statType, string _value)
		{
			foreach (Info data in elements) {
				if(data.statType == _statType)
				{
					if(_statType == StatType.ClassType)
					{
						classType = int.Parse(_value);
						data.Set(ServantTable.GetServantTypeIcon(classType));
					}
					else if(_statType == StatType.GradeStar)
					{
						data.SetGradeStar(int.Parse(_value));
					}
					else if(_statType == StatType.ExpBar || _statType == ServantUI.StatType.StoneCountBar)
					{
						data.SetBar(float.Parse(_value));
					}
					else
					{
						data.Set(_value);
					}
					break;
				}
			}
		}
		
		/// <summary>
		/// Fills a card from a character row, with _flag choosing the layout rather than naming a
		/// value. Selected adds the six equipment slot icons and statuses. StoneCountBar draws a
		/// grayed card with stone progress and never reads _servant. Any other value draws the
		/// plain owned card. Icon, name and class type are written first in every case.
		/// </summary>
		public void Init(Fensanix.ANewGDR.AData _td, Servant _servant, StatType _flag)
		{
			GetInfo(StatType.Icon).obj.GetComponent<UIReuseSprite>().spriteName = _td.GetValue(CharacterTableKey.character_icon);
			Set(StatType.Name, _td.GetValue(CharacterTableKey.character_name));
			Set(StatType.ClassType, _td.GetValueInt(CharacterTableKey.class_type).ToString());
			if(_flag == ServantUI.StatType.Selected)
			{
				Set(StatType.Level, "Lv."+ (_servant.level).ToString());
				Set(StatType.GradeStar, (_servant.grade).ToString());
				GetInfo(StatType.Icon).obj.GetComponent<UIReuseSprite>().GrayScale(false);
				
				Fensanix.ANewGDR.AData servantRarityTableData = _servant.GetServantRarityTableData();
				int rarityType = servantRarityTableData.GetValueInt(ServantRarityTableKey.rarity_type);
				Set(StatType.Cover, ServantTable.GetRarityColor((ServantTable.RarityType)rarityType));
				GetInfo(StatType.Remark1).obj.SetActive(true);
				GetInfo(StatType.Remark2).obj.SetActive(false);
				// Slots 0 to 5 feed SlotIcon1 to SlotIcon6 and SlotIconStatus1 to SlotIconStatus6
				// in order, so servantSlot needs at least six entries. Each icon's alpha comes
				// from the slot's tableID, while its status uses tableIDPreloaded.
				Fensanix.ANewGDR.AData itemTD1 = _servant.servantSlot[0].GetTableDataPreloaded();
				Fensanix.ANewGDR.AData itemTD2 = _servant.servantSlot[1].GetTableDataPreloaded();
				Fensanix.ANewGDR.AData itemTD3 = _servant.servantSlot[2].GetTableDataPreloaded();
				Fensanix.ANewGDR.AData itemTD4 = _servant.servantSlot[3].GetTableDataPreloaded();
				Fensanix.ANewGDR.AData itemTD5 = _servant.servantSlot[4].GetTableDataPreloaded();
				Fensanix.ANewGDR.AData itemTD6 = _servant.servantSlot[5].GetTableDataPreloaded();
				Set(StatType.SlotIcon1, itemTD1.GetValue(ItemTableKey.icon), ServantTable.GetSlotIconAlpha(_servant.servantSlot[0].tableID));
				Set(StatType.SlotIcon2, itemTD2.GetValue(ItemTableKey.icon), ServantTable.GetSlotIconAlpha(_servant.servantSlot[1].tableID));
				Set(StatType.SlotIcon3, itemTD3.GetValue(ItemTableKey.icon), ServantTable.GetSlotIconAlpha(_servant.servantSlot[2].tableID));
				Set(StatType.SlotIcon4, itemTD4.GetValue(ItemTableKey.icon), ServantTable.GetSlotIconAlpha(_servant.servantSlot[3].tableID));
				Set(StatType.SlotIcon5, itemTD5.GetValue(ItemTableKey.icon), ServantTable.GetSlotIconAlpha(_servant.servantSlot[4].tableID));
				Set(StatType.SlotIcon6, itemTD6.GetValue(ItemTableKey.icon), ServantTable.GetSlotIconAlpha(_servant.servantSlot[5].tableID));
				// An equipped slot always shows Equiped; otherwise the status comes from the
				// slot's item id and the servant's level.
				ServantTable.SlotIconStatus iconStatus1 = _servant.servantSlot[0].IsEquiped()? ServantTable.SlotIconStatus.Equiped : ServantTable.GetSlotIconStatus(_servant.servantSlot[0].tableIDPreloaded, _servant.level);
				ServantTable.SlotIconStatus iconStatus2 = _servant.servantSlot[1].IsEquiped()? ServantTable.SlotIconStatus.Equiped : ServantTable.GetSlotIconStatus(_servant.servantSlot[1].tableIDPreloaded, _servant.level);
				ServantTable.SlotIconStatus iconStatus3 = _servant.servantSlot[2].IsEquiped()? ServantTable.SlotIconStatus.Equiped : ServantTable.GetSlotIconStatus(_servant.servantSlot[2].tableIDPreloaded, _servant.level);
				ServantTable.SlotIconStatus iconStatus4 = _servant.servantSlot[3].IsEquiped()? ServantTable.SlotIconStatus.Equiped : ServantTable.GetSlotIconStatus(_servant.servantSlot[3].tableIDPreloaded, _servant.level);
				ServantTable.SlotIconStatus iconStatus5 = _servant.servantSlot[4].IsEquiped()? ServantTable.SlotIconStatus.Equiped : ServantTable.GetSlotIconStatus(_servant.servantSlot[4].tableIDPreloaded, _servant.level);
				ServantTable.SlotIconStatus iconStatus6 = _servant.servantSlot[5].IsEquiped()? ServantTable.SlotIconStatus.Equiped : ServantTable.GetSlotIconStatus(_servant.servantSlot[5].tableIDPreloaded, _servant.level);
				Set(StatType.SlotIconStatus1, ServantTable.GetSlotIconStatusImage(iconStatus1));
				Set(StatType.SlotIconStatus2, ServantTable.GetSlotIconStatusImage(iconStatus2));
				Set(StatType.SlotIconStatus3, ServantTable.GetSlotIconStatusImage(iconStatus3));
				Set(StatType.SlotIconStatus4, ServantTable.GetSlotIconStatusImage(iconStatus4));
				Set(StatType.SlotIconStatus5, ServantTable.GetSlotIconStatusImage(iconStatus5));
				Set(StatType.SlotIconStatus6, ServantTable.GetSlotIconStatusImage(iconStatus6));
			}
			else if(_flag == ServantUI.StatType.StoneCountBar)
			{
				// Unowned layout: empty level text, all stars hidden, a gray icon and the Normal
				// rarity color, with Remark2 shown instead of Remark1.
				Set(StatType.Level, string.Empty);
				Set(StatType.GradeStar, "0");
				GetInfo(StatType.Icon).obj.GetComponent<UIReuseSprite>().GrayScale(true);
				Set(StatType.Cover, ServantTable.GetRarityColor(ServantTable.RarityType.Normal));
				GetInfo(StatType.Remark1).obj.SetActive(false);
				GetInfo(StatType.Remark2).obj.SetActive(true);

				// 여기서 정수 구하기
				Inventory.Item item = References._GamerData.Inven.InInvenToCharacterID( _td.GetValueInt(  CharacterTableKey.id ) );
				int itemCount = item != null ? item.stackCount : 0;
				int totalItemCount = 0;
				for( int i = 1 ; i <= _td.GetValueInt( CharacterTableKey.grade ) ; i++ )
				{
					totalItemCount += CostTable.GetStoneMax( i );
				}

				float bar = (float)itemCount / ((float)totalItemCount);
				Set(StatType.StoneCount, itemCount+"/"+totalItemCount);
				Set(StatType.StoneCountBar, (bar > 1.0f ? 1.0f : bar).ToString());
			}
			else
			{
				// Default layout: the same as Selected but without slots, and with Remark1 and
				// Remark2 both hidden.
				Set(StatType.Level, "Lv."+ (_servant.level).ToString());
				Set(StatType.GradeStar, (_servant.grade).ToString());
				GetInfo(StatType.Icon).obj.GetComponent<UIReuseSprite>().GrayScale(false);
				
				Fensanix.ANewGDR.AData servantRarityTableData = _servant.GetServantRarityTableData();
				int rarityType = servantRarityTableData.GetValueInt(ServantRarityTableKey.rarity_type);
				Set(StatType.Cover, ServantTable.GetRarityColor((ServantTable.RarityType)rarityType));
				GetInfo(StatType.Remark1).obj.SetActive(false);
				GetInfo(StatType.Remark2).obj.SetActive(false);
			}
		}

		/// <summary>
		/// Writes the same fields as the default Init layout, but the level shown is expWater.Level
		/// instead of level.
		/// </summary>
		public void InitExp(Fensanix.ANewGDR.AData _td, Servant _servant)
		{
			GetInfo(StatType.Icon).obj.GetComponent<UIReuseSprite>().spriteName = _td.GetValue(CharacterTableKey.character_icon);
			Set(StatType.Name, _td.GetValue(CharacterTableKey.character_name));
			Set(StatType.ClassType, _td.GetValueInt(CharacterTableKey.class_type).ToString());
			Set(StatType.Level, "Lv."+ (_servant.expWater.Level).ToString());
			Set(StatType.GradeStar, (_servant.grade).ToString());
			GetInfo(StatType.Icon).obj.GetComponent<UIReuseSprite>().GrayScale(false);

			Fensanix.ANewGDR.AData servantRarityTableData = _servant.GetServantRarityTableData();
			int rarityType = servantRarityTableData.GetValueInt(ServantRarityTableKey.rarity_type);
			Set(StatType.Cover, ServantTable.GetRarityColor((ServantTable.RarityType)rarityType));
			GetInfo(StatType.Remark1).obj.SetActive(false);
			GetInfo(StatType.Remark2).obj.SetActive(false);
		}

		/// <summary>
		/// Detail fill built from the servant's own table rows, with _power shown unchanged in
		/// Remark9. Level is written without the "Lv." prefix here. Exp reads "current / required",
		/// for example "120 / 500".
		/// </summary>
		public void Init2(Servant _servant, int _power)
		{
			Fensanix.ANewGDR.AData characterTD = _servant.GetCharacterTableData();
			Fensanix.ANewGDR.AData baseParamTD = _servant.GetBaseParamTableData();
			Set(StatType.ClassType, characterTD.GetValueInt( CharacterTableKey.class_type).ToString());
			Set(StatType.Desc, characterTD.GetValue( CharacterTableKey.history_desc));
			string iconPath = characterTD.GetValue(CharacterTableKey.character_icon);
			Set(StatType.Level, _servant.level.ToString());
			Set(StatType.Remark9, _power.ToString());

			Fensanix.ANewGDR.AData levelTD = _servant.GetLevelTableData();
			Fensanix.ANewGDR.AData servantSlotTD = _servant.GetServantSlotTableData();

			Set(StatType.Exp, _servant.exp + " / " + levelTD.GetValueInt(LevelTableKey.exp));

			// Slot item ids come from the servant's slot table row, so the icons and statuses
			// follow that row. The alpha and the equipped check still come from servantSlot[0] to
			// servantSlot[5].
			int slotID1 = servantSlotTD.GetValueInt(ServantSlotTableKey.item1_id);
			int slotID2 = servantSlotTD.GetValueInt(ServantSlotTableKey.item2_id);
			int slotID3 = servantSlotTD.GetValueInt(ServantSlotTableKey.item3_id);
			int slotID4 = servantSlotTD.GetValueInt(ServantSlotTableKey.item4_id);
			int slotID5 = servantSlotTD.GetValueInt(ServantSlotTableKey.item5_id);
			int slotID6 = servantSlotTD.GetValueInt(ServantSlotTableKey.item6_id);
			Fensanix.ANewGDR.AData itemTD1 = GameDataRepository.Inst.GetItemTableData(slotID1);
			Fensanix.ANewGDR.AData itemTD2 = GameDataRepository.Inst.GetItemTableData(slotID2);
			Fensanix.ANewGDR.AData itemTD3 = GameDataRepository.Inst.GetItemTableData(slotID3);
			Fensanix.ANewGDR.AData itemTD4 = GameDataRepository.Inst.GetItemTableData(slotID4);
			Fensanix.ANewGDR.AData itemTD5 = GameDataRepository.Inst.GetItemTableData(slotID5);
			Fensanix.ANewGDR.AData itemTD6 = GameDataRepository.Inst.GetItemTableData(slotID6);

			Set(StatType.SlotIcon1, itemTD1.GetValue(ItemTableKey.icon), ServantTable.GetSlotIconAlpha(_servant.servantSlot[0].tableID));
			Set(StatType.SlotIcon2, itemTD2.GetValue(ItemTableKey.icon), ServantTable.GetSlotIconAlpha(_servant.servantSlot[1].tableID));
			Set(StatType.SlotIcon3, itemTD3.GetValue(ItemTableKey.icon), ServantTable.GetSlotIconAlpha(_servant.servantSlot[2].tableID));
			Set(StatType.SlotIcon4, itemTD4.GetValue(ItemTableKey.icon), ServantTable.GetSlotIconAlpha(_servant.servantSlot[3].tableID));
			Set(StatType.SlotIcon5, itemTD5.GetValue(ItemTableKey.icon), ServantTable.GetSlotIconAlpha(_servant.servantSlot[4].tableID));
			Set(StatType.SlotIcon6, itemTD6.GetValue(ItemTableKey.icon), ServantTable.GetSlotIconAlpha(_servant.servantSlot[5].tableID));


			ServantTable.SlotIconStatus iconStatus1 = _servant.servantSlot[0].IsEquiped()? ServantTable.SlotIconStatus.Equiped : ServantTable.GetSlotIconStatus(slotID1, _servant.level);
			ServantTable.SlotIconStatus iconStatus2 = _servant.servantSlot[1].IsEquiped()? ServantTable.SlotIconStatus.Equiped : ServantTable.GetSlotIconStatus(slotID2, _servant.level);
			ServantTable.SlotIconStatus iconStatus3 = _servant.servantSlot[2].IsEquiped()? ServantTable.SlotIconStatus.Equiped : ServantTable.GetSlotIconStatus(slotID3, _servant.level);
			ServantTable.SlotIconStatus iconStatus4 = _servant.servantSlot[3].IsEquiped()? ServantTable.SlotIconStatus.Equiped : ServantTable.GetSlotIconStatus(slotID4, _servant.level);
			ServantTable.SlotIconStatus iconStatus5 = _servant.servantSlot[4].IsEquiped()? ServantTable.SlotIconStatus.Equiped : ServantTable.GetSlotIconStatus(slotID5, _servant.level);
			ServantTable.SlotIconStatus iconStatus6 = _servant.servantSlot[5].IsEquiped()? ServantTable.SlotIconStatus.Equiped : ServantTable.GetSlotIconStatus(slotID6, _servant.level);
			Set(StatType.SlotIconStatus1, ServantTable.GetSlotIconStatusImage(iconStatus1));
			Set(StatType.SlotIconStatus2, ServantTable.GetSlotIconStatusImage(iconStatus2));
			Set(StatType.SlotIconStatus3, ServantTable.GetSlotIconStatusImage(iconStatus3));
			Set(StatType.SlotIconStatus4, ServantTable.GetSlotIconStatusImage(iconStatus4));
			Set(StatType.SlotIconStatus5, ServantTable.GetSlotIconStatusImage(iconStatus5));
			Set(StatType.SlotIconStatus6, ServantTable.GetSlotIconStatusImage(iconStatus6));

			// Remark1 to Remark6 carry each slot's status caption in slot order. Selected sits
			// between Remark5 and Remark6 in StatType, but Remark6 still takes the sixth slot.
			Set(StatType.Remark1, ServantTable.GetSlotIconStatusLabel2(iconStatus1));
			Set(StatType.Remark2, ServantTable.GetSlotIconStatusLabel2(iconStatus2));
			Set(StatType.Remark3, ServantTable.GetSlotIconStatusLabel2(iconStatus3));
			Set(StatType.Remark4, ServantTable.GetSlotIconStatusLabel2(iconStatus4));
			Set(StatType.Remark5, ServantTable.GetSlotIconStatusLabel2(iconStatus5));
			Set(StatType.Remark6, ServantTable.GetSlotIconStatusLabel2(iconStatus6));

			Inventory.Item item = _servant.GetStoneInfo();
			int itemCount = item != null ? item.stackCount : 0;
			// At or above gradeMax there is no next grade, which is marked with -1; otherwise the
			// target is the stone cost for grade + 1. For example, at grade 2 with GetStoneMax(3)
			// returning 40 and 10 stones held, the label reads "10/40" and the bar 0.25.
			int maxCount = _servant.grade >= ServantTable.gradeMax? -1 : CostTable.GetStoneMax(_servant.grade + 1);
			Fensanix.ANewGDR.AData servantRarityTableData = _servant.GetServantRarityTableData();
			int rarityLv = servantRarityTableData.GetValueInt(ServantRarityTableKey.rarity_level);
			// Appends " +N" when the rarity level is above zero, so level 2 gives "Name +2" and
			// level 0 adds nothing.
			Set(StatType.Name, characterTD.GetValue( CharacterTableKey.character_name) + (rarityLv > 0? " +" +rarityLv.ToString() : string.Empty));

			int RarityType = servantRarityTableData.GetValueInt(ServantRarityTableKey.rarity_type);
			// Here Cover gets a sprite name built from rarityId through the string Set, where the
			// other fills set its color. A label on that element would take this text instead of
			// the sprite.
			Set(StatType.Cover, "rarity"+_servant.rarityId);


			// Only the non-MAX branch reads bar; at MAX the label reads "MAX" and the bar is drawn
			// full.
			float bar = ((float)itemCount / ((float)maxCount));
			if(maxCount == -1)
			{
				Set(StatType.StoneCount, "MAX");
				Set(StatType.StoneCountBar, "1");
			}
			else
			{
				Set(StatType.StoneCount, itemCount+"/"+maxCount);
				Set(StatType.StoneCountBar, (bar > 1.0f ? 1.0f : bar).ToString());
			}
		}

		/// <summary>
		/// Fills a skill row. When flag is true, the icon is shown in color and Remark1 and Remark2
		/// are visible. When it is false, the icon is grayed and both are hidden.
		/// </summary>
		public void Init3(Fensanix.ANewGDR.AData _td, int level, bool flag, int index)
		{
			Set(StatType.Name, _td.GetValue(SkillTableKey.name));
			GetInfo(StatType.Icon).obj.GetComponent<UIReuseSprite>().GrayScale(!flag);
			GetInfo(StatType.Icon).obj.GetComponent<UIReuseSprite>().spriteName = _td.GetValue(SkillTableKey.icon_path);
			GetInfo(StatType.Remark1).obj.SetActive(flag);
			GetInfo(StatType.Remark2).obj.SetActive(flag);


			if(flag == true)
			{
				// The cost depends on the skill's index and level. {0:N0} formats it with group
				// separators, so 12000 becomes "12,000" under an English culture.
				int gold  = ServantTable.GetSkillGold( index, level);
				Set(StatType.Level, level.ToString());
				Set(StatType.Gold, string.Format("{0:N0}", gold));
			}
			else
			{
				// Indexes above 1 shift down by one before becoming a RarityType: 0 and 1 map to
				// themselves, 2 maps to 1 and 3 maps to 2. The resulting color name prefixes the
				// StringTable entry "UnLockAt".
				int _index = index;
				if(_index > 1)
				_index--;
				string rarityColor = ServantTable.GetRarityColorName((ServantTable.RarityType)_index);
				Set(StatType.Level, "0");
				Set(StatType.Gold, rarityColor+StringTable.Get( "UnLockAt" ) );
			}
		}

		/// <summary>
		/// Compact fill from the servant alone. Icon goes through the string Set, so whichever
		/// sprite or label that element has receives the icon name. Selected is optional here and
		/// is toggled by _flag only when present.
		/// </summary>
		public void Init4(Servant _servant, bool _flag)
		{
			Fensanix.ANewGDR.AData characterTD = _servant.GetCharacterTableData();
			Set(StatType.Name, characterTD.GetValue(CharacterTableKey.character_name));
			Set(StatType.Icon, characterTD.GetValue(CharacterTableKey.character_icon));
			Set(StatType.Level, "Lv."+ (_servant.level).ToString());
			Set(StatType.GradeStar, (_servant.grade).ToString());
			Fensanix.ANewGDR.AData servantRarityTableData = _servant.GetServantRarityTableData();
			int rarityType = servantRarityTableData.GetValueInt(ServantRarityTableKey.rarity_type);
			Set(StatType.Cover, ServantTable.GetRarityColor((ServantTable.RarityType)rarityType));

			ServantUI.Info info = GetInfo(StatType.Selected);
			if(info != null)
			{
				info.obj.SetActive(_flag);
			}
		}

		/// <summary>
		/// Empties a card filled by Init4: no name, icon or level, and all stars hidden. Cover
		/// keeps its current sprite but drops to alpha 0, which makes it invisible.
		/// </summary>
		public void Clear4()
		{
			Set(StatType.Name, string.Empty);
			Set(StatType.Icon, string.Empty);
			Set(StatType.Level, string.Empty);
			Set(StatType.GradeStar, "0");
			Set(StatType.Cover, GetInfo(StatType.Cover).obj.GetComponent<UISprite>().spriteName, 0.0f);
		}

		/// <summary>
		/// Describes a slot table row. The rarity row found through rarity_id gives the name, a
		/// color name with "+1" appended at rarity level 1 and nothing at level 0. The name is
		/// drawn in the rarity color at both gradient ends.
		/// </summary>
		public void Init5(Fensanix.ABDR.TableData _td)
		{
			int rarityId = _td.GetValueInt(ServantSlotTableKey.rarity_id);
			Fensanix.ANewGDR.AData servantRarityTD = GameDataRepository.Inst.GetServantRarityTableData(rarityId);
			int rarityType = servantRarityTD.GetValueInt(ServantRarityTableKey.rarity_type);
			int rarityLv = servantRarityTD.GetValueInt(ServantRarityTableKey.rarity_level);
			string nameRarity = ServantTable.GetRarityColorName((ServantTable.RarityType)rarityType) + (rarityLv == 0? string.Empty : "+"+rarityLv);
			Color colorString = ServantTable.GetRarityColor((ServantTable.RarityType)rarityType);
			Set(StatType.Name, nameRarity, colorString, colorString);

			// Each of the six item ids gives one icon for SlotIcon1 to SlotIcon6 in order. They go
			// through the string Set, so no alpha is applied.
			string slotItem1Path = GameDataRepository.Inst.GetItemTableData(_td.GetValueInt(ServantSlotTableKey.item1_id)).GetValue( ItemTableKey.icon);
			string slotItem2Path = GameDataRepository.Inst.GetItemTableData(_td.GetValueInt(ServantSlotTableKey.item2_id)).GetValue( ItemTableKey.icon );
			string slotItem3Path = GameDataRepository.Inst.GetItemTableData(_td.GetValueInt(ServantSlotTableKey.item3_id)).GetValue( ItemTableKey.icon );
			string slotItem4Path = GameDataRepository.Inst.GetItemTableData(_td.GetValueInt(ServantSlotTableKey.item4_id)).GetValue( ItemTableKey.icon );
			string slotItem5Path = GameDataRepository.Inst.GetItemTableData(_td.GetValueInt(ServantSlotTableKey.item5_id)).GetValue( ItemTableKey.icon );
			string slotItem6Path = GameDataRepository.Inst.GetItemTableData(_td.GetValueInt(ServantSlotTableKey.item6_id)).GetValue( ItemTableKey.icon );
			Set(StatType.SlotIcon1, slotItem1Path);
			Set(StatType.SlotIcon2, slotItem2Path);
			Set(StatType.SlotIcon3, slotItem3Path);
			Set(StatType.SlotIcon4, slotItem4Path);
			Set(StatType.SlotIcon5, slotItem5Path);
			Set(StatType.SlotIcon6, slotItem6Path);
		}
	}
}
