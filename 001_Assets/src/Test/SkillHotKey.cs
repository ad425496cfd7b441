/*
 * Maps hot key semantics to skill slots by array position and forces that skill on the selected
 * unit's AIController.
 */
using UnityEngine;
using Torvaria;

namespace Test
{
	public class SkillHotKey : AHotKeyController
	{
		public string[]	skillSemantics;
		
		protected override void OnKeyDown(string _semantic)
		{
			// Every matching entry fires, so a duplicated semantic forces its skills more than
			// once.
			for (int i = 0; i < skillSemantics.Length; ++i)
			{
				if (skillSemantics[i] == _semantic)
					OnSkill(i);
			}
		}
		
		private void OnSkill(int _index)
		{
			AIController	aic	= NewBattleInputSystem.Selected.GetComponent<AIController>();
			
			// Index 0 forces the ultimate; other indices go to ForceActiveSkill.
			if (_index == 0)
			{
				aic.ForceUltimateSkill();
			}
			else
			{
				aic.ForceActiveSkill(NewBattleInputSystem.Selected, _index);
			}
		}
	}
}
