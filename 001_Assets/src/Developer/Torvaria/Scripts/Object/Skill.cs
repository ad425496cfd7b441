/*
 * Serializable skill record of table id and level, with lookups of its table row and use type and
 * a check for whether it can still take a skill point.
 */
using System;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    [Serializable]
    public class Skill
    {
        public int                  tableID;
        public int                  level;

        public Skill()
        {
        }

        public Skill(int _tableID, int _level)
        {
            this.tableID = _tableID;
            this.level = _level;
        }

        public AData                GetTableData()
        {
            // The level is checked to be positive before the row is read.
            Util.CheckCondition(this.level > 0);
            return GameDataRepository.Inst.GetSkillTableData(this.tableID);
        }

        public SkillTable.UseType   GetUseType()
        {
            var table = this.GetTableData();
            if (table == null)
            {
                // A missing table row raises a plain Exception instead of returning a default use
                // type.
                throw new Exception();
            }
            return (SkillTable.UseType)table.GetValueInt(SkillTableKey.use_type);
        }

        /// <summary>
        /// True only when the player has skill points left and the skill is below _Level.
        /// </summary>
        public bool                 IsInfoView(int _Level)
        {
            if (References._GamerData.skillPoint <= 0)
            {
                return false;
            }
            if (this.level >= _Level)
            {
                return false;
            }
            return true;
        }
    }
}
