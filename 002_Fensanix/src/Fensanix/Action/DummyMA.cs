/*
 * A minimal moving-animation wrapper that only manages the idle clip. The constructor makes clips
 * clamp on their last frame and loops the idle clip. Activation plays idle when the agent's
 * animation has it, and idle or move changes are ignored.
 */
using System;

using UnityEngine;

namespace Fensanix
{
	namespace Action
	{
		public class DummyMA : IMovingAnimation
		{
			private IAnimation anim;

			public event Util.BaseDelegateParams eventOnSetActive;

			public bool Active { get { return active; } }
			private bool active = true;

			public DummyMA( AActionAgent _agent )
			{
				anim = _agent.animation;

				if( anim != null )
				{
					anim.SetDefaultWrapMode( WrapMode.ClampForever );
					string idle = AActionSemantics.Inst.GetIdleAnimName();
					if( anim.Contains( idle ) )
						anim.SetWrapMode( idle, WrapMode.Loop );
				}
			}

			/// <summary>
			/// 활성화됨
			/// </summary>
			protected virtual void OnSetActive()
			{
				if( anim == null )
					return;

				string idle = AActionSemantics.Inst.GetIdleAnimName();
				if( anim.Contains( idle ) == false )
					return;

				anim.Play( idle );
			}

			public void SetActive( bool _active )
			{
				// Idle plays before the flag changes.
				if( _active == true )
					OnSetActive();

				active = _active;
			}

			public void ChangeIdleAnimInfo( string _n, float _t )	{}
			public void ChangeMoveAnimInfo( string _n, float _t )	{}
			public void SetIdleFadeTime( float _time )				{}
			public void ResetState()								{}
		}
	}
}
