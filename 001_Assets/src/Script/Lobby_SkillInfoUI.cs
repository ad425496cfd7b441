/*
 * Declares the skill detail panel's references: the icon and text labels, the layout tables and
 * scroll view, and the enchant, equip and unequip buttons. The last skill tree row is exposed as a
 * read-only property.
 */
using UnityEngine;
//using ABDR.Cache;
using static Fensanix.ABDR;
using static Fensanix.ABDR;
using static Fensanix.ANewGDR;
//using Fensanix.ABDS;

namespace Torvaria
{
    public class SkillInfoUI : BaseSceneUI
    {
        public UISprite icon;
        public UILabel skillName;
        public UILabel skillType;
        public UILabel skillEffectDesc;
        public UILabel skillAreaDesc;
        public UILabel skillCooltimeDesc;
        public UILabel skillDesc;
        public UILabel skillCondition;

        public UITable[] tables;
        public UIScrollView scrollView;

        public GameObject btnSkillEnchant;
        public GameObject btnEquipSkill;
        public GameObject btnUnequipSkill;

        private TableData skillTreeData;

        public TableData LastSkillTreeData
        {
            get { return skillTreeData; }
        }
    } 
}
