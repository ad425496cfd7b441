/*
 * Each frame computes rate = 1 - InfoAgent._Time/duration and calls the signals of every entry
 * whose key lies in [rate, prevRate), that is, each threshold the rate passed since the last
 * check.
 */
using UnityEngine;
using System.Collections;

namespace Torvaria{
	public class TimeEventController : AEventController {
		
		private float duration = 0f;
		private float prevRate = 1f;
	
		public override void StartEventController(params object[] _params){
			// _params[0] must be a boxed float, since a boxed int fails this unboxing cast.
			duration = (float)_params[0];
			// Stopping first keeps a restart from running two loops.
			StopCoroutine("CoroutineUpdate");
			StartCoroutine("CoroutineUpdate");
			
		}
		public override void EndEventController(){
			StopCoroutine("CoroutineUpdate");
		}
		
		
		IEnumerator CoroutineUpdate(){
			while(true){
				yield return null;
				CheckEvents();
			}	
		}
		
		public int CheckEvents(){
			//체크만..함.
			float rate = 1f - InfoAgent._Time/duration;


			int callCount = 0;
			foreach( var se in signalOnEvent ){
				// For example, with prevRate 0.52 and rate 0.48, key 0.5 fires, while keys 0.52
				// and 0.4 do not.
				if( se.key < rate ) continue;
				if( se.key >= prevRate ) continue;
				se.signals.Call();
				++callCount;
			}
			
			// Storing the rate makes each threshold fire once as it is crossed, not on every frame
			// afterwards.
			prevRate = rate;
			return callCount;
		}
	}	
}
