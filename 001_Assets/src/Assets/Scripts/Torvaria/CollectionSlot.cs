/*
 * Renders one entry of the guardian collection buff list: a row of guardian portraits and the buff
 * lines that the collection grants. CollectionBuffSlot.UpdateData receives a
 * GuardianCollectionInfo from the reusable scroll view and checks whether the player has unlocked
 * that collection. It then fills the guardian slots, using the player's roster for owned guardians
 * and building temporary ones from table IDs for the rest. Next it turns the collection's
 * skill-effect table row into text lines with SetEffectDesc, which scales every amount by grade,
 * and hands each line to a BuffSlot. BuffSlot prints the line with one star per grade and colours
 * it gray for a locked collection or by grade colour otherwise.
 */
using System.Collections.Generic;
using Fensanix;
using UnityEngine;

namespace Torvaria
{
    /// <summary>
    /// One text row of a collection buff: the effect description plus a star string for the grade,
    /// both drawn in the same colour.
    /// </summary>
    public class BuffSlot : MonoBehaviour 
    {
        public UILabel mEffectName;
        public UILabel mGrade;

        /// <summary>
        /// The star string has one star per grade, so grade 3 gives "★★★" and a grade of 0 or less
        /// leaves the grade label empty. A locked collection is always gray whatever its grade.
        /// </summary>
        public void Init(string _Effect, int _Grade, bool _IsCollection)
        {
            mEffectName.text = _Effect;

            string _Gd = string.Empty;

            for (int i = 0; i < _Grade; i++)
            {
                _Gd += "★";
            }

            mGrade.text = _Gd;

            if (!_IsCollection)
            {
                SetColor(Color.gray);
            }
            else
            {
                SetColor(ServantTable.GetGradeColor(_Grade));
            }
        }

        /// <summary>
        /// Both labels get the same colour so the description and its stars always match.
        /// </summary>
        void SetColor(Color _Col)
        {
            mEffectName.color = _Col;
            mGrade.color = _Col;
        }
    }

    /// <summary>
    /// A cell of a reusable scroll view. UpdateData can be called again on the same cell with
    /// different data, so every call resets each child slot and label instead of relying on earlier
    /// state.
    /// </summary>
    public class CollectionBuffSlot : UIReuseScrollViewCell
    {
        /// <summary>
        /// Fixed pools filled from index 0. The number of guardians in a collection and the number
        /// of buff lines must fit these arrays, because they are indexed directly. The length of
        /// mBuffSlots also sets how many effect columns SetEffectDesc reads from a table row.
        /// </summary>
        public GuardianListSlot[] mGuardians;
        public BuffSlot[] mBuffSlots;

        public UIGrid mBuffGrid;

        public UILabel mBuffLabel;

        /// <summary>
        /// Sub-type of a damage effect. It is read as a float from the effect's third value column
        /// and cast to int, so the numeric order of these members matters.
        /// </summary>
        public enum DmgType
        {
            Physical = 0,
            Magic,
            Pierce,
            Persent
        }

        /// <summary>
        /// Effect type codes as stored in the table's numbered index columns. Only these codes
        /// produce text; SetEffectDesc skips any other code.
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
            RecoveryUp = 31,
        }

        void SetLabel()
        {
            mBuffLabel.text = StringTable.Get("$$CollectionBuff");
        }

        public override void UpdateData(object CellData, int index)
        {
            // CellData must be a GuardianCollectionInfo. Any other object gives null here, and the
            // first member access below would then throw.
            GuardianCollectionInfo _CollectionInfo = CellData as GuardianCollectionInfo;
            SetLabel();

            // A collection counts as active only when its ID is in the player's list of unlocked
            // collection IDs.
            bool _IsActive = References._GamerData.guardians.mColltionIds.Contains(_CollectionInfo.mId);
            // A locked collection is previewed at grade 1, so its buff lines show the base
            // amounts. An active one uses its current grade from GetGrade.
            int _Grade = 1;

            if (_IsActive)
            {
                mBuffLabel.color = Color.white;

                _Grade = _CollectionInfo.GetGrade();
            }
            else
            {
                mBuffLabel.color = Color.gray;
            }

            for (int i = 0; i < _CollectionInfo.mGuardians.Count; i++)
            {
                GuardianListSlot.SlotInfo _SlotInfo = null;

                // An owned guardian is shown from the player's own data and marked active but not
                // summonable.
                Servant _Servant = References._GamerData.guardians.GetGuardianByTableID(_CollectionInfo.mGuardians[i]);

                if (_Servant != null)
                {
                    _SlotInfo = new GuardianListSlot.SlotInfo(0, _Servant, true, false, false);
                }
                else
                {
                    // An unowned guardian gets a throwaway Servant built from its table ID for
                    // display. Its summonable result is passed as both the active and the summon
                    // flag, so a guardian that can be summoned also looks active.
                    _Servant = new Servant(_CollectionInfo.mGuardians[i]);
                    bool _IsSummon = GuardiansSummon(_CollectionInfo.mGuardians[i]);

                    _SlotInfo = new GuardianListSlot.SlotInfo(0, _Servant, _IsSummon, _IsSummon, false);
                }

                // The slot is re-enabled before Init because a previous bind of this reused cell
                // may have hidden it.
                mGuardians[i].gameObject.SetActive(true);
                mGuardians[i].Init(_SlotInfo.mIndex, _SlotInfo.mGuardian, _SlotInfo.IsActive, _SlotInfo.IsSummon, _SlotInfo.IsNew);
            }

            // Hides any slots left over from a previous bind that had more guardians.
            for (int i = _CollectionInfo.mGuardians.Count; i < mGuardians.Length; i++)
            {
                mGuardians[i].gameObject.SetActive(false);
            }

            // The lines are built at the display grade chosen above, so a locked collection shows
            // grade-1 values.
            List<string> _BufEffects = SetEffectDesc(_CollectionInfo.mTableData, _Grade);

            for (int i = 0; i < _BufEffects.Count; i++)
            {
                mBuffSlots[i].gameObject.SetActive(true);
                // Every line gets the same grade and active flag, so all rows of one collection
                // share one colour and one star count.
                mBuffSlots[i].Init(_BufEffects[i], _Grade, _IsActive);
            }

            for (int i = _BufEffects.Count; i < mBuffSlots.Length; i++)
            {
                mBuffSlots[i].gameObject.SetActive(false);
            }

            // Lays the grid out again after the set of visible buff slots has changed.
            mBuffGrid.Reposition();
        }

        /// <summary>
        /// A guardian can be summoned when the player's stone stack is at least the sum of
        /// CostTable.GetStoneMax(i) for i = 1 to its grade. Grade 0 is never summonable, and a
        /// missing inventory item counts as 0 stones. For example, with grade 2, GetStoneMax(1) =
        /// 10 and GetStoneMax(2) = 20, the guardian needs 30 stones: holding 30 returns true and
        /// holding 29 returns false.
        /// </summary>
        bool GuardiansSummon(int _servantId)
        {
            Fensanix.ANewGDR.AData _charTd = GameDataRepository.Inst.GetCharacterTableData(_servantId);

            if (_charTd.GetValueInt(CharacterTableKey.grade) == 0)
            {
                return false;
            }

            Inventory.Item _item = References._GamerData.Inven.InInvenToCharacterID(_servantId);

            int _Count = _item != null ? _item.stackCount : 0;
            int _StoneMax = 0;

            for (int i = 1; i <= _charTd.GetValueInt(CharacterTableKey.grade); i++)
            {
                _StoneMax += CostTable.GetStoneMax(i);
            }

            if (_Count >= _StoneMax)
            {
                return true;
            }

            return false;
        }

        void SetBuff(GuardianCollectionInfo CollectionInfo, bool _IsActive)
        {
        }

        /// <summary>
        /// Walks effect columns 1 to mBuffSlots.Length of a skill-effect row. For each column it
        /// reads the type code from "index" + separator + i, reads parameters from "value" +
        /// separator + i + "_1", "_2" and "_3", and adds one formatted line. A null row gives an
        /// empty list. Aura and SkillEffect columns add the lines of a linked row instead of their
        /// own, so one column can add several lines.
        /// </summary>
        List<string> SetEffectDesc(Fensanix.ANewGDR.AData _Td, int _Grade)
        {
            Fensanix.ANewGDR.AData _EffectTd = (Fensanix.ANewGDR.AData)_Td;
            List<string> _DescList = new List<string>();

            if (_EffectTd == null)
            {
                return _DescList;
            }

            for (int i = 1; i <= mBuffSlots.Length; i++)
            {
                string _EffectDesc = string.Empty;
                // A type code of 0 marks an unused column, which adds nothing.
                int _SkillEffectIndex = _EffectTd.GetValueInt(SkillEffectKey.index + Define.String.ArraySep + i.ToString());

                if (_SkillEffectIndex == 0) continue;

                else if (_SkillEffectIndex == (int)CollectionBuffSlot.EffectIndex.Dmg)
                {
                    // The third value holds the damage sub-type. It is truncated from float to int
                    // before the enum cast.
                    DmgType _Type = (DmgType)(int)_EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_3");
                    float _PlusAmount = 0;
                    float _PersentAmount = 0;

                    float _OriginValue = 0;
                    float _CriDmg = 0;
                    float _PlusValue = 0;
                    float _ValuePerLv = 0;

                    if (_Type == DmgType.Physical)
                    {
                        // The flat amount is value 1 times grade and the percent is value 2 times
                        // 100 times grade. SetAmount shows the flat amount when it is non-zero and
                        // the percent otherwise. For example, value 1 = 5 and value 2 = 0.1 at
                        // grade 2 gives "+10"; with value 1 = 0 it gives "20%".
                        _ValuePerLv = _EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1") * _Grade;
                        _PersentAmount = _EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_2") * 100 * _Grade;
                        _EffectDesc = StringTable.Get("$$PhysicalDmg") + " : " + SetAmount(_ValuePerLv, _PersentAmount);
                    }
                    else if (_Type == DmgType.Magic)
                    {
                        _ValuePerLv = _EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1") * _Grade;
                        _PersentAmount = _EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_2") * 100 * _Grade;
                        _EffectDesc = StringTable.Get("$$MagicDmg") + " : " + SetAmount(_ValuePerLv, _PersentAmount);
                    }
                    else if (_Type == DmgType.Pierce)
                    {
                        // For Pierce the flat amount is taken as stored, while the percent is
                        // still scaled by grade.
                        _ValuePerLv = _EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1");
                        _PersentAmount = _EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_2") * 100 * _Grade;
                        _EffectDesc = StringTable.Get("$$PierceDmg") + " : " + SetAmount(_ValuePerLv, _PersentAmount);
                    }
                    else if (_Type == DmgType.Persent)
                    {
                        // The flat amount stays 0 here, so SetAmount always shows only the
                        // percent.
                        _PersentAmount = _EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_2") * 100 * _Grade;
                        _EffectDesc = StringTable.Get("$$PersentDmg") + " : " + SetAmount(_ValuePerLv, _PersentAmount);
                    }

                  }

                else if (_SkillEffectIndex == (int)CollectionBuffSlot.EffectIndex.Recovery)
                {
                    float _Value = 0;
                    float _PersentAmount = 0;
                    // Value 2 acts as a mode flag. At 0, value 1 is a flat heal times grade;
                    // otherwise value 1 is a fraction shown as a percent, so 0.05 at grade 3 is
                    // shown as about 15%.
                    if (_EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_2") == 0)
                    {
                        _Value = _EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1") * _Grade;
                        _EffectDesc = StringTable.Get("$$Recovery") + " : " + SetAmount(_Value, 0);
                    }
                    else
                    {
                        _Value = _EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1") * _Grade * 100;
                        _EffectDesc = StringTable.Get("$$Recovery") + " : " + SetAmount(0, _Value);
                    }
                }

                else if (_SkillEffectIndex == (int)CollectionBuffSlot.EffectIndex.BloodSucking)
                {
                    // Value 1 is a fraction, turned into a percent and scaled by grade.
                    float _Value = _EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1") * 100 * _Grade;
                    _EffectDesc = StringTable.Get("$$BloodSuckingAmount") + " : " + SetAmount(0, _Value);
                }

                else if (_SkillEffectIndex == (int)CollectionBuffSlot.EffectIndex.Aura)
                {
                    // Value 1 holds the ID of another skill-effect row. That row is described
                    // recursively at the same grade and its lines are appended. The continue keeps
                    // this column from adding an empty line of its own.
                    int _BuffID = (int)_EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1");
                    Fensanix.ANewGDR.AData _AuraTd = GameDataRepository.Inst.GetSkillEffectTableData(_BuffID);
                    _DescList.AddRange(SetEffectDesc(_AuraTd, _Grade));
                    continue;
                }

                else if (_SkillEffectIndex == (int)CollectionBuffSlot.EffectIndex.SkillCoolTimeDown)
                {
                    // The cooldown reduction is value 1 seconds times grade, printed with a
                    // leading minus sign and the localized seconds unit.
                    float _Value = _EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1") * _Grade;
                    _EffectDesc = StringTable.Get("$$CoolTime") + " : -" + _Value.ToString() + " " + StringTable.Get("$$Second");
                }
                else if (_SkillEffectIndex == (int)CollectionBuffSlot.EffectIndex.Absorption)
                {
                    float _Value = _EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1") * 100 * _Grade;
                    // Value 2 picks the damage kind: 0 means all damage, 1 means physical, and any
                    // other value falls to magic.
                    float _Type = _EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_2");

                    if (_Type == 0)
                    {
                        _EffectDesc = StringTable.Get("$$AllDmgAbs") + " : " + SetAmount(0, _Value);
                    }
                    else if (_Type == 1)
                    {
                        _EffectDesc = StringTable.Get("$$PhysicalDmgAbs") + " : " + SetAmount(0, _Value);
                    }
                    else
                    {
                        _EffectDesc = StringTable.Get("$$MagicDmgAbs") + " : " + SetAmount(0, _Value);
                    }

                }

                else if (_SkillEffectIndex == (int)CollectionBuffSlot.EffectIndex.Reflection)
                {
                    float _Value = _EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1") * 100 * _Grade;
                    float _Type = _EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_2");

                    if (_Type == 0)
                    {
                        _EffectDesc = StringTable.Get("$$AllDmgReflect") + " : " + SetAmount(0, _Value);
                    }
                    else if (_Type == 1)
                    {
                        _EffectDesc = StringTable.Get("$$PhysicalDmgReflect") + " : " + SetAmount(0, _Value);
                    }
                    else
                    {
                        _EffectDesc = StringTable.Get("$$MagicDmgReflect") + " : " + SetAmount(0, _Value);
                    }


                }

                else if (_SkillEffectIndex == (int)CollectionBuffSlot.EffectIndex.DmgDown)
                {
                    // Value 1 is a fraction of damage reduced, shown as a percent times grade.
                    float _PersentAmount = _EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1") * 100 * _Grade;
                    _EffectDesc = StringTable.Get("$$DmgDown") + " : " + SetAmount(0, _PersentAmount);
                }

                else if (_SkillEffectIndex == (int)CollectionBuffSlot.EffectIndex.StatUp)
                {
                    // Value 2 names which stat is raised. SetStat chooses the amount and format
                    // from the same column.
                    Stat.Parameter.ElementIndex _Index = (Stat.Parameter.ElementIndex)(int)_EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_2");
                    _EffectDesc = SetStat(_Index, _EffectTd, _Grade, i);
                }

                else if (_SkillEffectIndex == (int)CollectionBuffSlot.EffectIndex.SkillEffect)
                {
                    // Like Aura, this links to another skill-effect row, but the ID comes from
                    // value 2 instead of value 1.
                    int _BuffID = (int)_EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_2");
                    Fensanix.ANewGDR.AData _AuraTd = GameDataRepository.Inst.GetSkillEffectTableData(_BuffID);
                    _DescList.AddRange(SetEffectDesc(_AuraTd, _Grade));
                    continue;
                }

                else if (_SkillEffectIndex == (int)CollectionBuffSlot.EffectIndex.RecoveryUp)
                {
                    float _Value = _EffectTd.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + i.ToString() + "_1");
                    // Value 1 is a multiplier. Only the part above 1 is scaled by grade, on top of
                    // a 100% base. For example, 1.1 at grade 2 gives 100 + 0.1 × 100 × 2 = 120,
                    // shown as "120%"; a multiplier of 1 gives 100%.
                    _Value = 100 + (_Value - 1) * 100 * _Grade;
                    _EffectDesc = StringTable.Get("$$HP_RESTORE") + " : " + SetAmount(0, _Value);
                }

                else
                {
                    // Unknown type codes add no line.
                    continue;
                }

                // Every handled column adds a line, even when its text stayed empty, such as a
                // damage sub-type outside the four known ones.
                _DescList.Add(_EffectDesc);
            }

            return _DescList;
        }

        /// <summary>
        /// Value 3 is the operation code. Codes 2 and 4 give a flat amount of value 1 times grade,
        /// shown as "+x". Codes 3 and 5 treat value 1 as a fraction, shown as a percent times
        /// grade. Any other code leaves the amount 0 and the text after the colon empty.
        /// </summary>
        string SetStat(Stat.Parameter.ElementIndex _Index, Fensanix.ANewGDR.AData _EffectTD, int _Grade, int _Slot)
        {
            string _Result = string.Empty;
            float _OpValue = _EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + _Slot.ToString() + "_3");
            float _Value = 0;
            float _OldValue = 0;

            string _Temp = string.Empty;

            if (_OpValue == 2 || _OpValue == 4)
            {
                _Value = _EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + _Slot.ToString() + "_1") * _Grade;
            }
            else if (_OpValue == 3 || _OpValue == 5)
            {
                _Value = _EffectTD.GetValueSingle(SkillEffectKey.value + Define.String.ArraySep + _Slot.ToString() + "_1") * _Grade * 100;
            }

            string _t = string.Empty;

            if (_OpValue == 2 || _OpValue == 4)
            {
                _Temp = SetAmount(_Value, 0);
            }
            else if (_OpValue == 3 || _OpValue == 5)
            {
                _Temp = SetAmount(0, _Value);
            }

            // A negative amount gets a red colour markup prefix. Zero counts as non-negative and
            // keeps the default colour.
            if (_Value >= 0)
            {
                _Result = StringTable.GetStat(_Index) + " : " + _Temp;
            }
            else
            {
                _Result = "[FF0000]" + StringTable.GetStat(_Index) + " : " + _Temp;
            }

            return _Result;
        }

        /// <summary>
        /// Returns true for the eight stats listed below and false for every other stat.
        /// </summary>
        bool SetPersentAmount(Stat.Parameter.ElementIndex _Index)
        {
            bool _Result = false;

            switch (_Index)
            {
                case Stat.Parameter.ElementIndex.ATK_SPEED: _Result = true; break;
                case Stat.Parameter.ElementIndex.CRI_RATE: _Result = true; break;
                case Stat.Parameter.ElementIndex.CRI_DMG: _Result = true; break;
                case Stat.Parameter.ElementIndex.GAUGE_UP: _Result = true; break;
                case Stat.Parameter.ElementIndex.GAUGE_RESTORE: _Result = true; break;
                case Stat.Parameter.ElementIndex.HP_RESTORE: _Result = true; break;
                case Stat.Parameter.ElementIndex.PIERCE_RATE: _Result = true; break;
                case Stat.Parameter.ElementIndex.EVASION: _Result = true; break;
            }

            return _Result;
        }

        /// <summary>
        /// A non-zero flat amount wins; otherwise a non-zero percent is shown; if both are zero the
        /// result is an empty string. For example, (0, 15) gives "15%" and (3, 15) gives "+3".
        /// </summary>
        string SetAmount(float _Plus, float _Per)
        {
            string _Result = string.Empty;

            if (_Plus != 0)
            {
                _Result = "+" + _Plus.ToString();
            }
            else if (_Per != 0)
            {
                _Result = _Per + "%";
            }

            return _Result;
        }

        /// <summary>
        /// Indexes the servant's plus-parameter array by the numeric value of the stat enum.
        /// </summary>
        public float GetPlusParam(Servant _servant, Stat.Parameter.ElementIndex _Index)
        {
            return _servant.GetPlusParam()[(int)_Index];
        }
    }
}
