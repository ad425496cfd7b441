/*
 * Plays the reverse tweens each time it is enabled, then deactivates the object once they end.
 */
using UnityEngine;

namespace NGUI{
	public class PlayReverseOnEnable : PlayReverseOnSignal {
		void OnEnable(){
			OnSignal();	
		}
		
		protected override void OnEnd() {
			gameObject.SetActive( false );
		}
	}
	
	
}
