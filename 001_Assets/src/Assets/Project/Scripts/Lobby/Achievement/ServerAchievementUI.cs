/*
 * Lists unclaimed rewards of the server-open event in a reusable grid, rebuilt on every show or
 * refresh. The grid is cleared first and stays empty while the event is closed at the current
 * server time. Otherwise each reward day not already in mAttends becomes one Achievement of the
 * Server kind. OnShow creates an empty mAttends list when it is null, so the Contains check has a
 * list to read.
 */
using System.Collections.Generic;
using UnityEngine;
using Torvaria.Net.Request.Attend;
using Torvaria.Net;
using Torvaria.Msg;
namespace Torvaria
{
	public class ServerAchievementUI : BaseSceneUI
	{
		public UIReuseGrid mGird = null;
		void Start()
		{
			SetLabel();
		}
		protected override void OnShow(object _param)
		{
			if (References._GamerData.mServerOpenInfo.mAttends == null)
			{
				References._GamerData.mServerOpenInfo.mAttends = new List<int>();
			}

			SetAchievement();
		}

		void SetLabel()
		{
		}

		void OnCompleteSync(params object[] _params)
		{
			if (!References._GamerData.GetAttendReward(References._GamerData.mServerOpenInfo.mEndDate))
			{
				return;
			}
			else
			{
				SetAchievement();
			}
		}

		void SetAchievement()
		{
			if (mGird.transform.childCount == 0)
			{
				mGird.InitData(null, null);
			}

			mGird.ClearItem();

			if (!References._GamerData.mServerOpenInfo.IsOpen((int)References._GamerData.nowTime))
			{
				return;
			}

			foreach (KeyValuePair<int, List<AttendUI.AttendRewardData>> _data in References._GamerData.mServerOpenInfo.mRewardDatas)
			{
				if (References._GamerData.mServerOpenInfo.mAttends.Contains(_data.Key))
				{
					continue;
				}

				Achievement data = new Achievement(_data.Key, 0, AchievementTable.AchievementRepeat.Server);
				mGird.AddItem(data);
			}

			// Cell refresh and repositioning are skipped when no reward was added.
			if (mGird.Count > 0)
			{
				mGird.UpdateAllCellData();
				mGird.ResetPosition();
			}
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
