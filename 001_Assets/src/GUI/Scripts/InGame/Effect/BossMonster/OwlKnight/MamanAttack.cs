/*
 * A tick-damage component that takes its skill row from the attached agent's currently playing
 * data and, on start, points the agent's CustomTarget, if present, at this object.
 */
using static Fensanix.ANewGDR;
using Fensanix.Action;
using UnityEngine;
namespace Torvaria
{
	public class MamanAttack : TickDamageOnEnable
	{
		protected override AData GetSkillTableData()
		{
			return base.GetComponent<ActionAgentContainer>().Agent.PlayingData;
		}
		protected override void OnStart()
		{
			AActionAgent agent = base.GetComponent<ActionAgentContainer>().Agent;
			CustomTarget component = agent.GetComponent<CustomTarget>();
			if (component != null)
			{
				component.target = base.gameObject;
			}
		}
	}
}
