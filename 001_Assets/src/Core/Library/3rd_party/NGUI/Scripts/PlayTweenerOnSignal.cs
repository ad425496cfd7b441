/*
 * Enables every UITweener on this object when signalled and, after the longest of their durations,
 * calls signalOnEnd. Enabling the object rewinds those tweeners to their start.
 */
using UnityEngine;
using System.Collections;

namespace NGUI{
	public class PlayTweenerOnSignal : MonoBehaviour {
		
		public Torvaria.FCHelperEX signalOnEnd;
		public void OnSignal(){
			// With no tweeners found, the delay stays at float.MinValue.
			float maxDuration = float.MinValue;
			var children = GetComponents<UITweener>();
			foreach( var tr in children ) {
				tr.enabled= true;
				if( maxDuration < tr.duration ) maxDuration = tr.duration;
			}
			StartCoroutine( CoroutineOnEnd( maxDuration ) );
		}
		
		void OnEnable(){
			
			UITweener[] tweeners = GetComponents<UITweener>();
			foreach( var tr in tweeners ) tr.ResetToBeginning();
		}
		
		IEnumerator CoroutineOnEnd( float _delay ){
			yield return new WaitForSeconds( _delay );
			signalOnEnd.Call();
		}
		
	}
}
