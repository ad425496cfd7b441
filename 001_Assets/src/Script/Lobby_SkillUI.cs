/*
 * Switches skill tabs, with three active-skill tabs and one passive tab; showing the screen always
 * opens the first active tab.
 */
using UnityEngine;



namespace Torvaria
{
    public class SkillUI : BaseSceneUI
    {
        /// <summary>
        /// The order here is the value passed to TabUI.On, so reordering changes which tab opens.
        /// </summary>
        public enum TabIndex
        {
            ActiveSkill1,
            ActiveSkill2,
            ActiveSkill3,
            PassiveSkill
        }

        public TabUI tabUI;

        protected override void OnShow(object _param)
        {
            tabUI.On(TabIndex.ActiveSkill1);
        }

        public void ActiveSkillTab(TabIndex _index)
        {
            tabUI.On(_index);
        }
    } 
}
