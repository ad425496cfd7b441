/*
 * Shows the daily or normal achievement list in a reusable grid, chosen by the AchievementRepeat
 * value passed to Show. Until the server-entry flag is set, a show requests the daily list and
 * then the normal list, stores both in shared gamer data and fills the grid from the last reply.
 * Later shows fill straight from stored data: completed entries first, then unfinished ones whose
 * required team level is met.
 */
using System.Collections.Generic;
using UnityEngine;
using Torvaria.Net.Request.Achievement;
using Torvaria.Net;
using Torvaria.Msg;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	public class NormalAchievementUI : BaseSceneUI
	{
		public UIReuseGrid creatureSlot = null;

		/// <summary>
		/// Set true once the normal-list reply has been applied; Hide resets it so the next opening
		/// checks the server-entry flag again.
		/// </summary>
		bool IsFrist = false;
		AchievementTable.AchievementRepeat achievementRepeat;

		int tapIndex;

		void Start()
		{
			SetLabel();
		}
		protected override void OnShow(object _param)
		{
			// _param is expected to be a boxed int; Refresh and OnClickTab both pass one.
			achievementRepeat = (AchievementTable.AchievementRepeat)(int)_param;
			tapIndex = (int)achievementRepeat;
			if (!IsFrist)
			{
				// Before the flag is set, the grid is filled from the final network reply instead
				// of here.
				if (!References._GamerData.mServerEnter.EnterAchievement)
				{
					SetAchievementList();
				}
				else
				{
					SetAchievement();
				}
			}
			else
			{
				SetAchievement();
			}
		}

		void SetLabel()
		{
		}

		void SetAchievement()
		{
			if (creatureSlot.transform.childCount == 0)
			{
				creatureSlot.InitData(null, null);
			}

			creatureSlot.ClearItem();

			// Each branch walks its list twice, so completed entries (DoneCnt at or above
			// achievement_value) come before unfinished ones in the grid.
			if (achievementRepeat == AchievementTable.AchievementRepeat.Daily)
			{
				foreach (KeyValuePair<int, Achievement> kvp in References._GamerData.dailyAchievementList)
				{
					AData achievementTableData = kvp.Value.GetAchievementTableData();
					var achievement_value = achievementTableData.GetValueInt(AchievementTableKey.achievement_value);
					if (kvp.Value.DoneCnt < achievement_value)
					{
						continue;
					}

					creatureSlot.AddItem(kvp.Value);
				}

				foreach (KeyValuePair<int, Achievement> kvp in References._GamerData.dailyAchievementList)
				{
					AData achievementTableData = kvp.Value.GetAchievementTableData();
					var achievement_value = achievementTableData.GetValueInt(AchievementTableKey.achievement_value);
					if (kvp.Value.DoneCnt >= achievement_value)
					{
						continue;
					}

					var REQUISITE_TEAM_LEVEL = achievementTableData.GetValueInt(AchievementTableKey.REQUISITE_TEAM_LEVEL);
					// A required level of 0 means no gate; an unfinished achievement needing level
					// 20 stays hidden for a team at level 15, while completed ones are never
					// gated.
					if (REQUISITE_TEAM_LEVEL != 0 && REQUISITE_TEAM_LEVEL > References._GamerData.teamLevel)
					{
						continue;
					}

					creatureSlot.AddItem(kvp.Value);
				}
			}
			else
			{
				foreach (KeyValuePair<int, Achievement> kvp in References._GamerData.normalAchievementList)
				{
					var achievementTableData = kvp.Value.GetAchievementTableData();

					// Entries whose table ID is above Stage.HellModeIndex are dropped in both
					// passes, completed or not.
					if (achievementTableData.GetValueInt(AccessEventTableKey.ID) > Stage.HellModeIndex)
						continue;

					var achievement_value = achievementTableData.GetValueInt(AchievementTableKey.achievement_value);
					if (kvp.Value.DoneCnt < achievement_value)
					{
						continue;
					}

					creatureSlot.AddItem(kvp.Value);
				}

				foreach (KeyValuePair<int, Achievement> kvp in References._GamerData.normalAchievementList)
				{
					var achievementTableData = kvp.Value.GetAchievementTableData();

					if (achievementTableData.GetValueInt(AccessEventTableKey.ID) > Stage.HellModeIndex)
						continue;

					var achievement_value = achievementTableData.GetValueInt(AchievementTableKey.achievement_value);
					if (kvp.Value.DoneCnt >= achievement_value)
					{
						continue;
					}

					var REQUISITE_TEAM_LEVEL = achievementTableData.GetValueInt(AchievementTableKey.REQUISITE_TEAM_LEVEL);
					if (REQUISITE_TEAM_LEVEL != 0 && REQUISITE_TEAM_LEVEL > References._GamerData.teamLevel)
					{
						continue;
					}

					creatureSlot.AddItem(kvp.Value);
				}
			}
			creatureSlot.UpdateAllCellData();
			creatureSlot.ResetPosition();
		}
		public void Refresh()
		{
			Show((int)achievementRepeat);
		}

		public void OnClickTab(int _Index)
		{
			// Clicking the tab already shown does nothing, not even the tab sound.
			if (tapIndex == _Index)
			{
				return;
			}
			tapIndex = _Index;
			LobbySceneLogic.Inst.PlayAudio(LobbyAudio.UITab);
			Show(_Index);
		}

		public void TabHide()
		{
			window.SetActive(false);
		}

		public override void Hide()
		{
			IsFrist = false;
			TabHide();
		}

		/// <summary>
		/// Requests the daily list; the reply stores it with the server time and rebuilds the grid
		/// without fetching the normal list.
		/// </summary>
		public void SetDailyAchievementList()
		{
			NetworkProcessor.Inst.Request(new DailyList(), OnResponseRefreshDAchievementList);
		}

		/// <summary>
		/// First step of the load chain: the daily reply is stored, then the normal list is
		/// requested.
		/// </summary>
		public void SetAchievementList()
		{
			NetworkProcessor.Inst.Request(new DailyList(), OnResponseDAchievementList);
		}

		/// <summary>
		/// Requests the normal list; its reply updates time and data, sets the entered flag and
		/// rebuilds the grid.
		/// </summary>
		public void SetNomarlRewardEquipNotify()
		{
			NetworkProcessor.Inst.Request(new NormalList(), OnResponseNAchievementList);

			int count = 0;
			foreach (KeyValuePair<int, Achievement> kvp in References._GamerData.dailyAchievementList)
			{
				if (kvp.Value.IsComplete())
				{
					count++;
				}
			}
		}

		void OnResponseRefreshDAchievementList(ResultRequestServer _msg)
		{
			if (!Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				return;
			}

			References._GamerData.SetAchievement(_msg.data["user"]);
			References._GamerData.nowTime = double.Parse(_msg.data["now"].ToString());
			SetAchievement();
		}

		void OnResponseDAchievementList(ResultRequestServer _msg)
		{
			if (!Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				return;
			}

			References._GamerData.SetAchievement(_msg.data["user"]);
			NetworkProcessor.Inst.Request(new NormalList(), OnResponseNAchievementList);
		}

		void OnResponseNAchievementList(ResultRequestServer _msg)
		{
			if (!Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				return;
			}

			// The normal reply's server time is parsed from its JSON text and handed to
			// NowTimePass before the user data is applied.
			References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
			References._GamerData.SetAchievement(_msg.data["user"]);
			// Once this is set, OnShow fills the grid straight from stored data.
			References._GamerData.mServerEnter.EnterAchievement = true;
			SetAchievement();
			IsFrist = true;
		}
	}
}
