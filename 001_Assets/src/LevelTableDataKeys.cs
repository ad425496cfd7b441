/*
 * Column keys for the level tables, plus LevelTable, which looks rows up in GameDataRepository. It
 * finds a level row by level. It finds a level-param row from a character row's character_type and
 * class_type plus a level. It also returns a level raised by a fixed hard-mode offset when hard
 * mode is on.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria {
//LV,EXP,Exp_Point,Cash,Pet,SkillPoint,ATKAdjust
	public static class LevelTableKey {
		
		public static string character_type = "character_type";
		public static string class_type     = "class_type";
		
		public static string lv     = "lv";
		public static string exp    = "exp";
		public static string exp_point = "exp_point";
		public static string cash   = "cash";
		public static string pet    = "pet";
		public static string skill_point  = "skill_point";
		public static string atk_adjust   = "atk_adjust";
	}

	public static class LevelTable {

		public static AData GetLevelTable(int _level) {
			return GameDataRepository.Inst.GetLevelTableData(_level);
		}

		/// <summary>
		/// Fetches the character row by id, then defers to the AData overload.
		/// </summary>
		public static AData GetLevelParamTable(int _charTable, int _lv) {
			return GetLevelParamTable(GameDataRepository.Inst.GetCharacterTableData(_charTable), _lv);
		}

		public static AData GetLevelParamTable(AData _charTable, int _lv) {
			// Level-param rows are keyed by character_type, class_type and level together, the
			// first two taken from the character row.
			int characterType = _charTable.GetValueInt(CharacterTableKey.character_type);
			int classType     = _charTable.GetValueInt(CharacterTableKey.class_type);
			return GameDataRepository.Inst.GetLevelParamTableData(characterType, classType, _lv);
		}

		public static int GetLevelAdjust(int _level) {
			int level = _level;
			// In hard mode, 10 becomes 10 plus Define.Value.LevelAdjust_HardMode; otherwise the
			// level comes back unchanged.
			if (Define.Value.IsHardMode()) {
				level += Define.Value.LevelAdjust_HardMode;
			}
			return level;
		}
	}

}
