/*
 * Shows a creature's level, experience, portrait and skill icons when opened with a Servant, and
 * destroys the created objects when hidden. The active skill icon is built first and its details
 * fill infoUI. Passive skills fill pasSkillSlots by position. Clicking any icon sends an
 * OnClickIcon message, which shows that skill in infoUI.
 */
using System;
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;

//using PacketClass;

namespace Torvaria
{
    public class CreatureSkillUI : BaseSceneUI
    {
        public Transform portSlot;
        public UILabel charName;
        public UILabel lv;
        public UILabel exp;
        public UISprite expGauge;
        public UISprite expGaugeBG;

        public Transform actSkillSlot;
        public Transform[] pasSkillSlots;

        public GameObject portPrefab;
        public GameObject skillPrefab;

        public CreatureSkillInfoUI infoUI;

        protected override void OnShow(object _param)
        {
            // The parameter must be a Servant; anything else yields null and the next line throws.
            Servant servant = _param as Servant;

            lv.text = servant.level.ToString();

            float expScale = servant.GetExpScale();
            // A fraction of 0.374 shows "37" and, with a 200-wide background, a 74-wide gauge.
            exp.text = (expScale * 100.0f).ToString("N0");
            expGauge.width = (int)(expGaugeBG.width * expScale);

            Fensanix.ANewGDR.AData charTable = servant.GetCharacterTableData();
            charName.text = charTable.GetValue(CharacterTableKey.character_name);

            Util.InstantiatePrefab(portPrefab, portSlot)
            .GetComponent<CharacterPortraitUI>()
            .Init(charTable, 0);

            Fensanix.ANewGDR.AData skillTable = CharacterTable.GetDefaultActiveSkillTableData(servant.tableID);

            GameObject icon = Util.InstantiatePrefab(skillPrefab, actSkillSlot);
            if( icon.GetComponent<SkillIconUI>().InitWithSkillTableData(skillTable) )
            {
                // The message carries the skill's act_id value, which OnClickIcon then looks up as
                // a skill table id.
                UIClickEvent.AddSendMsgEvent(true, icon, gameObject, "OnClickIcon," + skillTable.GetValueInt(SkillTableKey.act_id));

                infoUI.Show(skillTable);
            }

            // Skill i of the character row goes to slot i - 1, so a non-passive skill leaves its
            // slot empty. The loop stops at the first zero id or when the slots run out.
            for (int i = 1; i <= CharacterTableKey.count_skill; ++i)
            {
                if (i > pasSkillSlots.Length)
                {
                    break;
                }

                skillTable = null;

                int skillID = charTable.GetValueInt(CharacterTableKey.skill_id + Define.String.ArraySep + i);

                if (skillID == 0)
                {
                    break;
                }

                skillTable = GameDataRepository.Inst.GetSkillTableData(skillID);

                if( !SkillTable.IsPassive(skillTable) )
                {
                    continue;
                }

                icon = Util.InstantiatePrefab(skillPrefab, pasSkillSlots[i - 1]);
                if( icon.GetComponent<SkillIconUI>().InitWithSkillTableData(skillTable) )
                {
                    UIClickEvent.AddSendMsgEvent(true, icon, gameObject, "OnClickIcon," + skillID);
                }
            }
        }

        void OnClickIcon(int _skillID)
        {
            Fensanix.ANewGDR.AData skillTable = GameDataRepository.Inst.GetSkillTableData(_skillID);
            infoUI.Show(skillTable);
        }

        protected override void OnHide()
        {
            // OnShow always creates the portrait and the active icon, so their first child is
            // destroyed without a check; passive slots can be empty and are checked.
            Destroy(portSlot.GetChild(0).gameObject);

            Destroy(actSkillSlot.GetChild(0).gameObject);

            foreach (Transform slot in pasSkillSlots)
            {
                if (slot.childCount > 0)
                    Destroy(slot.GetChild(0).gameObject);
            }
        }
    }
}
