using UnityEngine;
using Fensanix.Action;

namespace Torvaria
{
/// <summary>
/// This component redirect an ActionAgent component from
/// its original container to this new one.
/// It will make the original ActionAgent's gameObject property
/// point to this GameObject when this component is enabled.
/// </summary>
public class VirtualActionAgentContainer : ActionAgentContainer
{
	public ActionAgentContainer actionAgentContainer;

	public override AActionAgent Agent
	{
		get
		{
			return actionAgentContainer.Agent;
		}
	}

	private void OnEnable()
	{
		// compGO keeps the agent's own GameObject; it is saved only the first time, so re-enabling
		// never overwrites it with this object.
		if(actionAgentContainer.Agent.compGO == null)
		{
			actionAgentContainer.Agent.compGO = actionAgentContainer.Agent.gameObject;
		}
		actionAgentContainer.Agent.gameObject = this.gameObject;
	}

	private void OnDisable()
	{
		// Without References there is no player to clean up.
		if(References.Inst == null)
		{
			return;
		}
		ActionAgent altagent = ActionAgent.Get(References.Inst.pc.PlayerGameObject);
		// Clears the player's target, and the AI's prior object if it is this agent, so neither
		// keeps pointing at the redirected agent.
		altagent.Target = null;
		AIController aic = altagent.GetComponent<AIController>();
		if(aic.PriorObject == Agent)
		{
			aic.PriorObject = null;
		}
	}
}
}
