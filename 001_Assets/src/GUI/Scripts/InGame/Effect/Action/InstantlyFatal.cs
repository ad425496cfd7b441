/*
 * A trigger volume that instantly kills any action agent entering it; Do can also be called
 * directly. Do turns off the agent's collider and NavMeshAgent, lifts the Y position freeze so the
 * body can fall, marks the stat, plays the named animation if the agent has it, and for the player
 * character disables the follow camera.
 */
using Fensanix.Action;
using System;
using UnityEngine;
namespace Torvaria
{
	public class InstantlyFatal : MonoBehaviour
	{
		public string animName = string.Empty;
		private void Awake()
		{
			bool flag = true;
			Collider collider = base.collider;
			// The object needs a collider set as a trigger, or OnTriggerEnter never runs.
			Fensanix.Util.CheckCondition(collider != null && collider.isTrigger == flag);
		}
		private void OnTriggerEnter(Collider col)
		{
			AActionAgent aActionAgent = ActionAgent.Get(col.gameObject);
			if (aActionAgent == null)
			{
				return;
			}
			InstantlyFatal.Do(aActionAgent, this.animName);
		}
		public static void Do(AActionAgent _agent, string _animName)
		{
			Collider collider = _agent.collider;
			collider.enabled = false;
			NavMeshAgent component = _agent.GetComponent<NavMeshAgent>();
			component.enabled = false;
			Rigidbody component2 = _agent.GetComponent<Rigidbody>();
			component2.constraints &= ~RigidbodyConstraints.FreezePositionY;
			_agent._Stat.SetInstantlyFatal();
			if (_animName != string.Empty && _agent.animation.Contains(_animName))
			{
				_agent.animation.Play(_animName);
			}
			if (_agent.PC)
			{
				FollowTargetCamera ftc = References.Inst.ftc;
				if (ftc != null)
				{
					ftc.enabled = false;
				}
			}
		}
	}
}
