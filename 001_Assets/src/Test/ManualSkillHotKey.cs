/*
 * Treats each hot key's semantic string as a skill table ID and plays that skill through the
 * player's action agent.
 */
using UnityEngine;
using Torvaria;
using static Fensanix.ANewGDR;

namespace Test
{
	public class ManualSkillHotKey : AHotKeyController
	{
		public PlayerController playerController;
		
		protected override void OnKeyDown(string _semantic)
		{
			// Convert.ToInt32 throws on a non-numeric semantic.
			OnSkill(System.Convert.ToInt32(_semantic));
		}

		private void OnSkill(int _skillID)
		{
			AData	td	= GameDataRepository.Inst.GetSkillTableData(_skillID);
			
			ActionAgent.Get(playerController.PlayerGameObject).GetAC().Play(td);
		}
	}
}
