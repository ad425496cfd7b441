/*
 * Turns press-and-release input from a UserInputProcessor into horizontal swipe events.
 * OnInputDown stores the start point, and OnInputUp notifies every OnGesture handler once the
 * horizontal travel reaches sensitivity. Awake finds the processor and subscribes; OnDestroy
 * unsubscribes.
 */
using UnityEngine;

namespace Fensanix
{
	[AddComponentMenu("Fensanix/Input/GestureProcessor")]
	public class GestureProcessor : UserInputProcessor.MonoBehaviourListener
	{
		public enum GestureType {
			Swipe,
		}

		public UserInputProcessor userInputProcessor;

		public float sensitivity = 25f;
		
		public delegate void OnGesture ( GestureType _type, Vector3 _start, Vector3 _end );
		event OnGesture eventOnGestures;

		public void AddListener( OnGesture _delegate )
		{
			eventOnGestures += _delegate;
		}
		
		public void RemoveListener( OnGesture _delegate )
		{
			eventOnGestures -= _delegate;
		}

		void Awake()
		{
			Util.CheckComponent<UserInputProcessor>(this, ref userInputProcessor);
			userInputProcessor.AddListener(this);
		}

		void OnDestroy()
		{
			userInputProcessor.RemoveListener( this );
		}

		Vector3 startPos;
		public override void OnInputDown (Vector3 _point)
		{
			startPos = _point;
		}

		public override void OnInputDrag (Vector3 _point)
		{
		}

		public override void OnInputUp (Vector3 _point)
		{
			// Only x is compared, so with sensitivity 25 a release 30 pixels to the left counts as
			// a swipe, but a vertical drag never does.
			if( Mathf.Abs(_point.x - startPos.x) < sensitivity ) return;
			if( eventOnGestures != null ) {
				eventOnGestures( GestureType.Swipe, startPos, _point );
			}
		}
	}
}
