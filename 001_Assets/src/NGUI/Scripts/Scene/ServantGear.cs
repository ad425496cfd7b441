/*
 * Models gear slots that advance by grade only and carry a list of random option ids; HeroGear
 * reuses it for leader slots with its own row lookup and feature flag. Grade-up materials and gold
 * come from the grade-up table keyed by position and grade, and both stop at max_grade. Each
 * option id resolves to a stat array indexed by Stat.Parameter element. The public GetOption
 * overloads sum these arrays across all options, either as display values or scaled by a
 * guardian's own stats.
 */
using System;
using System.Collections.Generic;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    public class ServantSuperGear
    {
        public struct GearOption
        {
            public float mValue1;
            public float mValue2;
            public float mValue3;
        }

        public int                  tableID;

        public int                  grade;

        public int                  position;
        public List<int>            options;
        /// <summary>
        /// Not set by the constructor, so it stays null until assigned elsewhere.
        /// </summary>
        public List<int>            FakeOptions;
        public ServantSuperGear(int _position)
        {
            this.tableID = 0;
            this.grade = 0;
            this.position = _position;
            // With options empty, both option sums return the array from CreateEmptyElements
            // unchanged.
            this.options = new List<int>();
        }

        /// <summary>
        /// max_grade is tested before the row lookup, so at the top grade no row is read and the
        /// array is empty; slots with ids of zero or less are skipped.
        /// </summary>
        public GearMaterial[]       GetGradeUpItemId()
        {
            var list = new List<GearMaterial>();
            if (this.grade >= GradeUpItemTableKey.max_grade)
                return list.ToArray();

            AData gradeUpItemTable = GameDataRepository.Inst.GetGradeUpItemData(this.position, this.grade);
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
        /// Returns 0 at or past max_grade rather than reading a row.
        /// </summary>
        public int                  GradeUpGold()
        {
            if (this.grade >= GradeUpItemTableKey.max_grade)
                return 0;

            AData gradeUpItemTable = GameDataRepository.Inst.GetGradeUpItemData(this.position, this.grade);
            var cost = gradeUpItemTable.GetValueInt(GradeUpItemTableKey.gold);
            return cost;
        }

        /// <summary>
        /// Needs the high-equipment grade-up feature open and a grade below max_grade; then true
        /// only when every listed material is owned in at least its required count, and an empty
        /// list passes.
        /// </summary>
        public virtual bool         IsInfoView()
        {
            if (!SystemOpenTable.IsAvailable(SystemOpenTable.Type.HighEquipGradeUp))
            {
                return false;
            }

            if (this.grade >= GradeUpItemTableKey.max_grade)
            {
                return false;
            }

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
            if (isEnoughMater == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Positions 1 to 10 map to letters A to J; any other position returns an empty string.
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
                case 9:
                    slotNum = "I";
                    break;
                case 10:
                    slotNum = "J";
                    break;
            }
            return slotNum;
        }

        /// <summary>
        /// Builds a stat array with one element set: column value1 is the amount and value2, read
        /// as a float and cast, is the stat index.
        /// </summary>
        private float[]             GetOption(int _Id, bool _UIParam)
        {
            var result = Stat.Parameter.CreateEmptyElements();

            var table = GameDataRepository.Inst.GetRandomOptionTableData(_Id);
            var optionValue = table.GetValueSingle(ItemRandomOptionTableKey.value + "1");
            var optionType = (Stat.Parameter.ElementIndex)(int)table
                .GetValueSingle(ItemRandomOptionTableKey.value + "2");
            // For display, percentage stats are scaled by 100, so an amount of 0.05 shows as 5.
            if (_UIParam == true && Stat.IsPercentage(optionType) == true)
            {
                optionValue *= 100.0f;
            }
            result[(int)optionType] = optionValue;
            return result;
        }

        private float[]             GetOption(float[] _GuardianParams, int _Id)
        {
            var result = Stat.Parameter.CreateEmptyElements();

            var table = GameDataRepository.Inst.GetRandomOptionTableData(_Id);
            // value3 selects how the amount is applied.
            var minmax = table.GetValueSingle(ItemRandomOptionTableKey.value + "3");
            var optionValue = table.GetValueSingle(ItemRandomOptionTableKey.value + "1");
            var optionType = (Stat.Parameter.ElementIndex)(int)table
                .GetValueSingle(ItemRandomOptionTableKey.value + "2");
            // Modes 3 and 5 treat the amount as a factor on the guardian's own stat, e.g. a stat
            // of 200 and 0.1 give 20. Modes 1, 2 and 4 keep the flat amount, scaled by 100 for
            // percentage stats. Any other mode keeps the raw amount.
            if (minmax == 3 || minmax == 5)
            {
                optionValue = _GuardianParams[(int)optionType] * optionValue;
            }
            else if (minmax == 1 || minmax == 2 || minmax == 4)
            {
                if (Stat.IsPercentage(optionType) == true)
                {
                    optionValue *= 100.0f;
                }
            }

            result[(int)optionType] = optionValue;
            return result;
        }

        /// <summary>
        /// Adds each option's array element by element, so two options on the same stat add up,
        /// e.g. 5 and 3 attack give 8.
        /// </summary>
        public float[]              GetOption(bool _UIParam)
        {
            var result = Stat.Parameter.CreateEmptyElements();

            for (var ix = 0; ix < this.options.Count; ++ix)
            {
                var option = this.GetOption(this.options[ix], _UIParam);
                for (var jx = 0; jx < option.Length; ++jx)
                {
                    result[jx] += option[jx];
                }
            }
            return result;
        }

        /// <summary>
        /// Same summing, but each option is resolved against _GuardianParams, which must be
        /// indexable by every stat index the options use.
        /// </summary>
        public float[]              GetOption(float[] _GuardianParams)
        {
            var result = Stat.Parameter.CreateEmptyElements();

            for (var ix = 0; ix < this.options.Count; ++ix)
            {
                var option = this.GetOption(_GuardianParams, this.options[ix]);
                for (var jx = 0; jx < option.Length; ++jx)
                {
                    result[jx] += option[jx];
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Hero necklace and ring slots; they share the grade-up logic and differ in the feature flag
    /// checked and in exposing their item row.
    /// </summary>
    public class HeroGear : ServantSuperGear
    {
        /// 장비 칸 번호 (0 부터: 일반 0~5, 초월 6~7, 영웅 8~9 = position - 1). heroGear[0] 목걸이, heroGear[1] 반지
        public enum HeroGearSlotType
        {
            HeroNeck = 8,
            HeroRing = 9,
        }

        public HeroGear(int _position)
            : base(_position)
        {
            this.tableID = 0;
        }

        public AData                GetTableData()
        {
            return GameDataRepository.Inst.GetItemTableData(this.tableID);
        }

        /// <summary>
        /// Same material check as the base version, gated by the leader-equipment grade-up flag
        /// instead.
        /// </summary>
        public override bool        IsInfoView()
        {
            if (!SystemOpenTable.IsAvailable(SystemOpenTable.Type.LeaderEquipGradeUp))
            {
                return false;
            }

            if (this.grade >= GradeUpItemTableKey.max_grade)
            {
                return false;
            }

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
            if (isEnoughMater == true)
            {
                return true;
            }

            return false;
        }
    }
}
