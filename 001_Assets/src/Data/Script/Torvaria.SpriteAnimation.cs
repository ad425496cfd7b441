/*
 * Cycles a UISprite through numbered frames baseSpriteName01 to num at speed frames per second.
 * Each frame shifts the sprite by offset from its original local position; NextSprite instead
 * steps one frame per call.
 */
using UnityEngine;

namespace Torvaria{
	//스프라이트 이미지들을 지정한 속도로 재생합니다..
	[RequireComponent(typeof(UISprite))]
	public class SpriteAnimation : MonoBehaviour {
		public string baseSpriteName;
		public int num;
		public float speed = 1f;
		
		public Vector3 offset;
		private Vector3 orgPos = Vector3.zero;
		void Awake(){
			orgPos = transform.localPosition;
		}
		
		private UISprite sprite;
		private float time = 0f;
		void OnEnable(){
			time = 0f;
			indexSprite = 0;
			
			
			sprite = GetComponent<UISprite>();
			
		}
		
		public void UpdateSprite(){
			time += Time.deltaTime * speed;
			// The cast applies before the modulo; for example, time 5.7 with num 4 gives 5%4+1 =
			// 2, frame "02". A num of 0 throws DivideByZeroException.
			int count = (int)time%num+1;

			transform.localPosition = orgPos + offset*(count-1f );
			sprite.spriteName = baseSpriteName + count.ToString("00");
			
		}
		private int indexSprite;
		public void NextSprite(){
			indexSprite++;
			int count = indexSprite%num+1;

			transform.localPosition = orgPos + offset*(count-1f );
			sprite.spriteName = baseSpriteName + count.ToString("00");
		}
		
		void Update(){
			UpdateSprite();
		}
		
		
	}

}
