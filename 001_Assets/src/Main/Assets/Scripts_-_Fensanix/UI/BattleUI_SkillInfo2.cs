/*
 * Keeps a scrolling log of skill uses: each new entry, from Show or from a NewBattleInputSystem
 * command, first pushes every item's text one slot down and then writes into items[0].
 */
using Fensanix;
using static Fensanix.Util;

using UnityEngine;

namespace Torvaria
{
	public class BattleUI_SkillInfo2 : MonoBehaviour
	{
		public BattleUI_SkillInfo2Item[] items;

		private void GoUp()
		{
			// Runs from the end so each item copies its neighbour before that neighbour is
			// overwritten; with three items, 1 goes to 2, then 0 goes to 1, and the old last text
			// is dropped.
			for (int i = items.Length - 1; i > 0; i--)
			{
				items[i].Reset(items[i - 1]);
			}
		}

		public void Show(
			ActionAgent _target)
		{
			GoUp();
			items[0].Show(_target);
		}

		private void OnSetCommand(
			params object[]	_params)
		{
			var eid			= (int)_params[0];
			var agent		= _params[2] as ActionAgent;
			
			GoUp();
			items[0].ShowCommand(eid, agent);
		}

		private void Start()
		{
			NewBattleInputSystem.Inst.eventOnSetCommand		-= OnSetCommand;
			NewBattleInputSystem.Inst.eventOnSetCommand		+= OnSetCommand;
		}
	}
}
