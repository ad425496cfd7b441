using UnityEngine;
using System.Collections;

//tweener를 재생하고, 끝나면서.. toggle을 하면서.. 반대로 재생되기를 실현
//모달창..작은창이 다시 닫히는 tweener를 구현. .안에서 쓰가아..

namespace NGUI{
	public class PlayReverseOnSignal : MonoBehaviour {
		public UITweener[] tweeners;
		public GameObject[] activeOnStart;
		public GameObject[] activeOnEnd;
		public GameObject[] inactiveOnEnd;
		
		//toggle를 하기때문에.. 창의끄는건..UITweener를 쓰지 않는다.
		//그래서.. SetActive를 명시한것
		public void OnSignal(){
			
			// The wait is the longest tweener duration; an empty array gives no wait.
			float duration = 0f;
			foreach( var tr in tweeners ){
				if( duration<tr.duration ) duration = tr.duration;
				// Plays each tweener backwards from where it stands.
				tr.Play(false);	//toggle을 하면서 반전
			}
			StartCoroutine( CoroutineOnEnd( duration ));
		}
		protected virtual void OnEnd(){
			
		}
		/// <summary>
		/// activeOnStart objects are shown at once; the other lists change only after the wait.
		/// </summary>
		IEnumerator CoroutineOnEnd( float _delay ){
			foreach( var go in activeOnStart) go.SetActive(true);
			yield return new WaitForSeconds(_delay);
			
			foreach( var go in inactiveOnEnd ) go.SetActive(false);
			foreach( var go in activeOnEnd ) go.SetActive(true);
			
			OnEnd();
			
			// Toggle flips each tweener's direction once the end actions have run.
			foreach( var tr in tweeners ){
				tr.Toggle();
			}
		}
		
		//around mode change, stop all coroutine
		void OnLevelWasLoaded( int _level ){
			// Stops the pending end step so it never runs in a newly loaded scene.
			StopAllCoroutines();	
		}
	}
}
