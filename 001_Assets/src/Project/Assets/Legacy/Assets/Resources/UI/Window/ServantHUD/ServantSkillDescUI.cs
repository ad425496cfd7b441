/*
 * Fills a skill-info popup for a servant with an icon, name, level, texts and a list of rows, one
 * per displayable skill effect, each showing the value at the current level and at the next.
 * SetData looks up the skill row and walks its effect ids, adding the servant's devil trigger
 * option effects when asked. SetEffectDesc turns each effect's affect entries into rows through
 * SetDescSlot, and follows Aura and SkillEffect links recursively. Rows come from a pool of
 * GuardianSkillDescSlot objects under mGrid that is reused between calls, and mDescCount is the
 * shared cursor telling SetDescSlot which pooled row to fill next and SetData which leftover rows
 * to hide. SetNonActiveSkill and SetClassSkill reuse the same labels but hide every row.
 */
using UnityEngine;
using System.Collections.Generic;

using Torvaria;
using Fensanix;
using static Fensanix.ANewGDR;




namespace Torvaria
{
    public class ServantSkillDescUI : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Root object toggled by OnShow and Hide.
        /// </summary>
        public GameObject window;
        public UIScrollView mView;
        public UIGrid mGrid;
        /// <summary>
        /// Prefab instantiated under mGrid whenever the pool has no row left to reuse.
        /// </summary>
        public GameObject mSlot;

        public UISprite mSkillImg;
        public UILabel mName;
        public UILabel mLv;

        public UILabel mEffectDesc;
        public UILabel mDesc;
        /// <summary>
        /// Unlock hint; unlike the other labels it is used without a null check in SetData,
        /// SetNonActiveSkill and SetClassSkill, so it must be assigned.
        /// </summary>
        public UILabel mNoActiveDesc;

        private string mSkillDesc;

        /// <summary>
        /// Servant whose bonus parameters feed the damage and recovery formulas and whose tableID
        /// keys the devil trigger table; set by SetData.
        /// </summary>
        private Servant mServant;

        /// <summary>
        /// When true, SetDesc reads the option effects of the servant's devil trigger row after the
        /// skill's own effects.
        /// </summary>
        private bool IsDevilTriger = false;
        /// <summary>
        /// When true, every row filled during the pass also gets SetEffect called on it.
        /// </summary>
        private bool IsSkillUpdate = false;

        /// <summary>
        /// Pool of rows in grid order; it only grows in AddDescSlot, and rows past the current
        /// count are hidden rather than destroyed.
        /// </summary>
        private List<GuardianSkillDescSlot> mSlots = new List<GuardianSkillDescSlot>();

        /// <summary>
        /// Number of rows written in the current pass, which is also the pool index SetDescSlot
        /// fills next; SetEffectDesc raises it after each row it writes.
        /// </summary>
        private int mDescCount = 0;

        /// <summary>
        /// Values of the affect index column of the skill effect table that this popup handles; an
        /// index not listed here produces no row.
        /// </summary>
        public enum EffectIndex
        {
            Dmg = 1, 
            Recovery = 3,
            StatUp = 5,
            SkillCoolTimeDown = 6,
            BloodSucking = 8,
            Aura = 9, 
            DmgDown = 10,
            SkillEffect = 11,
            Absorption = 23,
            Reflection = 24,
            Revival = 25,
            Silence=27,
            RecoveryUp=31,
        }

        /// <summary>
        /// Read from the value_3 column of a damage affect and cast; values outside 0 to 3 produce
        /// no row.
        /// </summary>
        public enum DmgType
        {
            Physical = 0,
            Magic = 1,
            Pierce=2,
            Persent=3, 
        }

        /// <summary>
        /// Destroys every child of the grid and empties the pool, so the next SetDescSlot call
        /// starts by instantiating at index 0.
        /// </summary>
        private void Clear()
        {
            foreach (Transform t in mGrid.transform)
            {
                Object.Destroy(t.gameObject);
            }

            mSlots.Clear();
            mDescCount = 0;
        }

        /// <summary>
        /// Instantiates a row under the grid, fills it and appends it to the pool; it does not
        /// touch mDescCount, which the caller advances.
        /// </summary>
        public void AddDescSlot(string _Title, string _Amount,string _UpAmount)
        {
            GameObject descSlt = Util.InstantiatePrefab(mSlot, ((Component)mGrid).transform);
            GuardianSkillDescSlot slot = descSlt.GetComponent<GuardianSkillDescSlot>();

            slot.Init(_Title, _Amount, _UpAmount);

            // New rows get the same SetEffect treatment as reused ones, so a pass looks the same
            // whether the pool grew or not.
            if (IsSkillUpdate)
            {
                slot.SetEffect();
            }

            descSlt.SetActive(true);

            mSlots.Add(slot);
        }

        /// <summary>
        /// Writes one row at the cursor position, reusing a pooled row when one exists. Example:
        /// with two pooled rows and mDescCount 2, 2 + 1 &gt; 2, so a third row is instantiated;
        /// with mDescCount 1 the existing second row is re-initialised in place.
        /// </summary>
        public void SetDescSlot(string _Title, string _Amount,string _UpAmount)
        {
            if (mDescCount + 1 > mSlots.Count)
            { 
                AddDescSlot(_Title,_Amount,_UpAmount);
            }
            else
            {
                mSlots[mDescCount].Init(_Title, _Amount, _UpAmount);
                if(IsSkillUpdate)
                {
                    mSlots[mDescCount].SetEffect();
                }
            }
        }


        /// <summary>
        /// Counts the affect entries that match a listed effect index across the skill's effect
        /// ids, and across the devil trigger option effects when that flag is set and a row is
        /// given; it does not follow Aura or SkillEffect links.
        /// </summary>
        private int GetSkillDescCount(AData _Td, AData _DevilTd, int _Level)
        { 
            int count = 0;

            // Effect columns are numbered from 1 to count_effect inclusive, each key formed as
            // column name, separator and number.
            for (int i = 1; i < SkillTableKey.count_effect + 1; i++)
            {
                int EffectId = _Td.GetValueInt(SkillTableKey.effect_id + Define.String.ArraySep + i);

                count += GetSkillDescCount(EffectId, _Level);
            }

            if (IsDevilTriger && _DevilTd != null)
            {
                for (int i = 1; i < DevilTriggerTableKey.count_option_effect + 1; i++)
                {
                    int mID = mServant.tableID;
                    int EffectId = _DevilTd.GetValueInt(DevilTriggerTableKey.option_effect_id + Define.String.ArraySep + i);

                    count += GetSkillDescCount(EffectId, _Level);
                }
            }

            return count;
        }

        /// <summary>
        /// Returns 0 when the effect id has no row; otherwise adds one for each of the count_affect
        /// entries whose index is one of the listed EffectIndex values.
        /// </summary>
        private int GetSkillDescCount(int _EffectID, int _Level)
        {
            int count = 0;

            AData effecttd = GameDataRepository.Inst.GetSkillEffectTableData(_EffectID);

            if (effecttd == null)
            {
                return count;
            }

            for (int i = 1; i <= SkillEffectKey.count_affect; i++)
            {
                string Amount = string.Empty;

                int Effect = effecttd.GetValueInt(SkillEffectKey.index + Define.String.ArraySep + i);

                if (Effect == (int)EffectIndex.Dmg)
                {
                    count++;
                }
                else if (Effect == (int)EffectIndex.Recovery)
                {
                    count++;
                }
                else if (Effect == (int)EffectIndex.BloodSucking)
                {
                    count++;
                }
                else if (Effect == (int)EffectIndex.Aura)
                {
                    count++;
                }
                else if (Effect == (int)EffectIndex.SkillCoolTimeDown)
                {
                    count++;
                }
                else if (Effect == (int)EffectIndex.Absorption)
                {
                    count++;
                }
                else if (Effect == (int)EffectIndex.Reflection)
                {
                    count++;
                }
                else if (Effect == (int)EffectIndex.DmgDown)
                {
                    count++;
                }
                else if (Effect == (int)EffectIndex.StatUp)
                {
                    count++;
                }
                else if (Effect == (int)EffectIndex.SkillEffect)
                {
                    count++;
                }
                else if (Effect == (int)EffectIndex.Revival)
                {
                    count++;
                }
                else if (Effect == (int)EffectIndex.Silence || Effect == (int)EffectIndex.RecoveryUp)
                {
                    count++;
                }
            }

            return count;
        }


        /// <summary>
        /// Entry point for an active skill, and the order matters. Every pooled row is first turned
        /// on, the cursor is reset to 0, and the flags and servant are stored before SetDesc reads
        /// them. Rows are then filled from index 0, every row at or past the cursor is hidden, and
        /// the grid is laid out. Example: five pooled rows with three rows written leaves rows 3
        /// and 4 hidden.
        /// </summary>
        public void SetData(int _ID, int _Level, Servant _Servnat, bool _IsDevilTriger, bool _IsSkillUpdate)
        {
            // Turns every pooled row back on, so rows hidden by SetNonActiveSkill, SetClassSkill
            // or a shorter earlier skill show again when they are reused.
            for (int i = 0; i < mSlots.Count; i++)
            { 
                mSlots[i].gameObject.SetActive(true);
            }

            mDescCount = 0;
            IsDevilTriger = _IsDevilTriger;
            IsSkillUpdate = _IsSkillUpdate;

            mServant = _Servnat;

            // The skill row drives both the header labels and the effect ids walked below.
            AData std = GameDataRepository.Inst.GetSkillTableData(_ID);

            if (mSkillImg != null)
            {
                mSkillImg.spriteName = std.GetValue(SkillTableKey.icon_path);
            }

            if (mName != null)
            {
                mName.text = StringTable.GetSkillText(_ID, SkillTableKey.name, std);
            }

            if (mLv != null)
            {
                mLv.text = "Lv."+_Level.ToString();
            }

            if (mEffectDesc != null)
            {
                mEffectDesc.text = StringTable.GetSkillText(_ID, SkillTableKey.effect_desc, std);
            }

            if (mDesc != null)
            {
                mDesc.text = StringTable.GetSkillText(_ID, SkillTableKey.desc, std);
            }

            // Clears any unlock hint left by SetNonActiveSkill.
            mNoActiveDesc.text = string.Empty;
            mNoActiveDesc.gameObject.SetActive(false);

            int count = 0;

            if (!_IsDevilTriger)
            {
                count = GetSkillDescCount(std, null, _Level);
            }
            else
            {
                // The devil trigger row is keyed by the servant's tableID, not by the skill id.
                AData dtd = GameDataRepository.Inst.GetDevilTriggerTableData(_Servnat.tableID);
                count = GetSkillDescCount(std, dtd, _Level);
            }

            if (!_IsDevilTriger)
            {
                SetDesc(std, null, _Level);
            }
            else
            {
                AData dtd = GameDataRepository.Inst.GetDevilTriggerTableData(_Servnat.tableID);
                SetDesc(std, dtd, _Level);
            }

            // Hides pooled rows left over from an earlier, longer skill; without this they would
            // keep showing old values.
            for (int i = mDescCount; i < mSlots.Count; i++)
            {
                mSlots[i].gameObject.SetActive(false);
            }

            // Re-lays out the grid after rows were shown or hidden.
            mGrid.Reposition();
        }

        /// <summary>
        /// Shows a locked skill: every row is hidden, the level is blank, and the hint is the
        /// rarity color name for the slot's index followed by the unlock text. The cursor is not
        /// reset here; SetData resets it on its next call.
        /// </summary>
        public void SetNonActiveSkill(SkillSlot _Slot)
        {
           

            for (int i = 0; i < mSlots.Count; i++)
            {
                mSlots[i].gameObject.SetActive(false);
            }

            AData std = GameDataRepository.Inst.GetSkillTableData(_Slot.skillID);

            if (mSkillImg != null)
            {
                mSkillImg.spriteName = std.GetValue(SkillTableKey.icon_path);
            }

            if (mName != null)
            {
                mName.text = StringTable.GetSkillText(_Slot.skillID, SkillTableKey.name, std);
            }

            if (mLv != null)
            {
                mLv.text =string.Empty;
            }

            if (mEffectDesc != null)
            {
                mEffectDesc.text = StringTable.GetSkillText(_Slot.skillID, SkillTableKey.effect_desc, std);
            }

            if (mDesc != null)
            {
                mDesc.text = StringTable.GetSkillText(_Slot.skillID, SkillTableKey.desc, std);
            }

            // The slot's index is cast straight to RarityType, so the slot index order and the
            // enum order must line up.
            string rarity=ServantTable.GetRarityColorName((ServantTable.RarityType)_Slot.index);

            mNoActiveDesc.gameObject.SetActive(true);
            mNoActiveDesc.text = rarity+StringTable.Get("$$UnLockAt");
        }

        /// <summary>
        /// Shows a class skill with icon, name and description only; the effect text and level are
        /// blank and all rows are hidden.
        /// </summary>
        public void SetClassSkill(int _SkillId)
        { 
            for (int i = 0; i < mSlots.Count; i++)
            {
                mSlots[i].gameObject.SetActive(false);
            }

            Fensanix.ANewGDR.AData std = GameDataRepository.Inst.GetSkillTableData(_SkillId);

            if (mSkillImg != null)
            {
                mSkillImg.spriteName = std.GetValue(SkillTableKey.icon_path);
            }

            if (mName != null)
            {
                mName.text = StringTable.GetSkillText(_SkillId, SkillTableKey.name, std);
            }

            if (mLv != null)
            {
                mLv.text = string.Empty;
            }

            if (mEffectDesc != null)
            {
                mEffectDesc.text = string.Empty;
            }

            if (mDesc != null)
            {
                mDesc.text = StringTable.GetSkillText(_SkillId, SkillTableKey.desc, std);
            }

            mNoActiveDesc.text = string.Empty;
            mNoActiveDesc.gameObject.SetActive(false);
        }


        /// <summary>
        /// Only turns the window root on; it writes none of the labels or rows.
        /// </summary>
        public void OnShow(int _ID, int _Level,Servant _Servnat, bool _IsDevilTriger)
        {
            window.SetActive(true);
        }

        public void Hide()
        {
            window.SetActive(false);
        }

        /// <summary>
        /// Walks the skill's effect columns and then, if enabled, the devil trigger option columns,
        /// handing each id to SetEffectDesc; rows appear in that order.
        /// </summary>
        private void SetDesc(AData _Td, AData _DevilTd, int _Level)
        {
            for (int i = 1; i < SkillTableKey.count_effect + 1; i++)
            {
                int EffectId = _Td.GetValueInt(SkillTableKey.effect_id + Define.String.ArraySep + i);
                SetEffectDesc(EffectId, _Level);
            }

            if (IsDevilTriger && _DevilTd != null)
            {
                for (int i = 1; i < DevilTriggerTableKey.count_option_effect + 1; i++)
                {
                    int mID = mServant.tableID;
                    int EffectId = _DevilTd.GetValueInt(DevilTriggerTableKey.option_effect_id + Define.String.ArraySep + i);
                    SetEffectDesc(EffectId, _Level);
                }
            }
        }

        /// <summary>
        /// Turns each nonzero affect entry of one effect row into a row showing the value at _Level
        /// and at _Level + 1. A branch that writes a row falls through to the cursor increment at
        /// the end. Branches that write nothing, or whose recursion writes its own rows, use
        /// continue so the cursor is not advanced twice. A missing effect row writes nothing.
        /// </summary>
        private void SetEffectDesc(int _EffectID, int _Level)
        {
            AData effecttd = GameDataRepository.Inst.GetSkillEffectTableData(_EffectID);

            if (effecttd == null)
            {
                return;
            }

            for (int i = 1; i <= SkillEffectKey.count_affect; i++)
            {
                string Amount = string.Empty;
                int Effect = effecttd.GetValueInt(SkillEffectKey.index + Define.String.ArraySep + i);


                // An index of 0 marks an unused affect column.
                if (Effect == 0)
                {
                    continue;
                }

                if (Effect == (int)EffectIndex.Dmg)
                {// 데미지
                    // The damage type sits in value_3; value_1 is a flat part, value_2 a rate
                    // bonus and value_growth a per-level rate.
                    DmgType dmgType = (DmgType)effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_3");
                    float _beforeValue = 0f;
                    float _afterValue = 0f;
                    float _AtkPlus = 0f;
                    float _Param1 = 0f;

                    if (dmgType == DmgType.Physical)
                    {
                        _AtkPlus = GetPlusParam(mServant, Stat.Parameter.ElementIndex.DMG_PHYSICAL);
                        _Param1 = effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1");
                        float _growth = effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i);
                        float persentValue = (1f+effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_2"))*100f;

                        // Flat part plus attack bonus times a rate that grows with level. Example:
                        // value_1 10, bonus 100, value_2 0.5, growth 0.1 and level 2 give 10 + 100
                        // * 1.7 = 180, and level 3 gives 190.
                        _beforeValue = _Param1 + _AtkPlus * (1f+effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_2") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * _Level);
                        _afterValue = _Param1 + _AtkPlus * (1f + effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_2") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * (_Level + 1));

                        // With no positive growth the row shows a fixed percent, (1 + value_2) *
                        // 100, for example 150%, against level labels instead of two amounts.
                        if (_growth > 0)
                        {
                            SetDescSlot(StringTable.Get("$$PhysicalDmg"), SetAmount(_beforeValue), SetAmount(_afterValue));
                        }
                        else
                        {
                            SetDescSlot(StringTable.Get("$$PhysicalDmg") + " " + persentValue.ToString() + "%", StringTable.Get("$$EnemyLevel") + "  Lv " + _Level, "Lv" + (_Level + 1).ToString());
                        }

                    }
                    else if (dmgType == DmgType.Magic)
                    {
                        _AtkPlus = GetPlusParam(mServant, Stat.Parameter.ElementIndex.DMG_MAGIC);
                        _Param1 = effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1");
                        float _growth = effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i);
                        float persentValue = (1f + effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_2")) * 100f;
                        _beforeValue = _Param1 + _AtkPlus * (1f + effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_2") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * _Level);
                        _afterValue = _Param1 + _AtkPlus * (1f + effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_2") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * (_Level + 1)) ;

                        if (_growth > 0)
                        {
                            SetDescSlot(StringTable.Get("$$MagicDmg"), SetAmount(_beforeValue), SetAmount(_afterValue));
                        }
                        else
                        {
                            SetDescSlot(StringTable.Get("$$MagicDmg") + " " + persentValue.ToString() + "%", StringTable.Get("$$EnemyLevel") + "  Lv " + _Level, "Lv" + (_Level + 1).ToString());
                        }
                    }

                    else if (dmgType == DmgType.Pierce)
                    {
                        // For pierce, value_2 chooses flat display (0) or percent display (1); any
                        // other value writes no row.
                        float IsPersent = effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_2");

                        if (IsPersent == 0f)
                        {
                            _Param1 = effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1");
                            float _growth = effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i);
                            float persentValue = effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1")*100f;

                            // Flat pierce ignores the servant's bonus: it is value_1 plus growth
                            // per level.
                            _beforeValue = _Param1 + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * _Level;
                            _afterValue = _Param1 + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * (_Level + 1);

                            if (_growth > 0)
                            {
                                SetDescSlot(StringTable.Get("$$PierceDmg"), SetAmount(_beforeValue), SetAmount(_afterValue));
                            }
                            else
                            {
                                SetDescSlot(StringTable.Get("$$PierceDmg") + " " + persentValue.ToString() + "%", StringTable.Get("$$EnemyLevel") + "  Lv " + _Level, "Lv" + (_Level + 1).ToString());
                            }

                        }
                        else if(IsPersent==1f)
                        {
                            // The percent form scales by 100. Example: value_1 0.05, growth 0.01
                            // and level 3 give 8 and 9, shown as 8% and 9%.
                            _beforeValue = (effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * _Level)*100f;
                            _afterValue = (effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * (_Level + 1))*100f;

                            float _growth = effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i);
                            float persentValue = effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1")*100f;

                            if (_growth > 0)
                            {
                                SetDescSlot(StringTable.Get("$$PersentDmg"), SetAmount(_beforeValue) +"%", SetAmount(_afterValue)+"%");
                            }
                            else
                            {
                                SetDescSlot(StringTable.Get("$$PersentDmg") + " " + persentValue.ToString() + "%", StringTable.Get("$$EnemyLevel") + "  Lv " + _Level, "Lv" + (_Level + 1).ToString());
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                else if (Effect == (int)EffectIndex.Recovery)
                {// HP 회복
                    float _beforeValue = 0f;
                    float _afterValue = 0f;
                    // Recovery scales with the magic damage bonus.
                    float _MagPlus = GetPlusParam(mServant, Stat.Parameter.ElementIndex.DMG_MAGIC);


                    // Only the value_1 and growth part changes with level; the bonus term is the
                    // same in both amounts. Example: bonus 50, value_2 0.2, value_1 10, growth 0.5
                    // and level 4 give 60 + 10 + 2 = 72, and 72.5 at level 5.
                    _beforeValue = _MagPlus * (1f + effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_2")) + effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * _Level;
                    _afterValue = _MagPlus * (1f + effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_2")) + effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * (_Level + 1);

                    // A step under 1 between levels switches both amounts to two decimals so the
                    // change stays visible, for example 72.00 and 72.50.
                    SetDescSlot(StringTable.Get("$$Recovery"), SetAmount(_beforeValue, (_afterValue - _beforeValue < 1f)), SetAmount(_afterValue, (_afterValue - _beforeValue < 1f)));
                }
                else if (Effect == (int)EffectIndex.BloodSucking)
                {// 흡혈
                    float _beforeValue = 0f;
                    float _afterValue = 0f;

                    // This rate-type effect and the ones below it use (value_1 + growth * level) *
                    // 100 as a percent.
                    _beforeValue = (effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * _Level) * 100f;
                    _afterValue = (effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * (_Level + 1)) * 100f;

                    SetDescSlot(StringTable.Get("$$BloodSuckingAmount"), SetAmount(_beforeValue, (_afterValue - _beforeValue < 1f))+"%", SetAmount(_afterValue, (_afterValue - _beforeValue < 1f))+"%");
                }
                else if (Effect == (int)EffectIndex.Aura)
                {// 광역기
                    // Aura holds another effect id in value_1; the linked effect's rows are
                    // written by the recursive call, which advances the cursor itself.
                    int auraEffect=(int)effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1");

                    SetEffectDesc(auraEffect, _Level);
                    continue;
                }
                else if (Effect == (int)EffectIndex.SkillCoolTimeDown)
                {// 스킬 쿨타임 감소
                    float _beforeValue = 0f;
                    float _afterValue = 0f;

                    _beforeValue = (effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * _Level) * 100f;
                    _afterValue = (effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * (_Level + 1)) * 100f;

                    // Cooldown amounts get a minus prefix, so a zero amount reads "-0%".
                    SetDescSlot(StringTable.Get("$$CoolTime"), "-"+SetAmount(_beforeValue, (_afterValue - _beforeValue < 1f))+"%", "-"+SetAmount(_afterValue, (_afterValue - _beforeValue < 1f))+"%");
                }
                else if (Effect == (int)EffectIndex.Absorption)
                {// 흡수
                    float _beforeValue = 0f;
                    float _afterValue = 0f;

                    _beforeValue = (effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * _Level) * 100f;
                    _afterValue = (effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * (_Level + 1)) * 100f;

                    // value_2 picks the damage kind: 0 for all damage, 1 for physical, any other
                    // value for magic.
                    float type = effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_2");

                    if (type == 0)
                    {
                        SetDescSlot(StringTable.Get("$$AllDmgAbs"), SetAmount(_beforeValue,(_afterValue-_beforeValue<1f))+"%", SetAmount(_afterValue,(_afterValue-_beforeValue<1f))+"%");
                    }
                    else if (type == 1)
                    {
                        SetDescSlot(StringTable.Get("$$PhysicalDmgAbs"), SetAmount(_beforeValue, (_afterValue - _beforeValue < 1f)) + "%", SetAmount(_afterValue, (_afterValue - _beforeValue < 1f)) + "%");
                    }
                    else
                    {
                        SetDescSlot(StringTable.Get("$$MagicDmgAbs"), SetAmount(_beforeValue, (_afterValue - _beforeValue < 1f)) + "%", SetAmount(_afterValue, (_afterValue - _beforeValue < 1f)) + "%");
                    }

                }
                else if (Effect == (int)EffectIndex.Reflection)
                {// 반사
                    float _beforeValue = 0f;
                    float _afterValue = 0f;

                    _beforeValue = (effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * _Level) * 100f;
                    _afterValue = (effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * (_Level + 1)) * 100f;

                    // Same kind selection as absorption: 0 all, 1 physical, anything else magic.
                    float type = effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_2");
                    if (type == 0)
                    {
                        SetDescSlot(StringTable.Get("$$AllDmgReflect"), SetAmount(_beforeValue, (_afterValue - _beforeValue < 1f)) + "%", SetAmount(_afterValue, (_afterValue - _beforeValue < 1f)) + "%");
                    }
                    else if (type == 1)
                    {
                        SetDescSlot(StringTable.Get("$$PhysicalDmgReflect"), SetAmount(_beforeValue, (_afterValue - _beforeValue < 1f)) + "%", SetAmount(_afterValue, (_afterValue - _beforeValue < 1f)) + "%");
                    }
                    else
                    {
                        SetDescSlot(StringTable.Get("$$MagicDmgReflect"), SetAmount(_beforeValue, (_afterValue - _beforeValue < 1f)) + "%", SetAmount(_afterValue, (_afterValue - _beforeValue < 1f)) + "%");
                    }
                }
                else if (Effect == (int)EffectIndex.DmgDown)
                {// 데미지 감소

                    float _beforeValue = 0f;
                    float _afterValue = 0f;

                    _beforeValue = (effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * _Level) * 100f;
                    _afterValue = (effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * (_Level + 1)) * 100f;

                    SetDescSlot(StringTable.Get("$$DmgDown"), SetAmount(_beforeValue, (_afterValue - _beforeValue < 1f)) + "%", SetAmount(_afterValue, (_afterValue - _beforeValue < 1f)) + "%");
                }
                else if (Effect == (int)EffectIndex.StatUp)
                {// 스텟 강화
                    // For stat boosts, value_2 names the stat and value_3, read in SetStat, picks
                    // flat or percent display.
                    Stat.Parameter.ElementIndex index= (Stat.Parameter.ElementIndex)effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_2");

                    SetStat(index, effecttd, _Level,i);

                    

                }
                else if (Effect == (int)EffectIndex.SkillEffect)
                {// 스킬 발동
                    // Links to another effect id held in value_2, like Aura but read from a
                    // different column.
                    int skillDesc = (int)effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_2");

                    SetEffectDesc(skillDesc, _Level);
                    continue;
                }
                else if (Effect == (int)EffectIndex.RecoveryUp)
                {// 회복률 증가

                    float _beforeValue = 0f;
                    float _afterValue = 0f;

                    _beforeValue = (effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * _Level) * 100f;
                    _afterValue = (effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * (_Level + 1)) * 100f;

                    SetDescSlot(StringTable.Get("$$HP_RESTORE"), SetAmount(_beforeValue, (_afterValue - _beforeValue < 1f)) + "%", SetAmount(_afterValue, (_afterValue - _beforeValue < 1f)) + "%");
                }
                else if (Effect == (int)EffectIndex.Revival)
                {// 부활
                    float _beforeValue = 0f;
                    float _afterValue = 0f;

                    _beforeValue = (effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * _Level) * 100f;
                    _afterValue = (effecttd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i + "_1") + effecttd.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + i) * (_Level + 1)) * 100f;

                    SetDescSlot(StringTable.Get("$$RaiseDeadHp"), SetAmount(_beforeValue, (_afterValue - _beforeValue < 1f)) + "%", SetAmount(_afterValue, (_afterValue - _beforeValue < 1f)) + "%");
                }
                else if (Effect == (int)EffectIndex.Silence)
                {// 침묵

                    // Silence has no amount; it shows a fixed 100% with level labels.
                    SetDescSlot(StringTable.Get("$$Silence")+" 100%", StringTable.Get("$$EnemyLevel") + "  Lv " + _Level, "Lv" + (_Level + 1).ToString());
                }
                else
                {
                    // Any index not handled above writes no row and leaves the cursor unchanged.
                    continue;
                }

                // Advances the cursor for the row just written, so the next SetDescSlot call fills
                // the following slot.
                mDescCount++;
            }
        }

        /// <summary>
        /// Builds a stat row. A value_3 of 2 or 4 gives a flat amount, turned into a percent only
        /// for the stats SetPersentAmount lists; 3 or 5 always gives a percent; any other type
        /// leaves both amounts at 0, shown as "0". Example: type 2, ATK_SPEED, value_1 0.1, growth
        /// 0.02 and level 5 give 0.2 and 0.22, shown as 20% and 22%.
        /// </summary>
        private void SetStat(Stat.Parameter.ElementIndex _Index,AData _EffectTD,int _Level,int _SkillIndex)
        {
            string Amount = string.Empty;

            float type =_EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + _SkillIndex + "_3");

            float _BeforeValue = 0f;
            float _AfterValue = 0f;
            string valueType = string.Empty;

            if (type == 2f || type == 4f)
            {
                _BeforeValue =_EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + _SkillIndex + "_1") + _EffectTD.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + _SkillIndex) * _Level;
                _AfterValue =_EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + _SkillIndex + "_1") + _EffectTD.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + _SkillIndex) * (_Level + 1);

                if (SetPersentAmount(_Index))
                {
                    _BeforeValue *= 100f;
                    _AfterValue *= 100f;

                    valueType = "%";
                }

            }
            else if (type == 3f || type == 5f)
            {
                _BeforeValue =_EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + _SkillIndex + "_1") + _EffectTD.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + _SkillIndex) * _Level;
                _AfterValue =_EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + _SkillIndex + "_1") + _EffectTD.GetValueSingle(SkillEffectKey.value_growth + Define.String.ArraySep + _SkillIndex) * (_Level + 1);

                _BeforeValue *= 100f;
                _AfterValue *= 100f;

                valueType = "%";
            }

            if (_BeforeValue >= 0)
            {
                SetDescSlot(StringTable.GetStat(_Index),SetAmount(_BeforeValue, (_AfterValue - _BeforeValue < 1f))+valueType , SetAmount(_AfterValue, (_AfterValue - _BeforeValue < 1f))+valueType );
            }
            else
            {
                SetDescSlot(StringTable.GetStat(_Index), SetAmount(_BeforeValue, (_AfterValue - _BeforeValue < 1f))+valueType , SetAmount(_AfterValue, (_AfterValue - _BeforeValue < 1f))+valueType );
            }
        }

        /// <summary>
        /// Returns true for the eight listed rate-like stats and false for any other stat.
        /// </summary>
        private bool SetPersentAmount(Stat.Parameter.ElementIndex _Index)
        {
            bool isPercent = false;

            switch (_Index)
            { 
                case Stat.Parameter.ElementIndex.ATK_SPEED:
                    isPercent = true;
                    break;
                case Stat.Parameter.ElementIndex.CRI_RATE:
                    isPercent = true;
                    break;
                case Stat.Parameter.ElementIndex.CRI_DMG:
                    isPercent = true;
                    break;
                case Stat.Parameter.ElementIndex.GAUGE_UP:
                    isPercent = true;
                    break;

                case Stat.Parameter.ElementIndex.GAUGE_RESTORE:
                    isPercent = true;
                    break;
                case Stat.Parameter.ElementIndex.HP_RESTORE:
                    isPercent = true;
                    break;
                case Stat.Parameter.ElementIndex.PIERCE_RATE:
                    isPercent = true;
                    break;
                case Stat.Parameter.ElementIndex.EVASION:
                    isPercent = true;
                    break;
            }

            return isPercent;
        }

        /// <summary>
        /// Zero always becomes "0". Otherwise the int cast truncates toward zero (19.9 to "19",
        /// -2.7 to "-2"), or with the flag set the N2 format gives two decimals with group
        /// separators in the current culture, for example 1234.5 to "1,234.50" under an English
        /// culture.
        /// </summary>
        private string SetAmount(float _Amount, bool _IsFloat)
        {
            if (_Amount == 0f)
            {
                return "0";
            }

            string Amount = string.Empty;

            if (!_IsFloat)
            {
                Amount = ((int)_Amount).ToString();
            }
            else
            {
                Amount = _Amount.ToString("N2");
            }

            return Amount;
        }
        /// <summary>
        /// Integer-only form used by the damage rows: 189.9 becomes "189".
        /// </summary>
        private string SetAmount(float _Amount)
        {
            if (_Amount == 0f)
            {
                return "0";
            }

            string Amount = ((int)_Amount).ToString();

            return Amount;
        }

        /// <summary>
        /// Reads one entry of the servant's bonus parameter array, indexed by the stat enum's
        /// numeric value.
        /// </summary>
        public float GetPlusParam(Servant _servant, Stat.Parameter.ElementIndex _Index)
        {
            return _servant.GetPlusParam()[(int)_Index];
        }
    }
}
