/*
 * On a stage not yet cleared, activates every direct child and, for each trigger, activates its
 * targets after that trigger's delay. A cleared stage leaves everything as it is.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.Util;

namespace Torvaria
{
	public class ActivatorWhenFirstTime : MonoBehaviour {

		[System.Serializable]
		public class TriggerInfo
		{
			public float delay;
			public GameObject[] targets;
		}
		public TriggerInfo[] triggers;

		private void Start ()
		{
			// Without gamer data, the stage counts as not cleared.
			if(References._GamerData != null)
			{
				if(References._GamerData.StageData.IsClearStage(References._GamerData.selectStageID))
					return;
			}
			
			foreach(Transform each in transform)
			{
				each.gameObject.SetActive(true);
			}
			
			foreach(TriggerInfo each in triggers)
			{
				// The trigger is passed back as the callback's first argument.
				MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(each.delay, OnTrigger, each);
			}
		}
		
		private void OnTrigger(object[] _params)
		{
			TriggerInfo temp = _params[0] as TriggerInfo;
			
			foreach(GameObject each in temp.targets)
			{
				each.SetActive(true);
			}
		}
	}
}
