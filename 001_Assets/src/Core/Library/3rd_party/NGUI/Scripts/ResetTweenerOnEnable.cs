/*
 * Rewinds and replays a set of tweeners each time the object is enabled, unless skipFunc is set.
 * Stop rewinds and disables them instead.
 */
using UnityEngine;
//에너블될때마다ㅡㄴ..끝까지 실행포코 끝나는 Tweener들을 해당 상태로 하려면..

namespace NGUI{
	public class ResetTweenerOnEnable : MonoBehaviour {
		public UITweener[] tweeners;
		public bool skipFunc;
		public bool autoSearch = true ;
		
		void Awake(){
			// With autoSearch on, the inspector list is replaced by every tweener on this object
			// and its children.
			if(autoSearch)
				tweeners = GetComponentsInChildren<UITweener>();
		}
		
		public void Stop(){
			
			foreach( var tr in tweeners ) {
				tr.ResetToBeginning();
				tr.enabled = false;
			}
			
		}
		
		public void Go(){
		
			foreach( var tr in tweeners ) {
				tr.ResetToBeginning();
				tr.Play();
			}
		}
		
		void OnEnable(){
			if(skipFunc) return;
			Go();
		}
		
		
		
	}
}
