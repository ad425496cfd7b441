/*
 * Fills a skill detail panel from a skill table row. OnShow stores the row, and Init writes the
 * icon, name, use type, descriptions and cooldown into the labels, then repositions the tables and
 * scroll view a frame later. Refresh reruns Init on the stored row, which OnHide clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    public class CreatureSkillInfoUI : BaseSceneUI
    {
        public UISprite icon;
        public UILabel skillName;
        public UILabel skillType;
        public UILabel skillEffectDesc;
        public UILabel skillAreaDesc;
        public UILabel skillCooltimeDesc;
        public UILabel skillDesc;

        public UITable[] tables;
        public UIScrollView scrollView;

        Fensanix.ANewGDR.AData skillTable = null;

        public Fensanix.ANewGDR.AData LastSkillTable
        {
            get
            {
                return skillTable;
            }
        }

        /// <summary>
        /// Needs a stored row, so it is only usable between OnShow and OnHide.
        /// </summary>
        public void Refresh()
        {
            Init();
        }

        void Init()
        {
            icon.spriteName = skillTable.GetValue(SkillTableKey.icon_path);
            skillName.text = skillTable.GetValue(SkillTableKey.name);

            SkillTable.UseType type = (SkillTable.UseType)skillTable.GetValueInt(SkillTableKey.use_type);

            switch (type)
            {
                case SkillTable.UseType.ActiveButton:
                    skillType.text = StringTable.Get("$$ActiveSkill");
                    break;
                case SkillTable.UseType.Passive:
                    skillType.text = StringTable.Get("$$PassiveSkill");
                    break;
                default:
                    // Only active-button and passive skills can be displayed; any other use type
                    // throws.
                    throw new System.Exception();
            }

            skillEffectDesc.text = skillTable.GetValue(SkillTableKey.effect_desc);
            skillAreaDesc.text = skillTable.GetValue(SkillTableKey.area_desc);
            // Adds 0.99 and truncates, which rounds most fractions up: 2.3 shows 3, 2.0 stays 2,
            // and 2.005 also shows 2.
            skillCooltimeDesc.text = ((int)((skillTable.GetValueSingle(SkillTableKey.group_cool_time)) + 0.99f)).ToString();
            skillDesc.text = skillTable.GetValue(SkillTableKey.desc).Replace("\"", string.Empty);

            StartCoroutine(CoroutineReposition());
        }

        protected override void OnShow(object _param)
        {
            skillTable = _param as Fensanix.ANewGDR.AData;
            Init();
        }

        /// <summary>
        /// Waits one frame so the tables lay out the text set this frame before the scroll view is
        /// reset.
        /// </summary>
        IEnumerator CoroutineReposition()
        {
            yield return null;

            foreach (UITable table in tables)
            {
                table.Reposition();
            }

            scrollView.ResetPosition();
        }

        void Start()
        {
        }

        protected override void OnHide()
        {
            skillTable = null;
        }
    }
}
