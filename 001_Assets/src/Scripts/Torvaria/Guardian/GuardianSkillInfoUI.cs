/*
 * Shows one guardian skill slot's description and upgrade buttons, and performs single-step and
 * bulk skill upgrades against the player's gold and skill points. Init stores the guardian and
 * slot, sets the button state, then fills the description panel; SetData repeats that refresh
 * after an upgrade. Both upgrade handlers check the level cap and skill points, spend gold and
 * points locally, raise mSkill.level, hand the skill to the skill UI's SetServerSkillData and
 * refresh the panel. The ClassSkillSlot overload only hides the upgrade buttons and leaves
 * mSkillSlot and mSkill as they were.
 */
using System;
using UnityEngine;

namespace Torvaria
{
    public class GuardianSkillInfoUI : MonoBehaviour
    {
        public ServantSkillDescUI mServantSkillDescUI;
        public UILabel mSkillUpGold;
        public GameObject mSkillUpBtn;
        public GameObject mSkillAllUpBtn;

        public UILabel mSkillUpBtnLabel;
        public UILabel mSkillBuyBtnLabel;
        public UILabel mSkillPointLabel;
        public UILabel mSkillAllUpBtnLabel;

        private Servant mGuardian;
        private Skill mSkill;
        SkillSlot mSkillSlot;

        public void Init(Servant _Guardian, SkillSlot _SkillSlot)
        {
            mGuardian = _Guardian;

            // mSkillSlot must be stored before SetSkill, which reads it for the cost and the
            // button state.
            mSkillSlot = _SkillSlot;
            mSkill = mSkillSlot.skill;

            SetSkill();

            // Inactive slots show a locked description instead; the ultimate flag passed on is
            // true only for a hero's ultimate slot.
            if (_SkillSlot.IsActive)
            {
                mServantSkillDescUI.SetData(mSkillSlot.skill.tableID, mSkillSlot.skill.level, mGuardian,
                                            _SkillSlot.IsHero && _SkillSlot.IsUltimate, false);
            }
            else
            {
                mServantSkillDescUI.SetNonActiveSkill(_SkillSlot);
            }

            // The label is built from two localized parts plus a trailing separator for the point
            // count.
            mSkillPointLabel.text = StringTable.Get("$$Skill") + StringTable.Get("$$Point") + " : ";

            SetLabel();
        }

        public void Init(Servant _Guardian, ClassSkillSlot _SkillSlot)
        {
            mGuardian = _Guardian;

            SetClassSkill();

            mServantSkillDescUI.SetClassSkill(mGuardian.GetClassSkillId());

            mSkillPointLabel.text = StringTable.Get("$$Skill") + StringTable.Get("$$Point") + " : ";

            SetLabel();
        }

        public void SetLabel()
        {
            mSkillUpBtnLabel.text = StringTable.Get("$$GearUpgrade");
            mSkillBuyBtnLabel.text = StringTable.Get("$$ChargeSkillPoint");
            mSkillAllUpBtnLabel.text = StringTable.Get("$$SkillMaxUpBtn");
        }

        /// <summary>
        /// SetSkill works from the slot stored by Init, not from _SkillSlot; the shown callers pass
        /// mSkillSlot. _IsSkillUpdate is forwarded to the description panel.
        /// </summary>
        public void SetData(SkillSlot _SkillSlot, bool _IsSkillUpdate)
        {
            SetSkill();

            if (_SkillSlot.IsActive)
            {
                mServantSkillDescUI.SetData(_SkillSlot.skill.tableID,
                                            _SkillSlot.skill.level,
                                            mGuardian,
                                            _SkillSlot.IsHero && _SkillSlot.IsUltimate,
                                            _IsSkillUpdate);
            }
            else
            {
                mServantSkillDescUI.SetNonActiveSkill(_SkillSlot);
            }
        }

        private void SetSkill()
        {
            // Both buttons start hidden and are shown only for an active slot, which also gets its
            // next-level gold cost, formatted with group separators and no decimals.
            mSkillUpBtn.SetActive(false);
            mSkillAllUpBtn.SetActive(false);

            if (this.mSkillSlot.IsActive)
            {
                int gold = ServantTable.GetSkillGold(this.mSkillSlot.index, this.mSkillSlot.skill.level);
                mSkillUpGold.text = String.Format("{0:N0}", gold);

                mSkillUpBtn.SetActive(true);
                mSkillAllUpBtn.SetActive(true);
            }
            else
            {
                int awake_count = mSkillSlot.index;
                if (awake_count > 1)
                {
                    awake_count = awake_count - 1;
                }
                string color_name = ServantTable.GetRarityColorName(((ServantTable.RarityType)awake_count));
            }
        }

        private void SetClassSkill()
        {
            // Class skills are not upgraded from this panel, so both buttons stay hidden.
            mSkillUpBtn.SetActive(false);
            mSkillAllUpBtn.SetActive(false);
        }

        public void OnClickSkillUpgrade()
        {
            // A skill may not pass the guardian's level; a level-20 skill on a level-20 guardian
            // stops here.
            if (mSkill.level >= mGuardian.level)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("ServantLevelOver"));
                return;
            }

            // The cost is looked up for the current level, before the increment below. When gold
            // is short the request goes to the skill UI's RequsetUpgradeSkill instead of upgrading
            // here.
            int goldCount = ServantTable.GetSkillGold(this.mSkillSlot.index, this.mSkill.level);
            if (!LobbySceneLogic.Inst.CheckGold(goldCount))
            {
                LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSkillUI.RequsetUpgradeSkill();
                return;
            }

            // With no points left, BuySkillPoint(true) is tried; the no-point message appears only
            // if it returns false, and no upgrade happens either way.
            if (References._GamerData.skillPoint <= 0)
            {
                if (!LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSkillUI.BuySkillPoint(true))
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("NoSkillPoint"));
                }
                return;
            }

            // Gold, level and points change locally first; the level is raised before
            // SetServerSkillData so that call receives the new value.
            References._GamerData.mGold.mValue -= goldCount;

            ReferencesSound.Inst.Play(GUIACType.snd_inventory_gold);

            this.mSkill.level++;

            References._GamerData.skillPoint--;
            // If the remaining points are still at or above mSkillMax - 1, the regeneration timer
            // is set to the cost table's restore time; with mSkillMax 10, dropping from 10 to 9
            // resets it, while dropping from 5 to 4 leaves it.
            if (References._GamerData.skillPoint >= References._GamerData.mVip.mResetCount.mSkillMax - 1)
            {
                int time = GameDataRepository.Inst.GetCostTableData(CostTable.ID.restore_skill_point).GetValueInt(CostTableKey.time);
                References._GamerData.skillPointRTime = time;
            }

            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSkillUI.SetServerSkillData(this.mSkill);

            mSkillSlot.SetEffect();
            SetData(mSkillSlot, true);

            // The gold display is updated last, from the reduced balance.
            LobbySceneLogic.Inst.SetGold(References._GamerData.mGold.mValue);
        }

        public void OnClickSkillAllUpgrade()
        {
            if (mSkill.level >= mGuardian.level)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("ServantLevelOver"));
                return;
            }

            if (References._GamerData.skillPoint <= 0)
            {
                if (!LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSkillUI.BuySkillPoint(true))
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("NoSkillPoint"));
                }
                return;
            }

            // Simulates upgrades on copies of the level and points, adding each step's cost to
            // maxGold and backing it out on the step that fails. Trace: level 3, guardian level 6,
            // gold 250, each step costing 100, 5 points: steps at 3 and 4 pass (maxGold 200), the
            // step at 5 would need 300 and stops, leaving tempLevel 5, lv 2, 3 points and 200 gold
            // to spend.
            int tempLevel = this.mSkill.level;
            int lv = 0, maxGold = 0, accGold = 0;
            int skillPoint = References._GamerData.skillPoint;
            // The loop ends at the guardian's level, so the bulk upgrade never passes the cap
            // checked above.
            while (tempLevel < mGuardian.level)
            {
                int cGold = ServantTable.GetSkillGold(this.mSkillSlot.index, tempLevel);

                maxGold += cGold;
                accGold += cGold;

                if (References._GamerData.mGold.mValue < maxGold)
                {
                    maxGold -= cGold;
                    break;
                }
                else if (skillPoint <= 0)
                {
                    maxGold -= cGold;
                    break;
                }

                tempLevel++;
                skillPoint--;
                lv++;
            }

            // Since the cap and the points were checked above, lv is 0 here only when gold does
            // not cover the first step; CheckGold gets that one-step cost and its result is not
            // used.
            if (lv <= 0)
            {
                LobbySceneLogic.Inst.CheckGold(ServantTable.GetSkillGold(this.mSkillSlot.index, this.mSkill.level));
                return;
            }

            References._GamerData.mGold.mValue -= maxGold;

            ReferencesSound.Inst.Play(GUIACType.snd_inventory_gold);

            this.mSkill.level = tempLevel;

            References._GamerData.skillPoint = skillPoint;
            if (References._GamerData.skillPoint >= References._GamerData.mVip.mResetCount.mSkillMax - 1)
            {
                int time = GameDataRepository.Inst.GetCostTableData(CostTable.ID.restore_skill_point).GetValueInt(CostTableKey.time);
                References._GamerData.skillPointRTime = time;
            }

            // lv tells SetServerSkillData how many levels this call gained.
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSkillUI.SetServerSkillData(this.mSkill, lv);

            mSkillSlot.SetAllUpEffect();
            SetData(mSkillSlot, true);
            
            LobbySceneLogic.Inst.SetGold(References._GamerData.mGold.mValue);
        }

        public void OnClickNoActiveDesc()
        {
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.OnClickTab(4);
        }
    }
}
