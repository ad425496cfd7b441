/*
 * Lists guild skill slots. Showing the panel or calling SetSkill reinitializes each slot with
 * types counting from 1 by array position. SetEffect maps a one-based skill index to its slot.
 */
using UnityEngine;

namespace Torvaria
{
	public class MyGuildSkillUI : BaseSceneUI 
	{
        public UIGrid mSkillGrid;
        public MyGuildSkillSlot[] mSkillSlots;

		void Start() 
		{
			SetLabel();
		}
		
		private void SetLabel()
		{
		}
		
        public override void Hide()
        {
            base.Hide();
        }

        public void UIClose()
		{
			Hide();
		}

        protected override void OnShow(object _param)
        {
            SetPanel();
        }
		
       
        private void SetPanel()
        {
            for (int i = 0; i < mSkillSlots.Length; ++i)
            {
                mSkillSlots[i].Init((GuildSkillType)(i+1));
            }
        }

        public void SetEffect(int _Index)
        {
            // Index 1 targets slot 0; an index of 0 or one past the array length throws.
            mSkillSlots[_Index - 1].SetEffect();
        }

        public void SetSkill()
        {
            SetPanel();
        }
	}
}
