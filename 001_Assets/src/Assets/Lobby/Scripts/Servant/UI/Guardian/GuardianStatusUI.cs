/*
 * Shows a guardian's stats and a power figure. It fills the stat widget with the character's bonus
 * stats and a copy of its equipment stats, writes the power value, and then resets the scroll view
 * and grid so the new content lays out from the top. One SetStatus uses the guardian's current
 * level and its GetPower value. The other takes a level and computes power from attack and
 * defence.
 */
using UnityEngine;

namespace Torvaria
{
    public class GuardianStatusUI : BaseSceneUI
    {
        public UILabel mPower;
        
        public ItemStatUI mStatus;
        public UIScrollView mStatusScroll;
        public UIGrid mStatusGrid;
        public UILabel[] mStatusLabels;
        public UILabel mPowerLabel;
        
        void Awake()
        {
            SetLabel();
        }

        protected override void OnShow(object _param)
        {
            Servant s = (Servant)_param;
    
            SetPanel(s);
        }

        public void SetPanel(Servant _Guardian)
        {
            Servant g = _Guardian;

            SetStatus(g);
        }

        public void SetStatus(Servant _Guardian)
        {
            float[] pStatus = _Guardian.GetCharacterPlusParam();
            float[] eParam = _Guardian.GetEquipmentParam(true);
            // Equipment values are copied into a fresh array from CreateEmptyElements, so indexes
            // past eParam's length keep that array's initial values.
            float[] eStatus = PlusStatus(eParam);
             
            mStatus.Init(pStatus, eStatus);

            int quotedPower = _Guardian.GetPower();

            mPower.text = quotedPower.ToString();

            // Resetting after the stats change keeps the list from staying at an old scroll
            // offset.
            mStatusScroll.ResetPosition();
            mStatusGrid.Reposition();
        }

        /// <summary>
        /// Adds the two arrays element by element over Param1's length, which Param2 is indexed by
        /// too.
        /// </summary>
        private float[] PlusStatus(float[] Param1, float[] Param2)
        {
            float[] temp = Stat.Parameter.CreateEmptyElements();
            for (int i = 0; i < Param1.Length; i++)
            {
                temp[i] = Param1[i] + Param2[i];
            }
            return temp;
        }

        private float[] PlusStatus(float[] Param1)
        {
            float[] temp = Stat.Parameter.CreateEmptyElements();
            for (int i = 0; i < Param1.Length; i++)
            {
                temp[i] = Param1[i];
            }
            return temp;
        }

        //웨이브 편성할 때에는 레벨을 임옴으로 설정한다.
        public void SetStatus(Servant _Guardian, int _Level)
        {
            // Character stats are computed for the given level instead of the guardian's own
            // level.
            float[] pStatus = _Guardian.GetCharacterPlusParam(_Level);
            float[] eParam = _Guardian.GetEquipmentParam(true);
            float[] eStatus = PlusStatus(eParam);

            mStatus.Init(pStatus, eStatus);
            // Physical and magic defence totals are each divided by GuardianDefend using integer
            // division. For example, with a divisor of 2, physical 10+5 and magic 7+0 give 15/2 =
            // 7 and 7/2 = 3, so 10.
            int quotedDoff = (int)(pStatus[(int)Stat.Parameter.ElementIndex.PwhDef] + (int)eStatus[(int)Stat.Parameter.ElementIndex.PwhDef]) / Define.Value.GuardianDefend +
                                (int)(pStatus[(int)Stat.Parameter.ElementIndex.MgcDef] + (int)eStatus[(int)Stat.Parameter.ElementIndex.MgcDef]) / Define.Value.GuardianDefend;
            // Attack is the sum of truncated physical and magic attack from both sources, and
            // power is attack plus the scaled defence.
            int quotedAof = (int)pStatus[(int)Stat.Parameter.ElementIndex.PwhAtk] + (int)pStatus[(int)Stat.Parameter.ElementIndex.MgcAtk] +
                                (int)eStatus[(int)Stat.Parameter.ElementIndex.PwhAtk] + (int)eStatus[(int)Stat.Parameter.ElementIndex.MgcAtk];
            quotedAof += quotedDoff;
            mPower.text = quotedAof.ToString();

            mStatusScroll.ResetPosition();
            mStatusGrid.Reposition();
        }

        public void SetLabel()
        {
            // Each label takes the name of the stat at the same index in the stat enum.
            for (int i = 0; i < mStatusLabels.Length; i++)
            {
                mStatusLabels[i].text = StringTable.GetStat((Stat.Parameter.ElementIndex)i);
            }
            mPowerLabel.text = StringTable.Get("$$GuardianPower");
        }

        public override void Hide()
        {
            base.Hide();
        }
    }
}
