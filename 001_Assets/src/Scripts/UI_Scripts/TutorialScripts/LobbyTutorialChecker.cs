/*
 * Decides which lobby tutorial scene plays next, based on the player's progress. Init fills a list
 * of rows {scene ID, trigger conditions, end conditions}, where each condition is a check method
 * bound to fixed arguments; Do must come after Init. Each Do call first drops every row whose end
 * conditions all hold, so a finished scene is not offered again until Init runs again. It then
 * returns the ID of the first remaining row, in the order added, whose trigger conditions all
 * hold, or 0 when none do.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;
using Util = Fensanix.Util;
using System.Collections.Generic;

namespace Torvaria
{
	public static class LobbyTutorialChecker
	{
		/// <summary>
		/// Each row is an object[] holding the scene ID as a boxed int at 0 and Entry arrays at 1
		/// and 2.
		/// </summary>
		private static List<object[]> list = new List<object[]>();
		/// <summary>
		/// Binds a check method to its argument array so it can be evaluated later with no input.
		/// </summary>
		private class Entry
		{
			private readonly Util.CheckerDelegateParams func;
			private readonly object[] p;
			public Entry(Util.CheckerDelegateParams _func, object[] _p)
			{
				func = _func;
				p = _p;
			}
			public bool Execute()
			{
				return func.Invoke(p);
			}
		}

		private static Entry Ent( Util.CheckerDelegateParams _func, params object[] _params)
		{
			return new Entry(_func, _params);
		}
		/// <summary>
		/// The Entry[] is passed on as object[] through array covariance; Check casts it back.
		/// </summary>
		private static object[] Wrap(params Entry[] _params)
		{
			return _params;
		}

		public static void Init()
		{
			list.Clear();
			// Scene 1 triggers while no stage is cleared and ends once stage 1 is cleared.
			Add( 1,
				Wrap(
					Ent(CheckClearStage, 0)
				),
				Wrap(
					Ent(CheckClearStage, 1)
				)
			);
			// Scene 2 triggers when stage 1 is cleared and the stage achievement option is 1 or
			// less, and ends once that option exceeds 1.
			Add( 2,
				Wrap(
					Ent(CheckClearStage, 1),
					Ent(CheckCompleteStageAchievement, 1, 1)
				),
				Wrap(
					Ent(CheckCompleteStageAchievement, 1)
				)
			);
			// Scene 3 triggers once the stage achievement option exceeds 1 while servant 4 has
			// rarity 1 or less, and ends at rarity 2 or more.
			Add( 3,
				Wrap(
					Ent(CheckCompleteStageAchievement, 1),
					Ent(CheckCharacterRarity, 4, 1, 0)
				),
				Wrap(
					Ent(CheckCharacterRarity, 4, 2, 1)
				)
			);
			// Scene 4 needs the team-level achievement option above 5 and servant 5009 not owned,
			// and ends once it is owned; scene 5 then checks that servant's grade.
			Add( 4,
				Wrap(
					Ent(CheckCompleteTeamLevelAchievement, 5),
					Ent(HasCharacter, 5009, 1)
				),
				Wrap(
					Ent(HasCharacter, 5009, 0)
				)
			);
			Add( 5,
				Wrap(
					Ent(CheckCompleteTeamLevelAchievement, 5),
					Ent(HasCharacter, 5009, 0),
					Ent(CheckCharacterGrade, 5009, 1, 0)
				),
				Wrap(
					Ent(CheckCharacterGrade, 5009, 2, 1)
				)
			);
			// Gear scenes pass servant 4, slot 0, a target and an operator: scene 6 triggers at
			// gear level 4 or less and ends at 5 or more.
			Add( 6,
				Wrap(
					Ent(CheckCompleteTeamLevelAchievement, 7),
					Ent(CheckNormalGearLevel, 4, 0, 4, 0)
				),
				Wrap(
					Ent(CheckNormalGearLevel, 4, 0, 5, 1)
				)
			);
			Add( 7,
				Wrap(
					Ent(CheckCompleteTeamLevelAchievement, 15),
					Ent(CheckSuperGearGradeUp, 4, 0, 0, 0)
				),
				Wrap(
					Ent(CheckSuperGearGradeUp, 4, 0, 1, 1)
				)
			);
			Add( 8,
				Wrap(
					Ent(CheckCompleteTeamLevelAchievement, 40),
					Ent(CheckHeroGearGradeUp, 4, 0, 0, 0)
				),
				Wrap(
					Ent(CheckHeroGearGradeUp, 4, 0, 1, 1)
				)
			);
		}

		public static int Do()
		{
			List<object[]> removeEntity = new List<object[]>();
			foreach(object[] item in list)
			{
				// Removal is deferred until after the loop because a List cannot change while it
				// is being enumerated.
				if(CheckEnd(item))
				{
					removeEntity.Add(item);
				}
			}
			foreach(object[] item in removeEntity)
			{
				list.Remove(item);
			}
			// The first match wins, so rows added earlier take priority.
			foreach(object[] item in list)
			{
				if(CheckTrigger(item))
				{
					return (int)item[0];
				}
			}

			return 0;
		}

		private static void Add(int _sceneID, object[] _trigger, object[] _end)
		{
			list.Add(new object[]{_sceneID, _trigger, _end});
		}
		private static bool CheckTrigger(object[] _datas)
		{
			// 이게 트리거
			return Check(_datas, 1);
		}
		private static bool CheckEnd(object[] _datas)
		{
			return Check(_datas, 2);
		}

		private static bool Check(object[] _datas, int _index)
		{
			// Every entry must hold; an empty array would count as met.
			Entry[] lst = _datas[_index] as Entry[];
			foreach(Entry ent in lst)
			{
				if(!ent.Execute())
				{
					return false;
				}
			}
			return true;
		}

		private static bool CheckClearStage(params object[] _params)
		{
			// Arguments arrive boxed, and each must be an int or the cast throws.
			int check = (int)_params[0];
			// A stage ID below 1 means that nothing is cleared yet.
			if(check < 1)
			{
				return (References._GamerData.StageData.ClearStages.Count == 0)? true : false;
			}

			foreach(Stage.Clear item in References._GamerData.StageData.ClearStages)
			{
				if(item.StageID == check)
				{
					return true;
				}
			}

			return false;
		}

		private static bool CheckCompleteStageAchievement(params object[] _params)
		{
			AData data = Torvaria.AchievementTable.GetStageAchievementTableData();
			int Stage = data.GetValueInt(Torvaria.AchievementTableKey.achievement_option);
			bool result = true;
			if(_params.Length > 1 && (int)_params[1] > 0)
			{
				result = false;
			}

			// True when the given value is below the option; a positive second argument flips it,
			// so (1, 1) holds while the option is 1 or less.
			return ((int)_params[0] < Stage)? result : !result;
		}
		private static bool CheckCharacterLevel(params object[] _params)
		{
			Servant servant = References._GamerData.GetServantByTableID((int)_params[0]);
			if(servant == null) return false;
			if((int)_params[2] == 0)
			{
				if(servant.level <= (int)_params[1])
				{
					return true;
				}
			}
			else
			{
				if(servant.level >= (int)_params[1])
				{
					return true;
				}
			}
			return false;
		}
		private static bool CheckCharacterRarity(params object[] _params)
		{
			Servant servant = References._GamerData.GetServantByTableID((int)_params[0]);
			if(servant == null) return false;
			// A third argument of 0 tests for rarity at most the value, and any other value tests
			// for at least it; a missing servant fails either way.
			if((int)_params[2] == 0)
			{
				if(servant.rarityId <= (int)_params[1])
				{
					return true;
				}
			}
			else
			{
				if(servant.rarityId >= (int)_params[1])
				{
					return true;
				}
			}
			return false;
		}
		private static bool CheckCharacterGrade(params object[] _params)
		{
			Servant servant = References._GamerData.GetServantByTableID((int)_params[0]);
			if(servant == null) return false;
			// Same operator rule as the rarity check, applied to grade.
			if((int)_params[2] == 0)
			{
				if(servant.grade <= (int)_params[1])
				{
					return true;
				}
			}
			else
			{
				if(servant.grade >= (int)_params[1])
				{
					return true;
				}
			}
			return false;
		}

		private static bool HasCharacter(params object[] _params)
		{
			Servant servant = References._GamerData.GetServantByTableID((int)_params[0]);
			bool result = true;
			// A second argument of 0 requires the servant to be owned; a positive one requires it
			// not to be.
			if((int)_params[1] > 0)
			{
				result = false;
			}
			return (servant != null)? result : !result;
		}

		private static bool CheckTeamLevel(params object[] _params)
		{
			if((int)_params[1] > 0)
			{
				if((int)_params[0] <= References._GamerData.teamLevel)
				{
					return true;
				}
			}
			else
			{
				if((int)_params[0] >= References._GamerData.teamLevel)
				{
					return true;
				}
			}
			return false;
		}

		private static bool CheckCompleteTeamLevelAchievement(params object[] _params)
		{
			AData data = Torvaria.AchievementTable.GetTeamLevelAchievementTableData();
			// With no table row the check fails, even when the flip flag is set.
			if(data == null) return false;
			bool result = true;
			if(_params.Length > 1 && (int)_params[1] > 0)
			{
				result = false;
			}

			// True when the option exceeds the given level; a positive second argument flips the
			// result.
			return (data.GetValueInt(Torvaria.AchievementTableKey.achievement_option) > (int)_params[0])? result : !result;
		}

		private static bool _CheckValue(int _check, int _value, int _op)
		{
			// An _op above 0 means "at least", so _CheckValue(5, 5, 1) is true; an _op of 0 tests
			// "at most".
			if(_op > 0)
			{
				if(_value <= _check)
				{
					return true;
				}
			}
			else
			{
				if(_value >= _check)
				{
					return true;
				}
			}
			return false;
		}

		private static bool CheckNormalGearLevel(params object[] _params)
		{
			Servant servant = References._GamerData.GetServantByTableID((int)_params[0]);
			if(servant == null) return false;
			// Arguments: servant table ID, gear slot index, target value, operator.
			return _CheckValue(servant.servantGear[(int)_params[1]].level, (int)_params[2], (int)_params[3]);
		}
		private static bool CheckNormalGearMaxLevel(params object[] _params)
		{
			Servant servant = References._GamerData.GetServantByTableID((int)_params[0]);
			if(servant == null) return false;
			return _CheckValue(servant.servantGear[(int)_params[1]].maxLevel, (int)_params[2], (int)_params[3]);
		}
		private static bool CheckSuperGearGradeUp(params object[] _params)
		{
			Servant servant = References._GamerData.GetServantByTableID((int)_params[0]);
			if(servant == null) return false;
			return _CheckValue(servant.servantSuperGear[(int)_params[1]].grade, (int)_params[2], (int)_params[3]);
		}
		private static bool CheckHeroGearGradeUp(params object[] _params)
		{
			Servant servant = References._GamerData.GetServantByTableID((int)_params[0]);
			if(servant == null) return false;
			AData table = servant.GetCharacterTableData ();
			// Only characters whose character_type is 0 pass the hero gear check.
			if(table.GetValueInt(Torvaria.CharacterTableKey.character_type) != 0) return false;
			return _CheckValue(servant.heroGear[(int)_params[1]].grade, (int)_params[2], (int)_params[3]);
		}
	}
}
