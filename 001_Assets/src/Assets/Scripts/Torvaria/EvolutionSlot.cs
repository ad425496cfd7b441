/*
 * Fills one row of a guardian's rarity and evolution info list. Init first sets item icons from
 * the slot table row, then SetName looks up the row's rarity to show a coloured rarity name.
 * SetSkill then shows which skill, if any, that rarity unlocks for the given guardian.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
    public class EvolutionSlot : MonoBehaviour
    {
        public ShopItemSlot[] mSlots; 
        public UILabel mRarityName;
        public UILabel mSkillGetDesc;

        void Start()
        {

        }

        public void Init(int _GuardianId, Fensanix.ANewGDR.AData _SlotTd)
        {
            SetItem(_SlotTd);
            SetName(_GuardianId, _SlotTd);
        }

        void SetItem(Fensanix.ANewGDR.AData _SlotTd)
        {
            for (int i = 0; i < mSlots.Length; i++)
            {
                // Item columns are named item1_id, item2_id and so on, one per slot, so the length
                // of mSlots decides how many columns are read.
                int _ItemID = _SlotTd.GetValueInt("item" + (i + 1).ToString() + "_id");
                mSlots[i].InitData(_ItemID, 0, false);
            }
        }

        void SetName(int _GuardianId, Fensanix.ANewGDR.AData _SlotTd)
        {
            int _RarityID = _SlotTd.GetValueInt(ServantSlotTableKey.rarity_id);
            Fensanix.ANewGDR.AData _RarityTd = GameDataRepository.Inst.GetServantRarityTableData(_RarityID);
            int _RarityType = _RarityTd.GetValueInt(ServantRarityTableKey.rarity_type);
            int _RarityLevel = _RarityTd.GetValueInt(ServantRarityTableKey.rarity_level);

            // The name gets a "+level" suffix only when the rarity level is non-zero, so level 2
            // becomes the rarity name followed by "+2".
            string _Name = ServantTable.GetRarityColorName((ServantTable.RarityType)_RarityType) + ((_RarityLevel == 0)? string.Empty : "+" + _RarityLevel.ToString());
            Color _Color = ServantTable.GetRarityColor((ServantTable.RarityType)_RarityType);
            mRarityName.text = _Name;
            mRarityName.color = _Color;

            Fensanix.ANewGDR.AData _CharTd = GameDataRepository.Inst.GetCharacterTableData(_GuardianId);
            SetSkill(_CharTd, _RarityLevel, _RarityType);

        }

        void SetSkill(Fensanix.ANewGDR.AData _CharTd, int _RarityLevel, int _RarityType)
        {
            // Any positive rarity level unlocks no skill; only a level of 0 or less goes on to
            // look one up.
            if (_RarityLevel > 0)
            {
                mSkillGetDesc.text = StringTable.Get("$$NoGetSkill");
                return;
            }

            string _SkilName = string.Empty;

            int _Id = 0;
            Fensanix.ANewGDR.AData _SkillTd = null;

            // A rarity type of 0 or less maps to the character's ultimate skill. Higher types read
            // the skill_id column numbered by the rarity type.
            if (_RarityType <= 0)
            {
                _Id = _CharTd.GetValueInt(CharacterTableKey.ultimate_skill_id);
            }
            else
            {
                _Id = _CharTd.GetValueInt(CharacterTableKey.skill_id + Define.String.ArraySep + _RarityType);
            }

            // An ID of 0 or less means there is no skill, so no table lookup is made and the
            // no-skill text is shown.
            if (_Id <= 0)
            {
                _SkillTd = null;
            }
            else
            {
                _SkillTd = GameDataRepository.Inst.GetSkillTableData(_Id);
            }

            if (_SkillTd != null)
            {
                _SkilName = StringTable.GetSkillText(_Id, SkillTableKey.name, _SkillTd);
                // Colour markup shows the skill name in blue and the rest of the line in white.
                mSkillGetDesc.text = "[409FFF]" + _SkilName + " [FFFFFF]" + StringTable.Get("$$OtherGet");
            }
            else
            {
                mSkillGetDesc.text = StringTable.Get("$$NoGetSkill");
            }
        }

    }
}
