/*
 * Gives the servant stored by Init to every child of creatureSlot, in child order, using that
 * order as the skill slot index. It then re-lays the table and resets the scroll view. Every child
 * must carry a ServantSkillInfoBoxUI component.
 */
using UnityEngine;
using Torvaria;


namespace Torvaria
{
    public class ServantSkillListUI : Torvaria.BaseSceneUI
    {
        public UITable creatureSlot;
        public UIScrollView skillScroll;

        Servant servant;

        public void Init(Servant _servant)
        {
            servant = _servant;
        }

        protected override void OnShow(object _param)
        {
            return;
        }

        //==========================================================================


        public void SetData()
        {
            if (servant != null)
            {
                int cnt = 0;
                // The first child gets index 0 (ultimate), the second index 1 (support), and each
                // later child the next index.
                foreach (Transform child in creatureSlot.transform)
                {
                    ServantSkillInfoBoxUI script = child.gameObject.GetComponent<ServantSkillInfoBoxUI>();

                    script.Init(servant, cnt);
                    script.SetData();

                    cnt++;
                }

                creatureSlot.Reposition();
                skillScroll.ResetPosition();
            }
        }

        void Refresh()
        {
            if (servant != null)
                SetData();
        }

    }

}
