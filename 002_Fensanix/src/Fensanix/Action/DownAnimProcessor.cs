/*
 * Runs a knockdown sequence as a state machine driven by the agent's update event. Start plays the
 * start clip until its progress reaches 1, Down holds the down clip for the requested seconds, and
 * End plays the end clip and then raises eventOnComplete. When the agent lacks the down clip, no
 * update is registered. Instead, a delayed call after 0.7 seconds plus the down time resets the
 * state and raises the event.
 */
using System;

namespace Fensanix
{
	namespace Action
	{
		/// <summary>
		/// Down상태를 에니메이션 처리
		/// </summary>
		public class DownAnimProcessor : InstanceArchive.IInstace
		{
			private enum DownState
			{
				None		= -1,
				Start		= 0,
				Down		= 1,
				End			= 2,
			}

			private DownState downState = DownState.None;
			private IAnimation	anim			= null;
			private float		time			= 0.0f;
			private float		downTime		= 0.0f;
			private AActionAgent	agent			= null;
			private bool		noAnim			= false;

			public bool Active { get { return downState != DownState.None; } }
			public int CustomDownState { get; set; }

			public void Init( params object[] _params )
			{
				agent		= _params[ 0 ] as AActionAgent;

				anim		= agent.animation;

				// Only the presence of the down clip decides this; the start and end clips are not
				// checked.
				noAnim		= anim.Contains( AActionSemantics.Inst.GetDownAnimName() ) == false;
				if( noAnim == false )
					agent.MBEvents.AddEvent( MonoBehaviourEvents.UpdateEvent, OnUpdate );
			}

			public event Util.BaseDelegate eventOnComplete;

			/// <summary>
			/// 다운
			/// </summary>
			public void SetDown( float _time )
			{
				if( noAnim == false )
				{
					anim.CrossFade( AActionSemantics.Inst.GetDownStartAnimName() );
					downTime = _time;
				}
				else
				{
					// This callback still runs and raises eventOnComplete even if Stop is called
					// in the meantime.
					MonoBehaviourFunctions.Inst.CallFuncAfterSeconds( 0.7f + _time, delegate( object[] _params ) 
					{ 
						Stop(); 
						if( eventOnComplete != null )
							eventOnComplete();
					}, null );
				}

				// Set in both paths, so Active reads true until the sequence or the delayed call
				// ends it.
				downState = DownState.Start;
			}

			/// <summary>
			/// 다운 정지
			/// </summary>
			public void Stop()
			{
				downState = DownState.None;
			}

			/// <summary>
			/// downState와 에니메이션을 설정한다
			/// </summary>
			private void SetState( DownState _state, string _anim )
			{
				// The state advances even when the agent is not actable, which keeps the timing
				// while skipping clips. An empty name also skips playing.
				if( agent.IsActable() == true && _anim != "" )
					anim.Play( _anim );
				downState = _state;
			}

			/// <summary>
			/// down상태에서 끝났는지 체크
			/// </summary>
			private bool UpdateDownState( string _next, DownState _nextState )
			{
				if( anim.GetCurProgress() < 1.0f )
					return false;

				SetState( _nextState, _next );
				return true;
			}

			/// <summary>
			/// downStart 업데이트
			/// </summary>
			private void UpdateDownStart()
			{
				if( UpdateDownState( AActionSemantics.Inst.GetDownAnimName(), DownState.Down ) == false )
					return;

				// The hold countdown starts only once the start clip finishes; with SetDown(2),
				// the down clip holds for 2 seconds after that.
				time = downTime;
			}

			private void UpdateDown()
			{
				time -= UnityEngine.Time.deltaTime;

				if( time > 0.0f )
					return;

				SetState( DownState.End, AActionSemantics.Inst.GetDownEndAnimName() );
			}

			private void UpdateDownEnd()
			{
				// The empty name ends the sequence without playing another clip.
				if( UpdateDownState( "", DownState.None ) == false )
					return;

				if( eventOnComplete != null )
					eventOnComplete();
			}

			private void OnUpdate( object[] _params )
			{
				if( Active == false )
					return;

				switch( downState )
				{
					case DownState.Start	:	UpdateDownStart(); break;
					case DownState.Down		:	UpdateDown(); break;
					case DownState.End		:	UpdateDownEnd(); break;

					default					:	throw new Exception();
				}
			}
		}
	}
}
