/*
 * Holds column keys for the item upgrade, level, grade-up, limit, grade, random option, parameter,
 * attendance and event reward tables. It also holds ItemTable, which maps item enums to rows and
 * builds display strings. ItemTable reads rows through GameDataRepository. It turns Stat parameter
 * arrays into "label : value" lines labelled by StringTable.GetStat, and formats random options
 * with a grade-based prefix. Equipment positions are packed into indices 0–10 by
 * GetItemZeroBasedIndex, matching GetNumSlots.
 */
using UnityEngine;
using System.Collections.Generic;
using static Fensanix.ANewGDR;


//! 성장시키기 관련 잡다한 테이블들..
namespace Torvaria
{
	public static class ItemUpgradeTableKey {
		/// <summary>
		/// These are the first upgrade-table row ids per rarity, and ItemTable adds the grade to
		/// the three- and four-star starts. Rows 2, 3 and 4 lie between the rarity-three and
		/// rarity-four starts.
		/// </summary>
		public static readonly int rarity_two_start   = 1;
		public static readonly int rarity_three_start = 2;
		public static readonly int rarity_four_start  = 5;

		// ID,RARITY_ID,UPGRADE_EXP,COST,MAX_COST,ATK_SPEED,MOVE_SPEED,DMG_PHYSICAL,DMG_MAGIC,RES_PHYSICAL,RES_MAGIC,RES_COLD,RES_FIRE,RES_ELEC,RES_SLOW,RES_STUN,HP_MAX,HP_RESTORE,GAUGE_UP,GAUGE_RESTORE,PIERCE_RATE,EVASION,CRI_RATE,CRI_DMG

		public static readonly string ID = "ID";
		public static readonly string RARITY_ID = "RARITY_ID";
		
		public static readonly string UPGRADE_EXP = "UPGRADE_EXP";
		public static readonly string COST      = "COST";
		public static readonly string MAX_COST  = "MAX_COST";
		public static readonly string ATK_SPEED = "ATK_SPEED";
		public static readonly string MOVE_SPEED = "MOVE_SPEED";
		public static readonly string DMG_PHYSICAL = "DMG_PHYSICAL";
		public static readonly string DMG_MAGIC    = "DMG_MAGIC";
		public static readonly string RES_PHYSICAL = "RES_PHYSICAL";
		public static readonly string RES_MAGIC    = "RES_MAGIC";
		public static readonly string RES_COLD    = "RES_COLD"; 
		public static readonly string RES_FIRE    = "RES_FIRE";
		public static readonly string RES_ELEC    = "RES_ELEC"; 
		public static readonly string RES_SLOW    = "RES_SLOW"; 
		public static readonly string RES_STUN    = "RES_STUN"; 
		public static readonly string HP_MAX      = "HP_MAX";
		public static readonly string HP_RESTORE  = "HP_RESTORE";
		public static readonly string GAUGE_UP = "GAUGE_UP";
		public static readonly string GAUGE_RESTORE = "GAUGE_RESTORE";
		public static readonly string PIERCE_RATE = "PIERCE_RATE";
		public static readonly string EVASION   = "EVASION";
		public static readonly string CRI_RATE  = "CRI_RATE";
		public static readonly string CRI_DMG   = "CRI_DMG";
	}

	public static class ItemLevelTableKey {
		public static readonly int max_level   = 100;

		//character_type,class_type,lv,slot
		public static readonly string character_type = "character_type";
		public static readonly string class_type = "class_type";
		public static readonly string lv = "lv";
		public static readonly string slot = "slot";		
	}

	public static class ItemLevelNameTableKey {
		public static readonly int  max_level      = 100;

		public static readonly string character_type = "character_type";
		public static readonly string class_type     = "class_type";
		public static readonly string item_id        = "item_id";
		public static readonly string slot = "slot";		
	}

	public static class GradeUpItemTableKey {
		public static readonly int max_grade       = 5;
		// rank, cost, item_id_0, item_count_0, item_id_1, item_count_1, item_id_2, item_count_2, item_id_3
		public static readonly int item_id_count = 5;

		public static readonly string slot = "slot";
		public static readonly string rank = "rank";
		public static readonly string gold = "gold";
		/// <summary>
		/// The key names only the _0 columns.
		/// </summary>
		public static readonly string item_id = "item_id_0";
		public static readonly string item_count = "item_count_0";		
	}

	public static class ItemLevelCostTableKey {
		public static readonly int max_level = 100;

		public static readonly string lv = "lv";
		public static readonly string gold = "gold";		
	}
	public static class ItemLimitTableKey {
		public static readonly int max_level = 100;
		public static readonly int item_id_count = 5;

		public static readonly string lv = "lv";
		public static readonly string next_lv = "next_lv";
		public static readonly string gold = "gold";
		public static readonly string item_id = "item_id_0";
		public static readonly string item_count = "item_count_0";		
	}
	
	public static class ItemGradeTableKey {
		public static readonly int max_level = 100;

//character_type,class_type,Rank,slot,Increase_ATK,Increase_CRI,Increase_HP
		public static readonly string character_type = "character_type";
		public static readonly string class_type = "class_type";
		public static readonly string Rank = "Rank";
		public static readonly string slot = "slot";
	}

	public static class ItemRandomOptionTableKey {
		// Option_ID,Option_Type_ID,Value,Option,Grade,Rate
		public static readonly string value = "value";
		public static readonly string grade = "grade";
	}

	public static class ItemParamTableKey {
//		 Item_ID,Item_Name,Item_Type,Item_Class,Item_Grade,Icon_resource,Item_desc
		public static readonly string Item_ID = "Item_ID";
	}

	public static class AttendTableKey {
		public static readonly string id         = "id";
		public static readonly string item       = "item";
		public static readonly string item_count = "item_count";
		public static readonly string cash       = "cash";
		public static readonly string gold       = "gold";
	}

	public static class AccessEventTableKey {
		public static readonly string ID           = "ID";
		public static readonly string item         = "item";
		public static readonly string item_count   = "item_count";
		public static readonly string cash         = "cash";
		public static readonly string gold         = "gold";
		public static readonly string contact_name = "contact_name";
		public static readonly string contact_desc = "contact_desc";
	}

	public static class ServerOpenEventTableKey {
		public static readonly string ID          = "ID";
		public static readonly string item        = "item";
		public static readonly string item_count  = "item_count";
		public static readonly string cash        = "cash";
		public static readonly string gold        = "gold";
		public static readonly string server_name = "server_name";
		public static readonly string server_desc = "server_desc";
	}

	public static class ItemTable {
		public static readonly int PassTicket = 5000001;

		// 아이템 테이블의 rarity_type : 별 수. (ServantTable.RarityType 과 같은 값)
		public enum RarityType : int {
			None      = 0,
			OneStar   = 1,
			TwoStar   = 2,
			ThreeStar = 3,
			FourStar  = 4,
		};

		public enum ItemPosition : int {
			Head     = 0,
			Body     = 1,
			Foot     = 2,
			Glove    = 3,
			Ring1    = 4,
			Ring2    = 5,
			Necklace = 6,
			Weapon   = 7,
			/// <summary>
			/// NonCommercial_End shares Weapon's value 7, and Commercial_Start shares
			/// Commercial_Head's 10. Because the enum has duplicate values, Enum.ToString may print
			/// either name.
			/// </summary>
			NonCommercial_End = 7,
			Commercial_Head   = 10,
			Commercial_Body   = 11,
			Commercial_Weapon = 12,
			Commercial_Start  = 10,
			Commercial_End    = 12,
		};

		public enum ItemType : int {
			Equipment            = 0,
			SoulStone            = 1,
			ExpWater             = 2,
			EquipPiece           = 3,
			PassTicket           = 4,
			Costume              = 5,
			UpgradeMaterial      = 6,
			SellItem             = 7,
			HeroRing             = 8,
			HeroNecklace         = 9,
			HeroRingMaterial     = 10,
			HeroNeckMaterial     = 11,
			SoulCard             = 12,
			LimitMaterial        = 13,
			SuperGradeUpMaterial = 14,
			NormalGradeUpMaterial = 17,
			All                  = 18,
		};

		/// <summary>
		/// A plain cast of the row's type column.
		/// </summary>
		public static ItemType GetItemType(AData _td) {
			return (ItemType)_td.GetValueInt(ItemTableKey.type);
		}

		/// <summary>
		/// Eight regular positions (0–7) plus three commercial ones (10–12), packed by
		/// GetItemZeroBasedIndex, give 11.
		/// </summary>
		public static int GetNumSlots() {
			return 11;
		}

		public static int GetItemZeroBasedIndex(ItemPosition _pos) {
			// Regular positions keep their value, and commercial ones shift down to follow Weapon.
			// Commercial_Head gives 7+10-10+1 = 8, and Commercial_Weapon gives 10.
			if (_pos < ItemPosition.Commercial_Start) {
				return (int)_pos;
			}
			return (int)ItemPosition.NonCommercial_End + (int)_pos - (int)ItemPosition.Commercial_Start + 1;
		}

		public static AData GetItemUpgradeTable(int _rarityType, int _grade) {
			// Rarity 2 always uses the rarity_two_start row, whatever the grade. Rarities 3 and 4
			// add the grade to their start rows, so rarity 3 at grade 2 reads row 4. Any other
			// rarity throws.
			if (_rarityType == 2) {
				return GameDataRepository.Inst.GetItemUpgardeTableData(ItemUpgradeTableKey.rarity_two_start);
			}
			if (_rarityType == 3) {
				return GameDataRepository.Inst.GetItemUpgardeTableData(ItemUpgradeTableKey.rarity_three_start + _grade);
			}
			if (_rarityType == 4) {
				return GameDataRepository.Inst.GetItemUpgardeTableData(ItemUpgradeTableKey.rarity_four_start + _grade);
			}
			throw new System.Exception();
		}

		public static string[] GetItemStatDesc(int _TableID) {
			AData paramTable = GameDataRepository.Inst.GetItemParamTableData(_TableID);
			// Entries are indexed like Stat.Parameter.ElementIndex, which supplies each label.
			// Zero and negative stats are dropped, so the number of lines varies.
			float[] parameters = Stat.GetUIParameters(paramTable);
			List<string> descs = new List<string>();
			for (int i = 0; i < parameters.Length; i++) {
				if (parameters[i] <= 0f) { continue; }
				string desc = StringTable.GetStat((Stat.Parameter.ElementIndex)i) + " : " + parameters[i].ToString();
				descs.Add(desc);
			}
			return descs.ToArray();
		}

		public static string[] GetItemStatDesc(int _TableID, int _Grade) {
			AData paramTable = GameDataRepository.Inst.GetItemParamTableData(_TableID);
			AData itemTable  = GameDataRepository.Inst.GetItemTableData(_TableID);
			float[] parameters      = Stat.GetUIParameters(paramTable);
			float[] gradeParameters = Stat.GetUIParameters(paramTable);
			List<string> descs = new List<string>();

			// Rarity 1 reads the rarity_two_start row. Rarities 2 and 3 add _Grade to the three-
			// and four-star start rows, so rarity 3 at grade 1 reads row 6.
			int rarityType = itemTable.GetValueInt(ItemTableKey.rarity_type);
			AData upgradeTable = null;
			if (rarityType == 1) {
				upgradeTable = GameDataRepository.Inst.GetItemUpgardeTableData(ItemUpgradeTableKey.rarity_two_start);
			}
			else if (rarityType == 2) {
				upgradeTable = GameDataRepository.Inst.GetItemUpgardeTableData(ItemUpgradeTableKey.rarity_three_start + _Grade);
			}
			else if (rarityType == 3) {
				upgradeTable = GameDataRepository.Inst.GetItemUpgardeTableData(ItemUpgradeTableKey.rarity_four_start + _Grade);
			}

			// Grade bonuses are computed only for a positive grade; each line then shows the base
			// value followed by the bonus in bracketed colour tags.
			if (_Grade > 0) {
				gradeParameters = Stat.GetUIGradeParameters(paramTable, upgradeTable);
			}

			for (int i = 0; i < parameters.Length; i++) {
				// Only stats with a positive base value get a line, and the bonus is read at the
				// same index.
				if (parameters[i] <= 0f) { continue; }
				string desc = string.Empty;
				if (_Grade > 0) {
					desc = StringTable.GetStat((Stat.Parameter.ElementIndex)i) + " : " + parameters[i].ToString()
						+ " [BDFF12](+" + gradeParameters[i].ToString() + ")[FFFFFF]";
				}
				else {
					desc = StringTable.GetStat((Stat.Parameter.ElementIndex)i) + " : " + parameters[i].ToString();
				}
				descs.Add(desc);
			}
			return descs.ToArray();
		}

		public static string[] GetItemStatDesc(ServantGear _ServantGear, Servant _Guardian, bool NextLevel) {
			List<string> descs = new List<string>();
			float[] parameters = Stat.Parameter.CreateEmptyElements();
			if (NextLevel) {
				// NextLevel chooses GetGearNextParam over GetGearParam for the gear's position.
				parameters = _Guardian.GetGearNextParam(_ServantGear.position, true);
			}
			else {
				parameters = _Guardian.GetGearParam(_ServantGear.position, true);
			}

			for (int i = 0; i < parameters.Length; i++) {
				string desc = string.Empty;
				// Non-positive stats add an empty string instead of being skipped, so the result
				// stays index-aligned with the stat array. Percentage stats get a % suffix.
				if (parameters[i] <= 0f) {
					descs.Add(desc);
				}
				else {
					desc = parameters[i].ToString();
					if (Stat.IsPercentage(i)) {
						desc += "%";
					}
					descs.Add(desc);
				}
			}
			return descs.ToArray();
		}

		public static string SetOption(int _Id) {
			AData optionTable = GameDataRepository.Inst.GetRandomOptionTableData(_Id);
			// value2 holds the stat index, value3 the option type and value1 the amount, all read
			// as floats. The index is truncated to int before the cast.
			Stat.Parameter.ElementIndex statIndex = (Stat.Parameter.ElementIndex)(int)optionTable.GetValueSingle(ItemRandomOptionTableKey.value + "2");
			float optionType = optionTable.GetValueSingle(ItemRandomOptionTableKey.value + "3");
			float value      = optionTable.GetValueSingle(ItemRandomOptionTableKey.value + "1");
			int grade        = optionTable.GetValueInt(ItemRandomOptionTableKey.grade);

			string text = string.Empty;
			// Types 1, 2 and 4 show "+amount", scaled by 100 with % only for percentage stats.
			// Types 3 and 5 always show a percentage, so 0.05 becomes "5%". Any other type leaves
			// the text empty, though the prefix below is still added.
			if (optionType == 1f || optionType == 2f || optionType == 4f) {
				if (Stat.IsPercentage(statIndex)) {
					value *= 100f;
					text = StringTable.GetStat(statIndex) + " : +" + value.ToString() + "%";
				}
				else {
					text = StringTable.GetStat(statIndex) + " : +" + value.ToString();
				}
			}
			else if (optionType == 3f || optionType == 5f) {
				value *= 100f;
				text = StringTable.GetStat(statIndex) + " : " + value.ToString() + "%";
			}

			string color = string.Empty;
			// Only grade modulo 100 counts, so 203 is treated as 3. Grade 1 and anything outside
			// 2–5 get no prefix.
			grade %= 100;
			if (grade == 1) {
				color = string.Empty;
			}
			else if (grade == 2) {
				color = "[5DFF00]";
			}
			else if (grade == 3) {
				color = "[00B5FF]";
			}
			else if (grade == 4) {
				color = "[FFC838]";
			}
			else if (grade == 5) {
				color = "[CE7AEC]";
			}
			text = color + text;
			return text;
		}

		public static string[] SetOption(List<int> _Option) {
			List<string> texts = new List<string>();
			// Produces one string per id, in list order; an empty list gives an empty array.
			for (int i = 0; i < _Option.Count; i++) {
				string text = string.Empty;
				text = SetOption(_Option[i]);
				texts.Add(text);
			}
			return texts.ToArray();
		}
	}

}
