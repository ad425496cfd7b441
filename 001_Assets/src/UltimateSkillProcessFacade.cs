/*
 * Static entry point that routes an ultimate-skill start to one shared terrain-based or
 * object-based processor, chosen by the caster's table data. Contains, Cancel and ReleaseFXs are
 * fanned out to both processors.
 */
using System;
using System.Linq;
using Fensanix;
using UnityEngine;
using Lean;

namespace Torvaria
{
	public static class UltimateSkillProcessFacade
	{
		private static TerrainBasedUltimateSkillProcessor terrainBased = new TerrainBasedUltimateSkillProcessor();
		private static ObjectBasedUltimateSkillProcessor objectBased = new ObjectBasedUltimateSkillProcessor();

		/// <summary>
		/// Holds the same two instances, so the broadcast methods reach whichever one handled
		/// Start.
		/// </summary>
		private static AUltimateSkillProcessor[] processes = new AUltimateSkillProcessor[]
		{
			terrainBased,
			objectBased,
		};

		public static void Start(params object[] _params)
		{
			// _params[0] must be the casting ActionAgent, and the whole array is passed on
			// unchanged. Skill types other than these two start nothing.
			UltimateSkillType ust = CharacterTable.GetUltimateSkillType((_params[0] as ActionAgent).TableData);
			if(ust == UltimateSkillType.TerrainTarget)
			{
				terrainBased.Start(_params);
			}
			else if(ust == UltimateSkillType.ObjectTarget)
			{
				objectBased.Start(_params);
			}
		}

		public static bool Contains(ActionAgent _agent)
		{
			foreach(AUltimateSkillProcessor aus in processes)
			{
				if(aus.Contains(_agent))
				{
					return true;
				}
			}
			return false;
		}

		public static void Cancel()
		{
			foreach(AUltimateSkillProcessor aus in processes)
			{
				aus.SetCancel();
			}
		}

		public static void ReleaseFXs()
		{
			foreach(AUltimateSkillProcessor aus in processes)
			{
				aus.RemoveTargetFXs();
			}
		}
	}
}
