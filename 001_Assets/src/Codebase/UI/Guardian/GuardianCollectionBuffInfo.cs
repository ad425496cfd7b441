/*
 * Describes one collection buff from its table row. The constructor collects the member character
 * ids, and GetGrade takes the lowest grade among the members the player owns. The public GetOption
 * sums per-element stat bonuses from the row's skill slots and scales each by that grade. UseBuff
 * tells whether every member's character row is marked visible. The row is read once in the
 * constructor and kept in mTableData for the later calls.
 */
using Fensanix;
using static Fensanix.ANewGDR;
using System.Collections.Generic;
//using Torvaria.GameData.User;

namespace Torvaria
{
    public class GuardianCollectionInfo
    {
        public AData mTableData;
        public int  mId;
        /// <summary>
        /// Member character ids in column order. Ids of zero or less are left out, so the count can
        /// be below count_total_guardian.
        /// </summary>
        public List<int> mGuardians;

        public GuardianCollectionInfo(int _Id)
        {
            mId = _Id;
            mTableData = GameDataRepository.Inst.GetCollectionBuffTableData(_Id);
            
            mGuardians = new List<int>();
            for (int i = 0; i < CollectionBuffTableKey.count_total_guardian; i++)
            {
                // Column keys get a two-digit suffix: i = 0 reads member + "01", and i = 9 reads
                // member + "10".
                int charID = mTableData.GetValueInt(CollectionBuffTableKey.member + (i + 1).ToString("00"));
                if (charID <= 0)
                    continue;

                mGuardians.Add(charID);
            }
           
        }

        /// <summary>
        /// Returns the lowest grade among owned members, or 1 when none is owned. For example,
        /// owned grades 4 and 2 plus one unowned member give 2.
        /// </summary>
        public int GetGrade()
        {
            int grade = 1;
            bool seeded = false;
            for (int i = 0; i < mGuardians.Count; i++)
            {
                Servant guardian =  References._GamerData.guardians.GetGuardianByTableID(mGuardians[i]);
                
                if (guardian == null)
                    continue;

                if (!seeded)
                {
                    grade = guardian.grade;
                    seeded = true;
                }
                else
                {
                    if(grade > guardian.grade)
                        grade = guardian.grade;
                }
            }

            return grade;
        }

        /// <summary>
        /// Slot _Index is read from keys SkillEffectKey.value + "_" + _Index + "_" + n: column 1 is
        /// the base amount, column 2 the element index, column 3 picks the formula. Formula 3 or 5
        /// multiplies the guardian's own stat for that element by amount and grade: stat 1000,
        /// amount 0.05, grade 2 gives 100. Formula 1, 2 or 4 scales only percentage elements, by
        /// 100 × grade: 0.01 at grade 3 gives 3. Any other value keeps the raw amount. Only that
        /// one element is set.
        /// </summary>
        float[] GetOption(float[] _GuardianParams, int _Index)
        {
            int grade = GetGrade();
            float[] powers = Stat.Parameter.CreateEmptyElements();

            float value = mTableData.GetValueSingle(SkillEffectKey.value + "_" + _Index + "_" + 3);
            float result = mTableData.GetValueSingle(SkillEffectKey.value + "_" + _Index + "_" + 1);
            Stat.Parameter.ElementIndex Element = (Stat.Parameter.ElementIndex)mTableData.GetValueSingle(SkillEffectKey.value + "_" + _Index + "_" + 2);
            if (value == 3 || value == 5)
            {
                result = (_GuardianParams[(int)Element] * result) * grade;
            }
            else if ( value == 1 || value == 2 || value == 4)
            {
                if (Stat.IsPercentage(Element))
                    result *= 100 * grade;
            }

            powers[(int)Element] = result;

            return powers;
        }
        
        /// <summary>
        /// Adds up the arrays of every skill slot from 1 to skill_count whose index column equals
        /// 5; other slots are skipped. The grade is looked up again for each matching slot.
        /// </summary>
        public float[] GetOption(float[] _GuardianParams)
        {
            float[] powers = Stat.Parameter.CreateEmptyElements();
            
            for (int i = 0; i < CollectionBuffTableKey.skill_count; i++)
            {
                int index = mTableData.GetValueInt(SkillEffectKey.index + "_" + (i + 1));
                if(index != 5)
                    continue;

                float[] option = GetOption(_GuardianParams, i+1);
                for (int j = 0; j < option.Length; j++)
			    {
                    powers[j] += option[j];
			    }
                             
            }

            return powers;
        }

        /// <summary>
        /// Returns false at the first member whose character row has view 0. With no members it
        /// returns true.
        /// </summary>
        public bool UseBuff()
        {
            for (int i = 0; i < mGuardians.Count; i++)
            {
                AData data = GameDataRepository.Inst.GetCharacterTableData(mGuardians[i]);
                if(data.GetValueInt(CharacterTableKey.view) == 0)
                    return false;
            }

            return true;
        }
    }
}
