/*
 * Shows one skill of a servant in a guardian skill panel. Init picks the skill ID from the
 * servant's character table row by slot index, then either fills the icon, level and text labels
 * through SetSkill or blanks the slot through Lock. Slot 0 holds the ultimate skill and the other
 * slots hold regular skills. Refresh repeats the fill from the stored skillID, skill and index, so
 * Init must run first; both level-up effects call Refresh after spawning their effect. A click
 * marks the slot selected and passes it to the lobby's guardian skill panel.
 */
using UnityEngine;
using Fensanix;
using System;
using Torvaria.ServerDataScheme;
//using TalentUI;

namespace Torvaria
{
    public class SkillSlot : MonoBehaviour
    {
        #region Field
        public UIReuseSprite icon;
        public GameObject newMark;
        public GameObject select;
        public GameObject lockUI;
        public GameObject levelRoot;

        public UILabel level;
        public UILabel type;
        public UILabel name;
        public UILabel desc;

        public string allEffectPath;

        public Transform effectParticleSystem;

        /// <summary>
        /// Null when the servant does not own skillID; the slot then shows level 1, grayed out.
        /// </summary>
        public Skill skill;
        public int index;
        public bool IsActive;
        Servant servant;
        public int skillID;
        public bool IsUltimate;
        public bool IsHero;
        /// <summary>
        /// Set only when the table gives no skill ID for this slot; OnClickSkill then ignores
        /// clicks.
        /// </summary>
        bool IsLock;
        GuardianSkillUI guardianSkillUI;
        #endregion

        #region Link
        public void Init(Servant _servant, int _index, GuardianSkillUI _GuardianSkillUI)
        {
            servant = _servant;
            index = _index;
            guardianSkillUI = _GuardianSkillUI;
            IsUltimate = false;
            IsHero = false;
            IsLock = false;


            // Only slot 0 reads the ultimate column, and the hero flag is set only here, so a
            // hero's regular slots keep IsHero false.
            if (index == 0)
            {
                IsUltimate = true;
                if (servant.characterType == ResCharacterType.Hero_Character)
                {
                    IsHero = true;
                }
                skillID = servant.GetCharacterTableData().GetValueInt(CharacterTableKey.ultimate_skill_id);
            }
            else
            {
                // Other slots read a column whose key is the skill key, the array separator and
                // the index joined together; for example, index 2 reads the column ending in the
                // separator and 2.
                skillID = servant.GetCharacterTableData().GetValueInt(CharacterTableKey.skill_id + Define.String.ArraySep + index);
            }

            // A zero or negative ID means the column has no skill, so the slot is locked instead
            // of filled.
            if (skillID > 0)
            {
                gameObject.SetActive(true);
                skill = servant.GetSkill(skillID);

                ANewGDR.AData _tdSkill = GameDataRepository.Inst.GetSkillTableData(skillID);
                // An owned skill shows its own level in colour; an unowned one shows level 1 and
                // is grayed by SetSkill.
                if (skill != null)
                    SetSkill(_tdSkill, skill.level, true, index);
                else
                    SetSkill(_tdSkill, 1, false, index);
            }
            else
            {
                IsLock = true;
                Lock();
            }
        }
        public void Refresh()
        {
            ANewGDR.AData _tdSkill = GameDataRepository.Inst.GetSkillTableData(skillID);
            if (skill != null)
                SetSkill(_tdSkill, skill.level, true, index);
            else
                SetSkill(_tdSkill, 1, false, index);
        }
        private void SetSkill(ANewGDR.AData _td, int _level, bool _ActiveSkill, int _index)
        {
            // The new mark is cleared first so an unowned skill never keeps a mark from an earlier
            // call; only active skills can turn it back on below.
            newMark.SetActive(false);
            icon.spriteName = _td.GetValue(SkillTableKey.icon_path);
            IsActive = _ActiveSkill;
            level.text = "Lv." + _level.ToString();
            icon.GrayScale(!_ActiveSkill);
           
            if (_ActiveSkill)
            {
                // skill is non-null here, because Init and Refresh pass true only when skill was
                // found.
                newMark.SetActive(skill.IsInfoView(servant.level));
            }
            name.text = StringTable.GetSkillText(skillID, SkillTableKey.name , _td);
            type.text = StringTable.GetSkillText(skillID, SkillTableKey.effect_desc , _td);
            desc.text = StringTable.GetSkillText(skillID, SkillTableKey.desc , _td);
        }
        public void OnClickSkill()
        {
            if (IsLock)
                return;

            Select();
            // The panel is reached through the lobby singleton, not through the guardianSkillUI
            // stored by Init.
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSkillUI.Refresh(this);
        }
        public void SetEffect()
        {

            Instantiate(effectParticleSystem, icon.transform.position, new Quaternion());

            // The redraw runs after the effect is spawned, so the label shows the new level.
            Refresh();
        }

        public void SetAllUpEffect()
        {
            allEffectPath = "Effect/RePrefabs/OUTGame_UI/UI_Skill_FullLevelUp";
            // The prefab is loaded from Resources on each call.
            GameObject allEffect = Resources.Load<GameObject>(allEffectPath);

            Instantiate(allEffect, icon.transform.position, new Quaternion());

            Refresh();
        }

        public void OnClickLockSkill()
        {
        }

        public void Select()
        {
            select.SetActive(true);
        }
        public void Unselect()
        {
            select.SetActive(false);
        }

        public void Lock()
        {
            newMark.SetActive(false);
            select.SetActive(false);
            lockUI.SetActive(true);
            // The labels are emptied so that text from a skill shown earlier does not stay on a
            // locked slot.
            level.text = string.Empty;
            name.text = string.Empty;
            type.text = string.Empty;
            desc.text = string.Empty;
        }
        #endregion
    }
}
