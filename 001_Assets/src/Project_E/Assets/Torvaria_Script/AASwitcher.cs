/*
 * Hides a set of objects when the agent on this object dies, and shows them again on the first HP
 * change after death whose delta is zero or positive. Init must supply the list before Start
 * subscribes.
 */
using System.Collections;
using Fensanix;
using Fensanix.Action;
using UnityEngine;

namespace Torvaria
{
	public class AASwitcher : MonoBehaviour{
		ArrayList targets;
		bool death;
		
		public void Init(ArrayList _targets)
		{
			targets = _targets;
		}

		private void Start()
		{
			ActionAgent agent = ActionAgent.Get(gameObject);
			agent._Stat.eventOnDie += OnDied;
			agent._Stat.eventOnChangeHP += OnChangeHP;
		}
		
		private void OnDied(object[] _params)
		{
			foreach(GameObject t in targets)
			{
				t.SetActive(false);
			}
			death = true;
		}
		
		private void OnChangeHP(object[] _params)
		{
			if(!death)	return;
			
			float delta = (float)_params[2];
			if(delta < 0)	return;
			
			death = false;
			
			foreach(GameObject t in targets)
			{
				t.SetActive(true);
			}
		}
	}
}
