/*
 * Provides do-nothing motor and animation implementations for agents that have neither. The motor
 * reports itself valid, active and fixed while ignoring every command, and the animation reports
 * no clips.
 */
using System;

using UnityEngine;

namespace Fensanix
{
	namespace Action
	{
		public class DummyActionMotor : IActionMotor
		{
			public event Util.BaseDelegateParams eventOnSetDestination;

			//이동속도
			public void ResetOrgSpeed( float _speed )	{ }
			public float OrgSpeed						{ get { return 0.0f; } }

			//커스텀 구조
			public bool IsValid()						{ return true; }

			public bool IsActive()						{ return true; }
			public void SetActive( bool _active )		{ }

			public bool IsDisabled()					{ return false; }
			public bool SetDisabled( bool _disabled )	{ return false; }

			//목적지 이동명령
			public bool SetDestination( Vector3 _dest )	{ return true; }

			//이동 정지 명령
			public void Stop()							{ }

			/// <summary>
			/// Reporting fixed makes AI4UsableRange.TryNewAction hand actions straight to its event
			/// instead of moving.
			/// </summary>
			public bool IsFixed()							{ return true; }
			public void SetFixed( bool _fixed )				{ }

			//현재 목적지
			public Vector3 CurDestination				{ get { return Vector3.zero; } }

			//현재 속도
			public Vector3 Velocity						{ get { return Vector3.zero; } }

			//속력 설정
			public void SetSpeed( float _speed )		{}

			//이동을 일시 정지한다
			public void Pause()							{}

			//이동을 다시 시작한다
			public void Resume()						{}
		}

		class DummyAnimation : IAnimation
		{
			public string CurAnimName { get { return ""; } }
			public bool IsPause()								{ return false; }
			public bool Pause()									{ return false; }
			public bool Resume()								{ return false; }
			public void ResetGameObject( GameObject _new )		{}
			public void SetActive( bool _active )				{}
			public void SetTime( float _time )					{}
			
			public void SetDefaultWrapMode( WrapMode _wm )		{ }
			public void SetWrapMode( string _animName, WrapMode _wm ){ }
			public WrapMode GetCurAnimWrapMode()				{ return WrapMode.Default; }
			/// <summary>
			/// With no clips reported, DownAnimProcessor takes its timed path and DummyMA skips
			/// idle setup.
			/// </summary>
			public bool Contains( string _animName )			{ return false; }
			public void Play( string _animName )				{}
			public void CrossFade( string _animName )			{}
			public void CrossFade( string _animName, float _fadeTime ){}
			/// <summary>
			/// Progress is always 0, so a caller waiting for it to reach 1 would never advance.
			/// </summary>
			public float GetCurProgress()						{ return 0.0f; }
			public bool GetAnimState( string _animName )		{ return false; }
			public bool SetAnimSpeed( string _animName, float _speed ){ return false; }
			public bool SetAnimOrgSpeed( string _animName, float _speed ){ return false; }
			public float GetCurAnimLength()						{ return 0.0f; }
			/// <summary>
			/// Returns 1 for any name, unlike GetCurAnimLength, which returns 0.
			/// </summary>
			public float GetAnimLength( string _animName )		{ return 1.0f; }
			public void SetCullingType( AnimationCullingType _ct )			{}
		}
	}
}
