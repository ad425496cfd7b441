/*
 * Shows one skill slot of a servant. Init stores the servant and slot index. SetData maps the
 * index to a skill id from the character table, hides the slot when that id is not positive, and
 * otherwise fills servantUI and the description from the skill table. An upgrade click checks
 * level, gold and skill points locally before it sends an SPoint request. OnResponseUpgradeSkill
 * copies the server's guardians, payment, skill point and daily data into the shared gamer data,
 * then re-runs SetData and redraws the lobby's player info. Press shows the shared detail popup;
 * release and drag hide it.
 */
using Fensanix;
using static Fensanix.ANewGDR;
using LitJson;
using Torvaria;
using UnityEngine;
using Torvaria.Msg;
using Torvaria.Net;
using Torvaria.Net.Request.Servant;
using Torvaria.ServerDataScheme;

namespace Torvaria
{
    public class ServantSkillInfoBoxUI : Torvaria.BaseSceneUI
    {
        public ServantUI servantUI;
        public Transform effectParticleSystem;
        public Transform effectTarget;
        public AudioClip upgradeAudioClip;
        public UILabel skillDesc;
        public ServantSkillDescUI servantSkillDescUI;

        /// <summary>
        /// servant and index are set through Init and must be in place before SetData, OnPress or
        /// an upgrade click uses them.
        /// </summary>
        Servant servant;
        int index;
        int skillID;
        Skill skill;

        /// <summary>
        /// SetData sets both; OnPress shows the hero variant of the popup only when both are true,
        /// which happens only for slot 0 of a servant whose characterType is Main.
        /// </summary>
        bool IsUltimate;
        bool IsHero;

        //==========================================================================

        public void Init(Servant _servant, int _index)
        {
            servant = _servant;
            index = _index;
        }

        protected override void OnShow(object _param)
        {
            return;
        }

        //==========================================================================

        public void SetData()
        {
            IsUltimate = false;
            IsHero = false;

            // Slot 0 is the ultimate skill and slot 1 the support skill. Later slots read numbered
            // skill_id columns offset by one, so index 2 reads skill_id + ArraySep + 1 and index 3
            // reads skill_id + ArraySep + 2.
            if (index == 0)
            {
                IsUltimate = true;
                if (servant.characterType == (int)CharacterType.Main) IsHero = true;

                skillID = servant.GetCharacterTableData().GetValueInt(CharacterTableKey.ultimate_skill_id);
            }
            else if (index == 1)
            {
                skillID = servant.GetCharacterTableData().GetValueInt(CharacterTableKey.support_skill_id);
            }
            else
            {
                skillID = servant.GetCharacterTableData().GetValueInt(CharacterTableKey.skill_id + Torvaria.Define.String.ArraySep + (index - 1));
            }

            // A non-positive id means the character has no skill in this slot, so the whole box is
            // hidden instead of filled.
            if (skillID > 0)
            {
                gameObject.SetActive(true);

                // 해당 스킬을 보유했다면?
                skill = servant.GetSkill(skillID);

                // 스킬 테이블에서 정보를 받아온다.
                AData skillBoxTable = GameDataRepository.Inst.GetSkillTableData(skillID);

                // A skill the servant does not own yet is shown at level 0 with the owned flag
                // false.
                if (skill == null)
                {
                    servantUI.Init3(skillBoxTable, 0, false, index);
                }
                else
                {
                    servantUI.Init3(skillBoxTable, skill.level, true, index);
                }

                skillDesc.text = skillBoxTable.GetValue(SkillTableKey.effect_desc);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        //============================================

        void Refresh()
        {
            if (servant != null)
                SetData();
        }

        //============================================

        public void OnClickSkillUpgrade()
        {
            // A skill's level cannot rise past the servant's own level. Each failed check shows
            // its message and sends nothing.
            if (skill.level >= servant.level)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("ServantLevelOver"));
                return;
            }

            // The cost depends on both the slot index and the skill's current level.
            int gold = ServantTable.GetSkillGold(index, skill.level);
            
            if (References._GamerData.mGold.mValue < gold)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("NoGold"));
                return;
            }

            if (References._GamerData.skillPoint <= 0)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("NoSkillPoint"));
                return;
            }

            // The effect spawns as soon as the local checks pass, before the server answers.
            Instantiate(effectParticleSystem, effectTarget.position, new Quaternion());

            // The request holds one entry that spends a single point on this skill, keyed by the
            // servant's tableID; the answer arrives in OnResponseUpgradeSkill.
            System.Collections.Generic.List<SkillPoint> spoint = new System.Collections.Generic.List<SkillPoint>();
            SkillPoint tempspoint = new SkillPoint();

            tempspoint.skill_no = skill.tableID;
            tempspoint.point = 1;

            spoint.Add(tempspoint);

            NetworkProcessor.Inst.Request(new SPoint(servant.tableID, spoint),
                new NetworkProcessor.DelegateOnResponse(OnResponseUpgradeSkill));
        }

        /// <summary>
        /// Spawns the effect and sets skill points to 9 with a fresh restore time from the cost
        /// table. It then replaces the servant's skill list with only its ultimate skill at lv2 and
        /// redraws the same way a server upgrade does.
        /// </summary>
        public void SetSkillUpgrade()
        {
            Instantiate(effectParticleSystem, effectTarget.position, new Quaternion());

            References._GamerData.skillPoint = 9;

            AData costTemp = GameDataRepository.Inst.GetCostTableData(CostTable.ID.restore_skill_point);

            int skillPointRestoreTime = costTemp.GetValueInt(CostTableKey.time);

            References._GamerData.skillPointRTime = skillPointRestoreTime;

            servant.skillList = new Skill[0]; // 리스트 지우기.

            for (int i = 0; i < 1; ++i)
            {
                int skillId = servant.GetCharacterTableData().GetValueInt(CharacterTableKey.ultimate_skill_id);

                int level = (int)UltimateSkillLevel.lv2;
                servant.CreateSkill(new Skill(skillId, level));
            }

            if (upgradeAudioClip != null)
            {
                NGUITools.PlaySound(upgradeAudioClip);
            }

            Refresh();

            LobbySceneLogic.Inst.UpdatePlayerInfo();
        }

        private void OnResponseUpgradeSkill(ResultRequestServer _msg)
        {
            // An error result stops here, so gamer data and the display stay as they were.
            if (!Response.CheckErrorMsg(_msg.error, _msg.result))
                return;

            JsonData userGold = _msg.data["gold"];
            JsonData serverspoint = _msg.data["spoint"];
            JsonData userGuardianSkill = _msg.data["guardians"][servant.tableID.ToString()];

            // The whole guardians object is mapped to servant records by key and passed to
            // SetGuardianSkill, so every servant's skills are refreshed, not only this one.
            var _all = JsonMapper.ToObject<System.Collections.Generic.Dictionary<string, ServerDataScheme.Servant>>
                (_msg.data["guardians"].ToJson());

            References._GamerData.guardians.SetGuardianSkill(_all);

            References._GamerData.SetPayment(_msg);

            AData costTemp = GameDataRepository.Inst.GetCostTableData(CostTable.ID.restore_skill_point);

            int skillPointRestoreTime = costTemp.GetValueInt(CostTableKey.time);

            // The skill point count and its update time come from the server's spoint object; the
            // server's now value then goes to NowTimePass.
            References._GamerData.GetskillPoint = int.Parse(serverspoint["current"].ToString());
            References._GamerData.skillPointUTime = double.Parse(serverspoint["utime"].ToString());

            
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            

            var tempDailys = JsonMapper.ToObject<Dailys>(_msg.data["daily"].ToJson());
            References._GamerData.SetAchievement(_msg.data["user"]["daily"]);

            if (upgradeAudioClip != null)
            {
                NGUITools.PlaySound(upgradeAudioClip);
            }

            // Refresh reads the skill from the servant again, so the box shows the new level
            // before the lobby's player info is redrawn.
            Refresh();

            LobbySceneLogic.Inst.UpdatePlayerInfo();
        }

        public void OnPress()
        {
            // A skill that is not owned is previewed at level 1.
            if (skill != null)
            {
                if (IsHero && IsUltimate)
                {
                    servantSkillDescUI.OnShow(this.skillID, this.skill.level, this.servant, true);
                }
                else
                {
                    servantSkillDescUI.OnShow(this.skillID, this.skill.level, this.servant, false);
                }

            }
            else
            {
                servantSkillDescUI.OnShow(this.skillID, 1, this.servant, false);
            }


            // The popup first moves to this box's world position, then shifts 345 left and 66 down
            // in its local space so it sits beside the box.
            servantSkillDescUI.transform.position = transform.position;


            Vector3 temp = servantSkillDescUI.transform.localPosition;
            temp.y -= 66;
            temp.x -= 345;

            servantSkillDescUI.transform.localPosition = temp;
        }

        /// <summary>
        /// Release and drag both hide the popup, so it stays up only while the box is held.
        /// </summary>
        public void OnRelese()
        {
            servantSkillDescUI.Hide();
        }

        void OnDrag(Vector2 delta)
        {
            servantSkillDescUI.Hide();
        }
    }

}
