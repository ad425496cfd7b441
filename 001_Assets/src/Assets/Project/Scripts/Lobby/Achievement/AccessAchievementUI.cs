/*
 * Lists unclaimed access-event rewards in a reusable grid, rebuilt on every OnShow or Refresh. The
 * grid is cleared and then filled only while the event is visible. On the first-time path
 * visibility comes from IsOpen at the current server time; otherwise the stored end time must
 * still lie ahead. Each reward day not already in mAttends becomes one Achievement of the Access
 * kind.
 */
using System.Collections.Generic;
using UnityEngine;
using Torvaria.Net.Request.Achievement;

namespace Torvaria
{
    public class AccessAchievementUI : BaseSceneUI
    {
        public UIReuseGrid mGird = null;
        void Start()
        {
            SetLabel();
        }
        protected override void OnShow(object _param)
        {
            SetAchievement();
        }

        void SetLabel()
        {
        }

        void SetAchievement()
        {
            if (mGird.transform.childCount == 0)
            {
                // InitData runs only while the grid has no child objects, so later shows reuse the
                // grid set up the first time.
                mGird.InitData(null, null);
            }

            mGird.ClearItem();

            bool IsView = false;
            if (References._GamerData.mAccessInfo.IsFrist)
            {
                IsView = References._GamerData.mAccessInfo.IsOpen((int)References._GamerData.nowTime);
            }
            else
            {
                IsView = References._GamerData.mAccessInfo.mETime > (int)References._GamerData.nowTime;
            }

            if (!IsView)
            {
                // When the event is not visible the grid stays empty, because it was already
                // cleared above.
                return;
            }

            foreach (KeyValuePair<int, List<AttendUI.AttendRewardData>> _data in References._GamerData.mAccessInfo.mRewardDatas)
            {
                if (References._GamerData.mAccessInfo.mAttends.Contains(_data.Key))
                {
                    continue;
                }

                Achievement data = new Achievement(_data.Key, 0, AchievementTable.AchievementRepeat.Access);
                mGird.AddItem(data);
            }

            mGird.UpdateAllCellData();
            mGird.ResetPosition();
        }
        public void Refresh()
        {
            SetAchievement();
        }

        public void TabHide()
        {
            window.SetActive(false);
        }

        public override void Hide()
        {
            TabHide();
        }
    }
}
