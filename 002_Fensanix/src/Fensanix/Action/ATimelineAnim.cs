/*
 * Stands in for a Unity animation by timing named clips itself, each with a length, a speed and
 * keyframe events. Playing a clip records the start time and schedules one coroutine per keyframe,
 * which sends the event name as a message to this GameObject. Progress is computed from elapsed
 * time. A per-name speed table scales both event timing and progress, and many IAnimation members
 * do nothing. Derived classes supply the clip list through AnimDatas.
 */
using UnityEngine;
using System.Collections;

namespace Fensanix
{
	namespace Action
	{
		public abstract class ATimelineAnim : MonoBehaviour, IAnimation
		{
			//Anim Classes
			[System.Serializable]
			public class AnimData
			{
				[System.Serializable]
				public class KeyFrameData
				{
					public float time;
					public string eventName;
					public string eventValue;
				}

				public float speed;
				public string animName;
				public float length;
				public KeyFrameData[] events;

				public AnimData() 
				{
					// Clip speed defaults to 1, so events fire at their authored times until it is
					// changed.
					speed = 1f;	//원 속도 설정
				}
			}

			protected abstract AnimData[] AnimDatas { get; }
			private float timeStamp;
			private AnimData curAnim = null;
			public string CurAnimName
			{
				get
				{
					if( curAnim != null )
						return curAnim.animName;
					else
						return "";
				}
			}

			/// <summary>
			/// Maps clip name to a speed multiplier; a missing entry means 1.
			/// </summary>
			private Hashtable animSpeed = new Hashtable();
			/// <summary>
			/// Only recorded; neither progress nor scheduled events read it.
			/// </summary>
			private bool pause = false;
			public bool IsPause()					{ return pause; }
			public bool Pause()
			{
				if( pause == true )
					return false;
				pause = true;
				return true;
			}
			public bool Resume()
			{
				if( pause == false )
					return false;
				pause = false;
				return true;
			}

			public void ResetGameObject( GameObject _new )	{}
			public void SetActive( bool _active )			{}
			public void SetTime( float _time )				{}
			
			public void SetDefaultWrapMode( WrapMode _wm )	{ }
			public void SetWrapMode( string _animName, WrapMode _wm ){ }
			public WrapMode GetCurAnimWrapMode()			{ return WrapMode.Default; }

			public bool Contains( string _animName )
			{
				foreach( AnimData anim in AnimDatas )
				{
					if( anim.animName == _animName )
						return true;
				}
				return false;
			}

			IEnumerator CoroutineTriggerEvent( float _delay, string _event, string _value )
			{
				// A zero delay sends the message in the same frame instead of waiting.
				if( _delay > 0.0f )
					yield return new WaitForSeconds( _delay );

				// With RequireReceiver, Unity logs an error when no component handles the event
				// name.
				this.SendMessage( _event, _value, SendMessageOptions.RequireReceiver );
			}

			private void SetEvents( AnimData _ad, float _speed )
			{		
				// Event times shrink with the combined speed. A keyframe at 0.5 seconds with clip
				// speed 1 and table speed 2 fires after 0.25 seconds.
				float scale = 1.0f / (_ad.speed * _speed);
				foreach( AnimData.KeyFrameData kf in _ad.events )
					StartCoroutine( CoroutineTriggerEvent( kf.time * scale, kf.eventName, kf.eventValue ) );
			}

			private void Play( AnimData _ad )
			{
				// Cancels events still pending from the previous clip, along with any other
				// coroutine running on this component.
				StopAllCoroutines();

				float animSpeedTable = 1.0f;
				if( animSpeed.Contains( _ad.animName ) == true )
					animSpeedTable = (float)animSpeed[ _ad.animName ];

				timeStamp = Time.time;
				curAnim = _ad;
				SetEvents( _ad, animSpeedTable );
			}

			private void PlayAnimData( string _animName )
			{
				// Requesting the current clip does nothing, so its events are not rescheduled. An
				// unknown name also leaves the current clip unchanged.
				if( curAnim != null && curAnim.animName == _animName )
					return;

				foreach( AnimData anim in AnimDatas )
				{
					if( anim.animName == _animName )
					{
						Play( anim );
						return;
					}
				}
			}

			public void Play( string _animName )
			{
				PlayAnimData( _animName );
			}

			public void CrossFade( string _animName )
			{
				PlayAnimData( _animName );
			}

			/// <summary>
			/// The fade time is ignored and the clip switches at once.
			/// </summary>
			public void CrossFade( string _animName, float _fadeTime )
			{
				PlayAnimData( _animName );
			}

			public float GetCurProgress()
			{
				if( curAnim == null )
					return 0.0f;

				float animSpeedTable = 1.0f;
				if( animSpeed.Contains( curAnim.animName ) == true )
					animSpeedTable = (float)animSpeed[ curAnim.animName ];

				// Elapsed time times both speeds, divided by length and capped at 1. A 2-second
				// clip at speed 1 reads 0.5 after 1 second and 1 after 3. The table speed is read
				// here, so changing it mid-clip rescales the whole elapsed time.
				return Mathf.Min( 1.0f, ( Time.time - timeStamp ) * curAnim.speed * animSpeedTable / curAnim.length );
			}

			public bool GetAnimState( string _animName )
			{
				foreach( AnimData anim in AnimDatas )
				{
					if( anim.animName == _animName )
						return true;
				}
				return false;
			}

			public bool SetAnimSpeed( string _animName, float _speed )
			{
				// Speed 1 is stored as the absence of an entry, since lookups default to 1.
				if( _speed == 1.0f )
				{
					if( animSpeed.Contains( _animName ) == true )
						animSpeed.Remove( _animName );
					return true;
				}

				if( animSpeed.Contains( _animName ) == true )
					animSpeed[ _animName ] = _speed;
				else
					animSpeed.Add( _animName, _speed );
				return true;
			}
			
			private AnimData GetAnimData( string _animName )
			{
				foreach( AnimData anim in AnimDatas )
				{
					if( _animName == anim.animName )
						return anim;
				}
				return null;
			}

			public bool SetAnimOrgSpeed( string _animName, float _speed )
			{
				AnimData ad = GetAnimData( _animName );
				if( ad == null )
					return false;

				// Writes into the shared AnimData, so the change lasts for later plays and also
				// affects a clip already running.
				ad.speed = _speed;
				return true;
			}

			public float GetCurAnimLength()
			{
				if( curAnim == null )
					return 0.0f;

				return curAnim.length;
			}

			public float GetAnimLength( string _animName )
			{
				AnimData ad = GetAnimData( _animName );
				if( ad == null )
					return 0.0f;

				return ad.length;
			}

			public void SetCullingType( AnimationCullingType _ct )			{}
		}
	}
}
