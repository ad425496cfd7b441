using UnityEngine;

namespace NGUI{
	//리스트의또는 유아이 아이템의 클릭등의 이벤트를 처리합니다.
	//주의.. 이벤트 트리거가 위에 있어야..
	[RequireComponent(typeof(BoxCollider), typeof(UIEventTrigger))]
	public class EventTriggerEX : MonoBehaviour {
		public bool manualCol;
		void Awake(){
			// manualCol keeps the inspector collider size.
			if(manualCol) return;
			// Needs a UIWidget on this object.
			UIWidget ui = GetComponent<UIWidget>();
			float x = ui.width;
			float y = ui.height;
			
			BoxCollider box = GetComponent<BoxCollider>();
			box.size = new Vector3( x, y, 1f ) ;
		}
		
	}
}
