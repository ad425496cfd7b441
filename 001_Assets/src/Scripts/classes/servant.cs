/*
 * Holds one character's progress (table id, level, grade, rarity, experience, skills, slot items
 * and three groups of gear) and turns it into stat arrays, power scores and notification flags by
 * looking up game data tables. An instance is filled either from a server PvP record, by copying
 * another instance, or through SetServant. In each of these, tableID and rarityId must be set
 * before InitServantSlot and InitServantGear build the arrays that the server dictionaries are
 * then written into. Stat methods return float arrays indexed by Stat.Parameter and add them
 * element by element. Static helpers total the evolution stones a character needs and broadcast an
 * acquisition announcement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Torvaria {

    /// <summary>
    /// Serializable state for one character. The three gear arrays and the slot array stay null
    /// until InitServantSlot and InitServantGear run, so any method that loops over them needs one
    /// of the initialising paths first.
    /// </summary>
    [Serializable]
    public class Servant : IComparable<Servant> {

        /// <summary>
        /// Row key into the character, base-param, grade-param and rarity-param tables; most
        /// lookups in this class depend on it.
        /// </summary>
        public int tableID;
        public int exp;
        public int level;
        public int grade;
        /// <summary>
        /// Paired with tableID for slot-table and rarity-param lookups, and multiplied by 3 in
        /// GetClassPower.
        /// </summary>
        public int rarityId;
        public int characterType;

        public Skill[] skillList = new Skill[0];
        public Skill[] dummySkillList = new Skill[0];
        public Skill supportSkill = new Skill();
        public ExpWater expWater = new ExpWater();

        public ServantSlot[] servantSlot;
        public ServantGear[] servantGear;
        public ServantSuperGear[] servantSuperGear;
        public HeroGear[] heroGear;
        
        public bool IsUpdata;


        /// <summary>
        /// Leaves tableID, grade and level at 0 and the slot and gear arrays null; callers are
        /// expected to follow up with SetServant or direct field assignment.
        /// </summary>
        public Servant() {
            this.IsUpdata = false;
        }

        /// <summary>
        /// Sets only the id; no table data is read and the gear arrays are not built.
        /// </summary>
        public Servant(int _TableId) {
            tableID = _TableId;
            grade = 0;
            level = 0;
            IsUpdata = false;
        }

        /// <summary>
        /// Copies the scalar fields by value but assigns the arrays and skill objects by reference,
        /// so changing an element through the copy also changes it in the source.
        /// </summary>
        public Servant(Servant _Servant) {
            tableID = _Servant.tableID;
            exp = _Servant.exp;
            level = _Servant.level;
            grade = _Servant.grade;
            rarityId = _Servant.rarityId;
            characterType = _Servant.characterType;
            servantSlot = _Servant.servantSlot;
            servantGear = _Servant.servantGear;
            servantSuperGear = _Servant.servantSuperGear;
            heroGear = _Servant.heroGear;
            skillList = _Servant.skillList;
            dummySkillList = _Servant.dummySkillList;
            supportSkill = _Servant.supportSkill;
            expWater = _Servant.expWater;
            IsUpdata = false;
        }

        /// <summary>
        /// Builds a character from a server PvP record. rarityId is assigned before
        /// InitServantSlot/InitServantGear because both read slot and gear tables keyed by tableID
        /// and rarityId. The Set calls must come after the Init calls, because they write into the
        /// arrays those create.
        /// </summary>
        public Servant(Torvaria.ServerDataScheme.PvPGuardian _ServerGuardian) {
            int id = _ServerGuardian.guardian_no;
            tableID = id;
            level = _ServerGuardian.level;
            rarityId = _ServerGuardian.rare;
            characterType = GameDataRepository.Inst.GetCharacterTableData(id).GetValueInt(CharacterTableKey.character_type);
            grade = _ServerGuardian.grade;     

            InitServantSlot();
            InitServantGear();
            // Equipped slot items are keyed by a numeric string, while gear uses letter keys
            // handled by GetSlotNum.
            SetServantSlot(_ServerGuardian.p_equips);
            SetServantGear(_ServerGuardian.equips);    

            // Resets the skill list so CreateSkill appends only the server's skills. skill_no
            // arrives as a string and int.Parse throws on a non-numeric value.
            skillList = new Skill[0];
            foreach (KeyValuePair<string, Torvaria.ServerDataScheme.Skill> pair in _ServerGuardian.skills) {
                int skillID = int.Parse(pair.Value.skill_no);
                int skillLv = pair.Value.level;
                CreateSkill(new Skill(skillID, skillLv));
            }
        }

        /// <summary>
        /// Compares the argument's characterType to this one, which reverses the order, so sorting
        /// a list puts the highest characterType first. For example, with types 0 and 1, the type-1
        /// character sorts ahead.
        /// </summary>
        public int CompareTo(Servant servant) {
            return servant.characterType.CompareTo(characterType);
        }

        // 최초 생성 시 가디언 기본 데이터 셋팅
        public void SetServant(int _TableId, int _Level) {
            
            // Fixed starting values for a freshly created guardian. Grade 5 and rarity 2 also pick
            // the grade-param and slot/rarity table rows used later.
            tableID = _TableId;
            grade = 5;
            level = _Level;
            rarityId = 2;
            characterType = GameDataRepository.Inst.GetCharacterTableData(_TableId).GetValueInt(CharacterTableKey.character_type);
            // rarityId has to be assigned above before these calls, because the slot table lookup
            // uses it.
            this.InitServantSlot();
            this.InitServantGear();           

            skillList = new Skill[0];            
            // Replaces each regular gear built by InitServantGear with a new one at position j+1
            // whose level equals the character level, re-resolving its item id from the
            // character's type and class.
            for (int j = 0; j < ServantSlotTableKey.gear_count; j++) {
                servantGear[j] = new ServantGear(j+1);
                servantGear[j].tableID = GetGearItemId(servantGear[j].position);
                servantGear[j].level = _Level;                
            }
            // 궁극기
            int skillID = this.GetCharacterTableData().GetValueInt(CharacterTableKey.ultimate_skill_id);
            int skillLv = 40;
            this.CreateSkill(new Skill(skillID, skillLv));

            // 호감도스킬
            skillID = this.GetCharacterTableData().GetValueInt(CharacterTableKey.skill_id + "_1");
            skillLv = 40;
            this.CreateSkill(new Skill(skillID, skillLv));

            // Cleared here as in every constructor.
            IsUpdata = false;
        }

        /// <summary>
        /// 클래스 스킬 아이디를 리턴합니다.
        /// </summary>
        /// <returns></returns>
        public int GetClassSkillId() {
            int skillId = GetCharacterTableData().GetValueInt(CharacterTableKey.class_skill_id);
            return skillId;
        }

        public Fensanix.ANewGDR.AData GetCharacterTableData() {
            return GameDataRepository.Inst.GetCharacterTableData(tableID);
        }

        public Fensanix.ANewGDR.AData GetBaseParamTableData() {
            return GameDataRepository.Inst.GetBaseParamTableData(tableID);
        }

        public Fensanix.ANewGDR.AData GetLevelTableData() {
            return LevelTable.GetLevelTable(level);
        }

        // 레벨Param
        public Fensanix.ANewGDR.AData GetLevelParamTableData() {
            return LevelTable.GetLevelParamTable(tableID, level);
        }

        // 지정한 레벨의 ParamTable 가져오기.
        public Fensanix.ANewGDR.AData GetLevelParamTableData(int _Level) {
            return LevelTable.GetLevelParamTable(tableID, _Level);
        }


        /// <summary>
        /// Fraction of the current level's experience requirement already earned. For example, exp
        /// 150 against a table value of 600 gives 0.25. A table value of 0 makes this float
        /// division return Infinity or NaN instead of throwing.
        /// </summary>
        public float GetExpScale() {
            return (float)exp / (float)GetLevelTableData().GetValueInt(LevelTableKey.exp);
        }




        /// <summary>
        /// Rebuilds dummySkillList as new Skill objects with the same id and level as skillList.
        /// Changes to the dummies therefore never reach the real skills, which lets a preview be
        /// edited and thrown away.
        /// </summary>
        public void SetDummySkill() {

            dummySkillList = new Skill[skillList.Length];
            for (int i = 0; i < dummySkillList.Length; i++) {
                dummySkillList[i] = new Skill(skillList[i].tableID, skillList[i].level);
            }
        }

        /// <summary>
        /// Creates one slot per slot_count with 1-based numbers. Each slot's preloaded item id is
        /// read from a column whose key is made of the item key, the slot number, the array
        /// separator and the id key.
        /// </summary>
        public void InitServantSlot() {
            Fensanix.ANewGDR.AData goodsData = GetServantSlotTableData();

            servantSlot = new ServantSlot[ServantSlotTableKey.slot_count];
            for (int i = 0; i < ServantSlotTableKey.slot_count; ++i) {
                servantSlot[i] = new ServantSlot(i + 1);
                servantSlot[i].tableIDPreloaded = goodsData.GetValueInt(ServantSlotTableKey.item + (i + 1).ToString() + Define.String.ArraySep + ServantSlotTableKey.id);
            }
        }

        /// <summary>
        /// Maps letter keys A through J to 1 through 10. Any other string, including lowercase
        /// letters, returns 0.
        /// </summary>
        public int GetSlotNum(string _Slot) {

            int slotNum = 0;

            switch (_Slot) {
                case "A":
                    slotNum = 1;
                    break;
                case "B":
                    slotNum = 2;
                    break;
                case "C":
                    slotNum = 3;
                    break;
                case "D":
                    slotNum = 4;
                    break;
                case "E":
                    slotNum = 5;
                    break;
                case "F":
                    slotNum = 6;
                    break;
                case "G":
                    slotNum = 7;
                    break;
                case "H":
                    slotNum = 8;
                    break;
                case "I":
                    slotNum = 9;
                    break;
                case "J":
                    slotNum = 10;
                    break;
            }
            return slotNum;
        }

        /// <summary>
        /// Server keys are 1-based slot numbers as strings. A key above slot_count is ignored, and
        /// a non-numeric key makes int.Parse throw.
        /// </summary>
        public void SetServantSlot(Dictionary<string, Torvaria.ServerDataScheme.Equip> _Equips) {

            
            foreach (KeyValuePair<string, Torvaria.ServerDataScheme.Equip> pair in _Equips) {
                if (int.Parse(pair.Key.ToString()) <= ServantSlotTableKey.slot_count)
                    servantSlot[int.Parse(pair.Key.ToString()) - 1].tableID = pair.Value.item_no;
            }

        }

        /// <summary>
        /// Routes each letter key by its number. Numbers up to gear_count update regular gear at
        /// number-1. Numbers above that but below hero_gear_postion update super gear, offset by
        /// super_gear_postion to match the positions InitServantGear gave them. Everything else
        /// updates hero gear, offset by hero_gear_postion. Only regular gear takes level and
        /// maxLevel, and only the other two groups take options.
        /// </summary>
        public void SetServantGear(Dictionary<string, Torvaria.ServerDataScheme.Gear> _Gears) {
            foreach (KeyValuePair<string, Torvaria.ServerDataScheme.Gear> pair in _Gears) {

                int index = GetSlotNum(pair.Key.ToString());

                if (index <= ServantSlotTableKey.gear_count) {
                    servantGear[index - 1].level = pair.Value.level;
                    servantGear[index - 1].maxLevel = pair.Value.maxlevel;
                    servantGear[index - 1].grade = pair.Value.grade;
                } else if(index > ServantSlotTableKey.gear_count && index < ServantSlotTableKey.hero_gear_postion) {
                    servantSuperGear[index - ServantSlotTableKey.super_gear_postion].grade = pair.Value.grade;
                    servantSuperGear[index - ServantSlotTableKey.super_gear_postion].options = pair.Value.options;
                    servantSuperGear[index - ServantSlotTableKey.super_gear_postion].FakeOptions = pair.Value.f_options;
                }else {
                    heroGear[index - ServantSlotTableKey.hero_gear_postion].grade = pair.Value.grade;
                    heroGear[index - ServantSlotTableKey.hero_gear_postion].options = pair.Value.options;
                    heroGear[index - ServantSlotTableKey.hero_gear_postion].FakeOptions = pair.Value.f_options;
                }
            }
        }

        /// <summary>
        /// Updates only the level of regular gear and skips super and hero entries, so a partial
        /// server update does not touch their options.
        /// </summary>
        public void SetServantGearLevel(Dictionary<string, Torvaria.ServerDataScheme.Gear> _Gears) {
            foreach (KeyValuePair<string, Torvaria.ServerDataScheme.Gear> pair in _Gears) {

                int index = GetSlotNum(pair.Key.ToString());

                if (index <= ServantSlotTableKey.gear_count) {

                    servantGear[index - 1].level = pair.Value.level;
                }
            }
        }

        /// <summary>
        /// Same routing as SetServantGearLevel, but copies maxlevel.
        /// </summary>
        public void SetServantGearMaxLevel(Dictionary<string, Torvaria.ServerDataScheme.Gear> _Gears) {
            foreach (KeyValuePair<string, Torvaria.ServerDataScheme.Gear> pair in _Gears) {

                int index = GetSlotNum(pair.Key.ToString());

                if (index <= ServantSlotTableKey.gear_count) {

                    servantGear[index - 1].maxLevel = pair.Value.maxlevel;
                }
            }
        }

        /// <summary>
        /// Same three-way routing as SetServantGear, but regular gear receives only grade, leaving
        /// level and maxLevel untouched.
        /// </summary>
        public void SetServantGearGrade(Dictionary<string, Torvaria.ServerDataScheme.Gear> _Gears) {
            foreach (KeyValuePair<string, Torvaria.ServerDataScheme.Gear> pair in _Gears) {

                int index = GetSlotNum(pair.Key.ToString());

                if (index <= ServantSlotTableKey.gear_count) {
                    servantGear[index - 1].grade = pair.Value.grade;
                } else if (index > ServantSlotTableKey.gear_count && index < ServantSlotTableKey.hero_gear_postion) {
                    servantSuperGear[index - ServantSlotTableKey.super_gear_postion].grade = pair.Value.grade;
                    servantSuperGear[index - ServantSlotTableKey.super_gear_postion].options = pair.Value.options;
                    servantSuperGear[index - ServantSlotTableKey.super_gear_postion].FakeOptions = pair.Value.f_options;
                } else {
                    heroGear[index - ServantSlotTableKey.hero_gear_postion].grade = pair.Value.grade;
                    heroGear[index - ServantSlotTableKey.hero_gear_postion].options = pair.Value.options;
                    heroGear[index - ServantSlotTableKey.hero_gear_postion].FakeOptions = pair.Value.f_options;
                }
            }
        }

        /// <summary>
        /// Has no regular-gear branch. Every key not in the super-gear range is treated as hero
        /// gear, so only super or hero keys are expected here.
        /// </summary>
        public void SetServantGearOption(Dictionary<string, Torvaria.ServerDataScheme.Gear> _Gears) {
            foreach (KeyValuePair<string, Torvaria.ServerDataScheme.Gear> pair in _Gears) {

                int index = GetSlotNum(pair.Key.ToString());

                if (index > ServantSlotTableKey.gear_count && index < ServantSlotTableKey.hero_gear_postion) {
                    servantSuperGear[index - ServantSlotTableKey.super_gear_postion].options = pair.Value.options;
                    servantSuperGear[index - ServantSlotTableKey.super_gear_postion].FakeOptions = pair.Value.f_options;
                } else {
                    heroGear[index - ServantSlotTableKey.hero_gear_postion].options = pair.Value.options;
                    heroGear[index - ServantSlotTableKey.hero_gear_postion].FakeOptions = pair.Value.f_options;
                }
            }
        }

        /// <summary>
        /// Builds all three gear groups. Regular gear is at positions 1..gear_count, super gear
        /// starts at super_gear_postion, and hero gear starts at hero_gear_postion. Each item id
        /// comes from GetGearItemId, which needs tableID set.
        /// </summary>
        public void InitServantGear() {
            Fensanix.ANewGDR.AData goodsData = GetServantSlotTableData();

            servantGear = new ServantGear[ServantSlotTableKey.gear_count];
            for (int i = 0; i < ServantSlotTableKey.gear_count; ++i) {
                servantGear[i] = new ServantGear(i + 1);
                servantGear[i].tableID = GetGearItemId(servantGear[i].position);

            }

            servantSuperGear = new ServantSuperGear[ServantSlotTableKey.super_gear_count];
            for (int i = 0; i < ServantSlotTableKey.super_gear_count; ++i) {
                servantSuperGear[i] = new ServantSuperGear(ServantSlotTableKey.super_gear_postion + i);
                servantSuperGear[i].tableID = GetGearItemId(servantSuperGear[i].position);

            }

            heroGear = new HeroGear[ServantSlotTableKey.hero_gear_count];
            for (int i = 0; i < ServantSlotTableKey.hero_gear_count; ++i) {
                heroGear[i] = new HeroGear(ServantSlotTableKey.hero_gear_postion + i);
                Fensanix.ANewGDR.AData characterData = GetCharacterTableData();
                int type = characterData.GetValueInt(CharacterTableKey.character_type);

                // Hero gear gets an item id only for character type 0. For other types it keeps
                // whatever tableID the HeroGear constructor gives it.
                if(type == 0)
                    heroGear[i].tableID = GetGearItemId(heroGear[i].position);
            }
        }

        // 캐릭터의 Slot에 장착되어 있는 스탯 가져오기.
        public float[] GetServantSlotStat() {
            // Adds the per-slot stats of every equipped slot into an array of Stat.Parameter.Count
            // elements. Unequipped slots are skipped, so with nothing equipped the result is all
            // zeros.
            float[] stats = new float[(int)Stat.Parameter.Count];
            for (int i = 0; i < servantSlot.Length; ++i) {
                if (servantSlot[i].IsEquiped() == false)
                    continue;
                float[] addStats = GetServantSlotStat(i);
                for (int j = 0; j < stats.Length; ++j) {
                    stats[j] += addStats[j];
                }
            }
            return stats;
        }

        public int GetPower() {
            float[] totalparam = GetPlusParam();
            // Each stat is truncated to int before adding. The two defence values are also
            // integer-divided by GuardianDefend, so their remainders are dropped before they count
            // toward power.
            int totalPower = (int)totalparam[(int)Stat.Parameter.attackDamage] + (int)totalparam[(int)Stat.Parameter.maxHealth] + (int)totalparam[(int)Stat.Parameter.physicalDefence] / Define.Value.GuardianDefend + (int)totalparam[(int)Stat.Parameter.magicalDefence] / Define.Value.GuardianDefend;

            return totalPower;
        }

        /// <summary>
        /// Returns an empty array for an unequipped slot, which is why the aggregate above checks
        /// IsEquiped before calling.
        /// </summary>
        public float[] GetServantSlotStat(int _Index) {
            float[] stats = new float[0];
            if (servantSlot[_Index].IsEquiped() == false)
                return stats;

            Fensanix.ANewGDR.AData itemData = GameDataRepository.Inst.GetItemTableData(servantSlot[_Index].tableID);
            int rarityType = itemData.GetValueInt(ItemTableKey.rarity_type);

            Fensanix.ANewGDR.AData itemUpgradeData = null;
            // The item's rarity picks the upgrade row. Two-star uses one fixed row, while three-
            // and four-star rows are offset by the slot's grade, so grade 2 on a three-star item
            // reads rarity_three_start + 2.
            if (rarityType == (int)ItemTable.RarityType.TwoStar) {
                itemUpgradeData = GameDataRepository.Inst.GetItemUpgardeTableData(ItemUpgradeTableKey.rarity_two_start);
            } else if (rarityType == (int)ItemTable.RarityType.ThreeStar) {
                itemUpgradeData = GameDataRepository.Inst.GetItemUpgardeTableData(ItemUpgradeTableKey.rarity_three_start + servantSlot[_Index].grade);
            } else if (rarityType == (int)ItemTable.RarityType.FourStar) {
                itemUpgradeData = GameDataRepository.Inst.GetItemUpgardeTableData(ItemUpgradeTableKey.rarity_four_start + servantSlot[_Index].grade);
            }


            // At grade 0 or below the upgrade row is not passed, so only the item's own params
            // count.
            if (servantSlot[_Index].grade <= 0) {
                stats = Stat.GetUIParameters(GameDataRepository.Inst.GetItemParamTableData(servantSlot[_Index].tableID));
            } else {
                stats = Stat.GetUIParameters(GameDataRepository.Inst.GetItemParamTableData(servantSlot[_Index].tableID),
                    itemUpgradeData);
            }

            return stats;
        }

        // 모든 슬롯에 장착되어 있는지 Check.
        public bool IsEquipAllServantSlot() {

            // Returns true for an empty slot array, because the loop never finds an unequipped
            // slot.
            for (int i = 0; i < servantSlot.Length; ++i) {
                if (servantSlot[i].IsEquiped() == false)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 기본 캐릭터 스텟 + 장착 중인 장비 스텟을 모두 더합니다.
        /// </summary>
        /// <returns>합산된 스텟정보</returns>
        public float[] GetPlusParam() {

            // UI-form character totals plus UI-form regular gear totals. Super and hero gear are
            // not included here.
            float[] charoter = GetCharacterPlusParam();
            float[] gear = GetGearParam(true);
            float[] servantTotal = Stat.Parameter.CreateEmptyElements();
            for (int i = 0; i < servantTotal.Length; ++i) {
                servantTotal[i] = charoter[i] + gear[i];
            }

            return servantTotal;
        }
        /// <summary>
        /// 기본 캐릭터의 보유 스텟을 모두 합산합니다.
        /// </summary>
        /// <returns>합산된 스텟정보</returns>
        public float[] GetCharacterPlusParam() {

            // All four table rows are converted with GetUIParameters, so these totals are in
            // display form.
            float[] BaseParam = Stat.GetUIParameters(this.GetBaseParamTableData());
            float[] CharacterLevelParam = Stat.GetUIParameters(this.GetLevelParamTableData());
            float[] CharacterGradeParam = Stat.GetUIParameters(this.GetServantGradeTableData());
            float[] CharacterRarityParam = Stat.GetUIParameters(this.GetServantRarityParamTableData());

            // 진화
            float[] baseCharacterGradeParam = SetBaseGradeStat(grade);

            float[] CharacterTotalParam = Stat.Parameter.CreateEmptyElements();
            for (int i = 0; i < CharacterTotalParam.Length; ++i) {
                // The grade-param row is a per-level increment: a grade value of 2 at level 30
                // adds 60. The level-param row is added once as-is.
                CharacterTotalParam[i] = BaseParam[i] + baseCharacterGradeParam[i] + CharacterLevelParam[i] + CharacterGradeParam[i] * level + CharacterRarityParam[i];
            }

            return CharacterTotalParam;
        }


        /// <summary>
        /// 기본 캐릭터의 보유 스텟을 모두 합산합니다.
        /// </summary>
        /// <returns>합산된 스텟정보</returns>
        public float[] GetCharacterPlusParam(int _Level) {

            // Same sum as the parameterless overload, but the given level is used both for the
            // level-param row and as the grade multiplier; grade itself stays the current one.
            float[] BaseParam = Stat.GetUIParameters(this.GetBaseParamTableData());
            float[] CharacterLevelParam = Stat.GetUIParameters(this.GetLevelParamTableData(_Level));
            float[] CharacterGradeParam = Stat.GetUIParameters(this.GetServantGradeTableData());
            float[] CharacterRarityParam = Stat.GetUIParameters(this.GetServantRarityParamTableData());

            // 진화
            float[] baseCharacterGradeParam = SetBaseGradeStat(grade);

            float[] CharacterTotalParam = Stat.Parameter.CreateEmptyElements();
            for (int i = 0; i < CharacterTotalParam.Length; ++i) {
                CharacterTotalParam[i] = BaseParam[i] + baseCharacterGradeParam[i] + CharacterLevelParam[i] + CharacterGradeParam[i] * _Level + CharacterRarityParam[i];
            }

            return CharacterTotalParam;
        }


        /// <summary>
        /// 캐리터(기본 + 레벨업 + 희귀도 + 등급 + 슈퍼장비)의 총 스텟정보를 합산합니다.
        /// </summary>
        /// <returns>합산된 스텟정보</returns>
        public float[] GetCharacterPlusEquipParam() {

            float[] BaseParam = Stat.GetUIParameters(this.GetBaseParamTableData());
            float[] CharacterLevelParam = Stat.GetUIParameters(this.GetLevelParamTableData());
            float[] CharacterGradeParam = Stat.GetUIParameters(this.GetServantGradeTableData());
            float[] CharacterRarityParam = Stat.GetUIParameters(this.GetServantRarityParamTableData());
            // Adds the flat UI-form super-gear options on top of the same five character terms.
            // GetEquipmentParam feeds this total to each super gear's option calculation.
            float[] superGearParam = GetSuperGearParam(true);

            // 진화
            float[] baseCharacterGradeParam = SetBaseGradeStat(grade);

            float[] CharacterTotalParam = Stat.Parameter.CreateEmptyElements();
            for (int i = 0; i < CharacterTotalParam.Length; ++i) {
                CharacterTotalParam[i] = BaseParam[i] + baseCharacterGradeParam[i] + CharacterLevelParam[i] + CharacterGradeParam[i] * level + CharacterRarityParam[i] + superGearParam[i];
            }

            return CharacterTotalParam;
        }


        /// <summary>
        /// _Postion is the 1-based gear position, so position 1 reads servantGear[0]. The level row
        /// is chosen by character type, class type, that gear's level and its stored position.
        /// </summary>
        public float[] GetGearLevelParam(int _Postion, bool _UIPrame) {

            Fensanix.ANewGDR.AData characterData = GetCharacterTableData();
            int type = characterData.GetValueInt(CharacterTableKey.character_type);
            int rank = characterData.GetValueInt(CharacterTableKey.class_type);
            int level = servantGear[_Postion - 1].level;
            int postion = servantGear[_Postion - 1].position;
            int grade = servantGear[_Postion - 1].grade;

            Fensanix.ANewGDR.AData gearLevelParam = GameDataRepository.Inst.GetItemLevelTableData(type, rank, level, postion);

            float[] stats = Stat.Parameter.CreateEmptyElements();
            if (_UIPrame) {
                stats = Stat.GetUIParameters(gearLevelParam);
            } else {
                stats = Stat.GetParameters(gearLevelParam);
            }
            return stats;
        }

        public float[] GetGearNextLevelParam(int _Postion, bool _UIPrame) {

            Fensanix.ANewGDR.AData characterData = GetCharacterTableData();
            int type = characterData.GetValueInt(CharacterTableKey.character_type);
            int rank = characterData.GetValueInt(CharacterTableKey.class_type);
            // Same lookup one level higher, used to preview an upgrade.
            int level = servantGear[_Postion - 1].level + 1;
            int postion = servantGear[_Postion - 1].position;
            int grade = servantGear[_Postion - 1].grade;

            Fensanix.ANewGDR.AData gearLevelParam = GameDataRepository.Inst.GetItemLevelTableData(type, rank, level, postion);


            float[] stats = Stat.Parameter.CreateEmptyElements();
            if (_UIPrame) {
                stats = Stat.GetUIParameters(gearLevelParam);
            } else {
                stats = Stat.GetParameters(gearLevelParam);
            }
            return stats;
        }

        public float[] GetGearNextGradeParam(int _Postion, bool _UIPrame) {

            Fensanix.ANewGDR.AData characterData = GetCharacterTableData();
            int type = characterData.GetValueInt(CharacterTableKey.character_type);
            int rank = characterData.GetValueInt(CharacterTableKey.class_type);
            int level = servantGear[_Postion - 1].level;
            int postion = servantGear[_Postion - 1].position;
            // Looks one grade ahead and stops at max_grade, returning all zeros beyond it. The row
            // is converted with Stat.GetParameters.
            int grade = servantGear[_Postion - 1].grade + 1;

            float[] stats = Stat.Parameter.CreateEmptyElements();

            // 현재 최고 단계 이상으로는 가져오지 않도록 한다...
            if (grade <= GradeUpItemTableKey.max_grade) {
                Fensanix.ANewGDR.AData gearGradeParam = GameDataRepository.Inst.GetItemGradeTableData(type, rank, grade, postion);
                stats = Stat.GetParameters(gearGradeParam);
            }

            return stats;
        }

        public float[] GetGearGradeParam(int _Postion, bool _UIPrame) {
            Fensanix.ANewGDR.AData characterData = GetCharacterTableData();
            int type = characterData.GetValueInt(CharacterTableKey.character_type);
            int rank = characterData.GetValueInt(CharacterTableKey.class_type);
            int level = servantGear[_Postion - 1].level;
            int postion = servantGear[_Postion - 1].position;
            int grade = servantGear[_Postion - 1].grade;

            float[] stats = Stat.Parameter.CreateEmptyElements();

            // Grade 0 has no grade row, so the multiplier array stays zero and GetGearParam falls
            // back to the bare level stat.
            if (grade > 0) {
                Fensanix.ANewGDR.AData gearGradeParam = GameDataRepository.Inst.GetItemGradeTableData(type, rank, grade, postion);
                stats = Stat.GetParameters(gearGradeParam);
            }

            return stats;
        }

        public float GetGearPercent(int _Postion, bool _UIPrame) {

            // Returns the first positive element times 100. If none is positive, the value left
            // over is the last element times 100, which is 0 for an all-zero array.
            float[] stats = GetGearGradeParam(_Postion, _UIPrame);

            float value = 0;

            for (int i = 0; i < stats.Length; ++i) {
                value = stats[i] * 100f;

                if (value > 0)
                    break;
            }
            return value;
        }

        public float GetGearNextPercent(int _Postion, bool _UIPrame) {
            // Same first-positive-element rule as GetGearPercent, applied to the next grade's row.
            float[] stats = GetGearNextGradeParam(_Postion, _UIPrame);

            float value = 0;

            for (int i = 0; i < stats.Length; ++i) {
                value = stats[i] * 100f;

                if (value > 0)
                    break;
            }

            return value;
        }

        // 단계별 레벨 스텟 끌어오기
        public float[] GetGearParam(int _Postion, bool _UIPrame) {

            // Per stat, the level value is scaled by one plus the grade fraction and rounded up.
            // For example, 105 with a grade value of 0.1 gives 115.5, stored as 116.
            float[] levelParam = GetGearLevelParam(_Postion, _UIPrame);
            float[] gradeParam = GetGearGradeParam(_Postion, _UIPrame);

            float[] gear = new float[levelParam.Length];


            for (int i = 0; i < levelParam.Length; ++i) {

                float value = levelParam[i] * (1 + gradeParam[i]);

                value = (float)System.Math.Ceiling(value);

                gear[i] = value;
            }

            return gear;
        }

        // 다음 단계의 레벨 스탯을 가져옴
        public float[] GetGearNextParam(int _Postion, bool _UIPrame) {

            // Pairs the next level's stats with the current grade, so it previews a level-up only.
            float[] levelParam = GetGearNextLevelParam(_Postion, _UIPrame);
            float[] gradeParam = GetGearGradeParam(_Postion, _UIPrame);

            float[] gear = new float[levelParam.Length];


            for (int i = 0; i < levelParam.Length; ++i) {

                float value = levelParam[i] * (1 + gradeParam[i]);

                value = (float)System.Math.Ceiling(value);

                gear[i] = value;
            }

            return gear;
        }

        /// <summary>
        /// Totals all regular gear in raw form without rounding, unlike the bool overload which
        /// rounds each gear value up before adding.
        /// </summary>
        public float[] GetGearParam() {

            float[] gearParam = Stat.Parameter.CreateEmptyElements();

            for (int i = 0; i < servantGear.Length; ++i) {

                float[] levelParam = GetGearLevelParam(i + 1, false);
                float[] gradeParam = GetGearGradeParam(i + 1, false);

                for (int j = 0; j < levelParam.Length; ++j) {

                    float value = levelParam[j] * (1 + gradeParam[j]);

                    gearParam[j] += value;
                }
            }
            return gearParam;

        }

        /// <summary>
        /// Same sum as GetSuperGearParam(false).
        /// </summary>
        public float[] GetSuperGearParam() {

            float[] gearParam = Stat.Parameter.CreateEmptyElements();

            for (int i = 0; i < servantSuperGear.Length; ++i) {
                float[] option = servantSuperGear[i].GetOption(false);
                for (int j = 0; j < option.Length; ++j) {

                    gearParam[j] += option[j];
                }
            }

            return gearParam;
        }


        public float[] GetSuperGearParam(bool _UIParam) {

            float[] gearParam = Stat.Parameter.CreateEmptyElements();

            for (int i = 0; i < servantSuperGear.Length; ++i) {
                float[] option = servantSuperGear[i].GetOption(_UIParam);
                for (int j = 0; j < option.Length; ++j) {

                    gearParam[j] += option[j];
                }
            }

            return gearParam;
        }

        // 슈퍼장비 합산가능한 스텟 반환
        public float[] GetEquipmentParam(bool _UIParam) {

            // Regular gear totals plus super-gear options worked out from the character's full
            // stats, which already include the flat super-gear options. The inner loop runs to
            // characterParam.Length, so each option array must be at least that long.
            float[] gearParam = GetGearParam(_UIParam);
            float[] characterParam = GetCharacterPlusEquipParam();

            float[] superEquipParam = Stat.Parameter.CreateEmptyElements();
            for (int i = 0; i < servantSuperGear.Length; ++i) {
                float[] option = servantSuperGear[i].GetOption(characterParam);
                for (int j = 0; j < characterParam.Length; ++j) {
                    superEquipParam[j] += option[j];
                }
            }

            float[] gearParamTotal = Stat.Parameter.CreateEmptyElements();
            for (int i = 0; i < gearParamTotal.Length; ++i) {
                gearParamTotal[i] = gearParam[i] + superEquipParam[i];
            }

            return gearParamTotal;
        }

        /// <summary>
        /// Rounds each gear's contribution up before adding it, so two gears at 10.2 each give 22
        /// rather than 20.4.
        /// </summary>
        public float[] GetGearParam(bool _UIParam) {

            float[] gearParam = Stat.Parameter.CreateEmptyElements();

            for (int i = 0; i < servantGear.Length; ++i) {

                float[] levelParam = GetGearLevelParam(i + 1, _UIParam);
                float[] gradeParam = GetGearGradeParam(i + 1, _UIParam);

                for (int j = 0; j < levelParam.Length; ++j) {

                    float value = levelParam[j] * (1 + gradeParam[j]);

                    value = (float)System.Math.Ceiling(value);
                    gearParam[j] += value;
                }
            }

            return gearParam;
        }


        /// <summary>
        /// Integer score made of level × 5, the sum of regular gear levels, weighted skill levels,
        /// grade × 15, rarityId × 3 and the table's pvp_adjust.
        /// </summary>
        public int GetClassPower() {

            // Level
            int classLevelPower = level * 5;

            // Gear
            int classGearPower = 0;
            for (int i = 0; i < servantGear.Length; ++i) {
                classGearPower += servantGear[i].level;
            }

            // Skill
            int classSkillPower = 0;
            // Skill i adds level × i, and the first skill adds level × 2 instead of × 0. For
            // levels 10, 20 and 30 this gives 20 + 20 + 60 = 100.
            for (int i = 0; i < skillList.Length; ++i) {
                if (i == 0)
                    classSkillPower += skillList[i].level * 2;

                classSkillPower += skillList[i].level * i;
            }

            // Grade
            int classGradePower = grade * 15;

            // Rarity
            int classRarityPower = rarityId * 3;

            // Adjust
            int adjustValue = GetCharacterTableData().GetValueInt(CharacterTableKey.pvp_adjust);

            int classPower = classLevelPower + classGearPower + classSkillPower + classGradePower + classRarityPower + adjustValue;

            return classPower;
        }

        /// <summary>
        /// Resolves the gear item for a position from the character's type and class alone, without
        /// regard to the gear's current level or grade.
        /// </summary>
        public Fensanix.ANewGDR.AData GetGearItemTableData(int _Postion) {
            Fensanix.ANewGDR.AData characterData = GetCharacterTableData();
            int type = characterData.GetValueInt(CharacterTableKey.character_type);
            int rank = characterData.GetValueInt(CharacterTableKey.class_type);
            int postion = _Postion;

            float[] stats = Stat.Parameter.CreateEmptyElements();

            int itemGearId = GameDataRepository.Inst.GetItemLevelNameItemId(type, rank, postion);
            Fensanix.ANewGDR.AData gearItemData = GameDataRepository.Inst.GetItemTableData(itemGearId);

            return gearItemData;
        }

        /// <summary>
        /// Returns only the id part of GetGearItemTableData's lookup. The Init methods call it to
        /// fill gear tableIDs.
        /// </summary>
        public int GetGearItemId(int _Postion) {
            Fensanix.ANewGDR.AData characterData = GetCharacterTableData();
            int type = characterData.GetValueInt(CharacterTableKey.character_type);
            int rank = characterData.GetValueInt(CharacterTableKey.class_type);
            int postion = _Postion;

            float[] stats = Stat.Parameter.CreateEmptyElements();

            int itemGearId = GameDataRepository.Inst.GetItemLevelNameItemId(type, rank, postion);


            return itemGearId;
        }



        /// <summary>
        /// For grade above 1, reads the character's level-param row at grade × GradeCorrectLV, so
        /// grade works as an extra virtual level. Grade 0 or 1 yields all zeros. The lookup reads
        /// the instance's grade field.
        /// </summary>
        public float[] SetBaseGradeStat(int _Grade) {

            float[] stats = Stat.Parameter.CreateEmptyElements();

            if (grade > 1) {
                Fensanix.ANewGDR.AData levelData = LevelTable.GetLevelParamTable(GetCharacterTableData(), grade * Define.Value.GradeCorrectLV);
                stats = Stat.GetParameters(levelData);
            }

            return stats;
        }

        /// <summary>
        /// 서번트 레어리티(별 5개 등)를 확인 할 수 있는 메서드입니다.
        /// </summary>
        /// <returns></returns>
        public ServantTable.RarityType GetServantRarityType() {
            return (ServantTable.RarityType)GameDataRepository.Inst.GetServantRarityTableData(rarityId).GetValueInt(ServantRarityTableKey.rarity_type);
        }

        public Fensanix.ANewGDR.AData GetServantRarityTableData() {
            return GameDataRepository.Inst.GetServantRarityTableData(rarityId);
        }

        public Fensanix.ANewGDR.AData GetServantGradeTableData() {
            return GameDataRepository.Inst.GetGradeParamTableData(tableID, grade);
        }

        /// <summary>
        /// Slot rows are keyed by both character and rarity, which is why InitServantSlot needs
        /// rarityId assigned first.
        /// </summary>
        public Fensanix.ANewGDR.AData GetServantSlotTableData() {
            return GameDataRepository.Inst.GetServantSlotTableData(tableID, rarityId);
        }

        public Fensanix.ANewGDR.AData GetServantRarityParamTableData() {
            return GameDataRepository.Inst.GetRarityParamTableData(tableID, rarityId);
        }

        /// <summary>
        /// Looks up the inventory stack tied to this character id. IsInfoEvolutionView treats a
        /// null result as zero stones.
        /// </summary>
        public Inventory.Item GetStoneInfo() {
            return References._GamerData.Inven.InInvenToCharacterID(tableID);
        }

        /// <summary>
        /// Linear search returning the first skill with a matching id, or null when none matches.
        /// </summary>
        public Skill GetSkill(int _tableID) {
            foreach (Skill skill in skillList) {
                if (skill.tableID == _tableID) {
                    return skill;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the copies made by SetDummySkill. This returns null when SetDummySkill has not
        /// run since skills changed.
        /// </summary>
        public Skill GetDummySkill(int _tableID) {
            foreach (Skill skill in dummySkillList) {
                if (skill.tableID == _tableID) {
                    return skill;
                }
            }
            return null;
        }

        public int[] GetActiveSkill() {
            // Collects the ids of skills used by button into an ArrayList of boxed ints.
            // ToArray(typeof(int)) unboxes them into an int[], which is empty when none match.
            ArrayList skillIds = new ArrayList();
            foreach (Skill skill in skillList) {
                if (skill.GetUseType() == SkillTable.UseType.ActiveButton) {
                    skillIds.Add(skill.tableID);
                }
            }
            return (int[])skillIds.ToArray(typeof(int));
        }

        /// <summary>
        /// Same collection as GetActiveSkill, but for passive skills.
        /// </summary>
        public int[] GetPassiveSkill() {
            ArrayList skillIds = new ArrayList();
            foreach (Skill skill in skillList) {
                if (skill.GetUseType() == SkillTable.UseType.Passive) {
                    skillIds.Add(skill.tableID);
                }
            }
            return (int[])skillIds.ToArray(typeof(int));
        }

        /// <summary>
        /// Allocates a new array one longer than before on each call. Duplicate ids are not
        /// checked, so adding the same skill twice gives two entries and GetSkill finds only the
        /// first.
        /// </summary>
        public void CreateSkill(Skill _skill) {
            ArrayList al = new ArrayList(skillList);
            al.Add(_skill);
            this.skillList = (Skill[])al.ToArray(typeof(Skill));
        }



        // NEW 검사

        public bool IsInfoNew() {

            // Checks are tried in order and stop at the first true one, so later, costlier checks
            // such as the inventory lookup in the evolution check run only when earlier ones are
            // false.
            if (IsInfoEquipView())
                return true;

            if (IsInfoSlotView())
                return true;

            if (IsInfoEvolutionView())
                return true;

            if (IsInfoSkillView())
                return true;

            return false;

        }
        public bool IsInfoEquipView() {

            for (int i = 0; i < servantGear.Length; ++i) {
                if (servantGear[i].IsInfoView(level))
                    return true;
            }

            for (int i = 0; i < servantSuperGear.Length; ++i) {
                if (servantSuperGear[i].IsInfoView())
                    return true;
            }
            // Hero gear counts toward the flag only for character type 0, matching the only case
            // in which InitServantGear assigns hero gear item ids.
            if ((int)CharacterTable.GetCharacterType(this.GetCharacterTableData()) == 0) {
                for (int i = 0; i < heroGear.Length; ++i) {
                    if (heroGear[i].IsInfoView())
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The equipment check without the hero-gear part, so regular and super gear can be flagged
        /// apart from hero gear.
        /// </summary>
        public bool IsInfoGuardianEquipView() {

            for (int i = 0; i < servantGear.Length; ++i) {
                if (servantGear[i].IsInfoView(level))
                    return true;
            }

            for (int i = 0; i < servantSuperGear.Length; ++i) {
                if (servantSuperGear[i].IsInfoView())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false for any character whose type is not 0, without looking at hero gear.
        /// </summary>
        public bool IsInfoHeroEquipView() {

            if ((int)CharacterTable.GetCharacterType(this.GetCharacterTableData()) == 0) {
                for (int i = 0; i < heroGear.Length; ++i) {
                    if (heroGear[i].IsInfoView())
                        return true;
                }
            }
            return false;
        }

        public bool IsInfoSlotView() {
            for (int i = 0; i < servantSlot.Length; ++i) {
                if (servantSlot[i].IsInfoView(level))
                    return true;
            }
            return false;
        }

        public bool IsInfoEvolutionView() {
            // A character already at gradeMax never shows the evolution flag.
            if (grade >= ServantTable.gradeMax) {
                return false;
            }

            Inventory.Item stone = GetStoneInfo();
            int count = stone != null ? stone.stackCount : 0;

            // The flag shows once the held stones reach the cost of the next grade. For example,
            // if the next grade costs 50 stones, holding 49 gives false and holding 50 gives true.
            int max = grade >= ServantTable.gradeMax ? -1 : CostTable.GetStoneMax(grade + 1);
            if (count < max) {
                return false;
            }

            return true;
        }

        public bool IsInfoSkillView() {
            for (int i = 0; i < skillList.Length; ++i) {
                if (skillList[i].IsInfoView(level))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Total stones to reach the table-defined grade from nothing, summing each grade's cost
        /// from 1 up. For a grade of 3 this is GetStoneMax(1) + GetStoneMax(2) + GetStoneMax(3),
        /// and a grade of 0 returns 0.
        /// </summary>
        public static int GetNeedStoneCount(int _GuardianId) {
            Fensanix.ANewGDR.AData data = GameDataRepository.Inst.GetCharacterTableData(_GuardianId);
            if (data.GetValueInt(CharacterTableKey.grade) == 0)
                return 0;

            int needStone = 0;
            for (int i = 1; i <= data.GetValueInt(CharacterTableKey.grade); i++) {
                needStone += CostTable.GetStoneMax(i);
            }
            return needStone;

        }

        //  관리자공지 : 가디언 획득관련
        public static string GetAnnounceGuardian(int _TableId, int _Grade, string _Where, string _How) {



            Fensanix.ANewGDR.AData _CharacterData = GameDataRepository.Inst.GetCharacterTableData(_TableId);
            string _Name = StringTable.GetCharacterText(_TableId, CharacterTableKey.character_name, _CharacterData);

            // Prepends one star per grade, so grade 3 gives three stars before the name and grade
            // 0 leaves it unchanged.
            for (int i = 0; i < _Grade; i++) {
                _Name = "★" + _Name;
            }

            // Joins bracketed tag strings around the current user id, the place text, the grade's
            // colour tag with the starred name, and the method text.
            string result = "[FFC843]" + References._GamerData.userId + "[FFFFFF]" + _Where + " " + ServantTable.GetGradeHtmlColor(_Grade) + _Name + " [FFFFFF]" + _How;


            // Sends the announcement as a side effect before returning it, so each call broadcasts
            // once even if the caller only needs the string.
            ChattingManager.getInstance().announce(result);
            return result;
        }

    }

}
