using UnityEngine;

//런타임 시간에 지정해준 객체의 함수로 임의의 데이터를 전달합니다.
//주의점.. UIEventTrigger가 달려있고 UIButton이 같이 달려 있을 때 UIEventTrigger가 위에 있어야 합니다.. 
namespace NGUI{
	[RequireComponent(typeof(UIEventTrigger), typeof(BoxCollider), typeof(UISprite))]
	abstract public class AUIEventTriggerParam : MonoBehaviour {
		
		public GameObject target;
		public string method;
		
		/// <summary>
		/// Passed as the single argument of the message sent on click.
		/// </summary>
		public abstract object Data{ get; }
		 
		void Awake(){
			UISprite sprite = GetComponent<UISprite>();
			// The collider takes the sprite's pixel size with zero depth.
			GetComponent<BoxCollider>().size = new Vector3(sprite.width,sprite.height,0f);
			GetComponent<UIEventTrigger>().onClick.Add( new EventDelegate( Call ) );
		}
		
		protected void Call(){
			// RequireReceiver logs an error when target has no method with this name.
			target.SendMessage( method, Data, SendMessageOptions.RequireReceiver );	
		}
	}
}
