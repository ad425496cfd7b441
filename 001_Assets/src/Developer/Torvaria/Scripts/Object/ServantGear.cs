/*
 * Models one normal equipment slot of a servant: its item id, level, level cap, grade and slot
 * position. Costs and material lists come from the game data tables. Level-up cost is keyed by
 * level, limit-break data by the level cap, and grade-up data by position and grade. IsInfoView
 * combines these lookups with system-open flags and inventory counts to tell whether the slot has
 * an action the player can take now.
 */
using System;
using System.Collections.Generic;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    [Serializable]
    public class ServantGear
    {
                public int                  tableID;
        public int                  level;
        public int                  maxLevel;

        public int                  grade;
        public int                  position;

        /// <summary>
        /// Level starts at 1 and grade at 0; position is stored as given and later drives the
        /// grade-up lookups and the slot letter.
        /// </summary>
        public ServantGear(int _position)
        {
            this.tableID = 0;
            this.grade = 0;
            this.level = 1;
            this.position = _position;
            // MaxLevel() returns this same field, which still holds its default here, so maxLevel
            // is 0 after construction until something assigns it.
            this.maxLevel = this.MaxLevel();
        }

        public void                 SetGear(int _Id)
        {
        }

        /// <summary>
        /// True once level has reached or passed maxLevel; while maxLevel is 0, any level counts as
        /// max.
        /// </summary>
        public bool                 IsMaxLevel()
        {
            var isMax = false;
            if (this.level >= this.maxLevel) isMax = true;
            return isMax;
        }

        public int                  MaxLevel()
        {
            return this.maxLevel;
        }

        public int                  LevelUpGold()
        {
            var table = GameDataRepository.Inst.GetItemLevelCostTableData(this.level);
            // A missing cost row for the current level yields -1 instead of a cost.
            if (table == null) return -1;
            var cost = table.GetValueInt(ItemLevelCostTableKey.gold);
            return cost;
        }

        /// <summary>
        /// The row is chosen by both slot position and current grade and is read without a null
        /// check.
        /// </summary>
        public int                  GradeUpGold()
        {
            AData table = GameDataRepository.Inst.GetGradeUpItemData(this.position, this.grade);
            var cost = table.GetValueInt(GradeUpItemTableKey.gold);
            return cost;
        }

        public GearMaterial[]       GetLimitMaterialTableId()
        {
            var list = new List<GearMaterial>();
            AData limitTable = GameDataRepository.Inst.GetItemLevelLimitTableData(this.MaxLevel());
            // Material slots are read as numbered column pairs from 1 to item_id_count; ids of
            // zero or less are skipped, so the array can be shorter than the count or empty.
            for (var ix = 0; ix < ItemLimitTableKey.item_id_count; ++ix)
            {
                var gm = new GearMaterial();
                gm.mTableId = limitTable.GetValueInt(ItemLimitTableKey.item_id + (ix + 1));
                if (gm.mTableId <= 0) continue;
                gm.mCount = limitTable.GetValueInt(ItemLimitTableKey.item_count + (ix + 1));
                list.Add(gm);
            }
            return list.ToArray();
        }

		public int					MaxLevelUpGold()
		{
			int			iMaxGold		= 0;
			// Sums the per-level cost from the current level up to one below maxLevel; e.g. level
			// 3 and maxLevel 5 add the rows for levels 3 and 4, and a level at or above maxLevel
			// gives 0.
			for (int i = maxLevel, l = level; i > l; l++)
			{
                AData levelTable = GameDataRepository.Inst.GetItemLevelCostTableData(l);
				int			iGold			= levelTable.GetValueInt(ItemLimitTableKey.gold);
				iMaxGold						+= iGold;
			}
			return iMaxGold;
		}

        public int                  GetLimitBreakGold()
        {
            AData limitTable = GameDataRepository.Inst.GetItemLevelLimitTableData(this.MaxLevel());
            var gold = limitTable.GetValueInt(ItemLimitTableKey.gold);
            return gold;
        }

        public GearMaterial[]       GetGradeUpItemId()
        {
            var list = new List<GearMaterial>();
            AData gradeUpItemTable = GameDataRepository.Inst.GetGradeUpItemData(this.position, this.grade);
            // The row is fetched before this check, but at or past max_grade an empty array is
            // returned.
            if (this.grade >= GradeUpItemTableKey.max_grade) return list.ToArray();

            for (var ix = 0; ix < GradeUpItemTableKey.item_id_count; ++ix)
            {
                var gm = new GearMaterial();
                gm.mTableId = gradeUpItemTable.GetValueInt(GradeUpItemTableKey.item_id + (ix + 1));
                if (gm.mTableId <= 0) continue;
                gm.mCount = gradeUpItemTable.GetValueInt(GradeUpItemTableKey.item_count + (ix + 1));
                list.Add(gm);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Checks run in a fixed order and the first success returns true. If level-up is closed
        /// the result is false, and a level below the cap is enough on its own. At the cap, the
        /// slot qualifies when the cap is not above _GuardianLv and every limit-break material is
        /// owned. Failing that, grade-up must be open, grade below max_grade, and all grade-up
        /// materials owned.
        /// </summary>
        public bool                 IsInfoView(int _GuardianLv)
        {
            if (!SystemOpenTable.IsAvailable(SystemOpenTable.Type.NormalEquipLevelUp))
            {
                return false;
            }

            if (this.level < this.maxLevel)
            {
                return true;
            }
            if (this.maxLevel <= _GuardianLv)
            {
                var materials = this.GetLimitMaterialTableId();
                var isEnoughMater = true;
                // Each material is compared with the owned count; an empty material list leaves
                // the flag true and counts as enough.
                for (var ix = 0; ix < materials.Length; ++ix)
                {
                    var count = References._GamerData.Inven.GetItemCount(materials[ix].mTableId);
                    if (count < materials[ix].mCount)
                    {
                        isEnoughMater = false;
                    }
                }
                if (isEnoughMater == true)
                {
                    return true;
                }
            }

            if (!SystemOpenTable.IsAvailable(SystemOpenTable.Type.NormalEquipGradeUp))
            {
                return false;
            }

            if (this.grade >= GradeUpItemTableKey.max_grade)
            {
                return false;
            }

            {
                var isEnoughMater = true;
                var materials = this.GetGradeUpItemId();
                for (var ix = 0; ix < materials.Length; ++ix)
                {
                    var count = References._GamerData.Inven.GetItemCount(materials[ix].mTableId);
                    if (count < materials[ix].mCount)
                    {
                        isEnoughMater = false;
                    }
                }
                if (isEnoughMater == true )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Positions 1 to 8 map to letters A to H; any other position returns an empty string.
        /// </summary>
        public string               GetSlotNum()
        {
            var slotNum = string.Empty;
            switch (this.position)
            {
                case 1:
                    slotNum = "A";
                    break;
                case 2:
                    slotNum = "B";
                    break;
                case 3:
                    slotNum = "C";
                    break;
                case 4:
                    slotNum = "D";
                    break;
                case 5:
                    slotNum = "E";
                    break;
                case 6:
                    slotNum = "F";
                    break;
                case 7:
                    slotNum = "G";
                    break;
                case 8:
                    slotNum = "H";
                    break;
            }
            return slotNum;
        }
    }
}
