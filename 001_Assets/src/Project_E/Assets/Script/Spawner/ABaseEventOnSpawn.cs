/*
 * Hooks a spawner's spawn event so that a subclass can claim a freshly spawned agent. When OnEvent
 * returns true, the agent's motor, AI, moving animation and collider are switched off until
 * EndEvent turns them back on and fires signalOnEnd. Once the event has ended, later spawns are
 * ignored.
 */
using Fensanix;
using Fensanix.Action;
using UnityEngine;

namespace Torvaria
{
	public abstract class ABaseEventOnSpawn : MonoBehaviour {
		public ASpawnerInterface spawner;
		public FCHelperEX signalOnEnd;
		public bool disableCollider;

		bool end;
		
		abstract protected GameObject GetTarget();
		abstract protected bool OnEvent(ActionAgent _target);

		private void Awake()
		{
			// Falls back to a spawner on the same object when none is assigned.
			if(spawner == null)
				spawner = GetComponent<ASpawnerInterface>();
			
			spawner.eventOnSpawn += OnSpawn;
		}
		
		private void OnSpawn(params object[] _params)
		{
			if(end)	return;
			// The spawner passes the new ActionAgent as the first argument.
			ActionAgent target = _params[0] as ActionAgent;
			if(OnEvent(target))
			{
				DisableComp(target.gameObject);
			}
		}
		
		private void DisableComp(GameObject _go)
		{
			ActionAgent agent = ActionAgent.Get(_go);
			agent.Motor.SetActive(false);
			
			AIController ai = _go.GetComponent<AIController>();
			if(ai != null)
			{
				ai.SetEnabled(false);
			}
			
			agent.GetAC().EnableMovingAnimation(false);
			
			if(_go.collider != null)
			{
				_go.collider.enabled = false;
			}
		}
		
		/// <summary>
		/// With no current target there is nothing to restore, so it only marks the event as ended.
		/// </summary>
		public void ForceEnd()
		{
			GameObject t = GetTarget();
			
			if(t == null)
			{
				end = true;
			}else{
				EndEvent(t);
			}
		}
		
		protected void EndEvent(GameObject _go)
		{
			AActionAgent agent = ActionAgent.Get(_go);
			
			// The collider stays off when disableCollider is set.
			if(_go.collider != null && !disableCollider)
			{
				_go.collider.enabled = true;
			}
			
			EnableMotor(agent);
			
			AIController ai = _go.GetComponent<AIController>();
			if(ai != null)
			{
				ai.SetEnabled(true);
			}
			
			ActionAgent.Get(_go).GetAC().EnableMovingAnimation(true);
			
			signalOnEnd.Call();
			
			end = true;
		}
		
		protected virtual void EnableMotor(AActionAgent _agent)
		{
			_agent.Motor.SetActive(true);
		}
	}
}
