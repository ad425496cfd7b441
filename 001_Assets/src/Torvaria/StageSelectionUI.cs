/*
 * Fills a grid of stage slots for one world. OnShow picks the world number, sets the title and
 * initializes ten StageSlot instances with consecutive stage numbers. GetSlot grows the slot list
 * from the template on demand, so slots are kept and reused across shows.
 */
using UnityEngine;
using System.Collections.Generic;
using Fensanix;

namespace Torvaria
{
    //월드맵 씬의 스테이지 선택 (WorldMapUITriggerManager 가 ShowStageSelection/HideStageSelection 으로 연다).
    //_param 월드(없으면 마지막 스테이지의 월드)의 스테이지 10 개를 StageSlot 으로 보여준다.
    public class StageSelectionUI : BaseSceneUI
    {
        public UIGrid       mStageGrid;
        public GameObject   mStageSlot;
        public UILabel      mTitle;

        private int mWorldNum = 1;
        private List<StageSlot> mSlots = new List<StageSlot>();

        public int WorldNum { get { return mWorldNum; } }

        protected override void OnShow(object _param)
        {
            if (_param is int)
            {
                // An explicit world number below 1 becomes 1; no upper clamp is applied on this
                // path.
                mWorldNum = Mathf.Max(1, (int)_param);
            }
            else if (References._GamerData != null && References._GamerData.StageData != null)
            {
                int last = References._GamerData.StageData.GetNormalLastStage();
                // Uses the world of the last normal stage: stage 37 gives 36 / 10 + 1 = 4, clamped
                // to 1 through WorldCount.
                mWorldNum = Mathf.Clamp((last - 1) / 10 + 1, 1, Define.Value.WorldCount);
            }

            if (mTitle != null)
            {
                // The title key is zero-padded, so world 4 reads "$$WorldMap04".
                mTitle.text = StringTable.Get("$$WorldMap" + mWorldNum.ToString("00"));
            }

            // Example: world 4 covers stages 31 to 40.
            int first = 10 * (mWorldNum - 1) + 1;
            for (int i = 0; i < 10; ++i)
            {
                StageSlot slot = GetSlot(i);
                if (slot == null)
                {
                    // A missing template or grid stops the fill; slots filled earlier in this loop
                    // keep their new values.
                    break;
                }
                slot.Init(first + i);
            }
        }

        protected override UIWidgetContainer GetRepositionExe()
        {
            return mStageGrid;
        }

        StageSlot GetSlot(int _Index)
        {
            // Instantiates copies until the list reaches the index; earlier slots are never
            // recreated.
            while (mSlots.Count <= _Index)
            {
                if (mStageSlot == null || mStageGrid == null)
                {
                    return null;
                }

                GameObject go = Util.InstantiatePrefab(mStageSlot, mStageGrid.transform);
                go.SetActive(true);
                // If the template lacks a StageSlot, null is added, GetSlot returns it, and OnShow
                // stops filling at that slot.
                mSlots.Add(go.GetComponent<StageSlot>());
            }
            return mSlots[_Index];
        }

        public override void Hide()
        {
            window.SetActive(false);
        }
    }
}
