/*
 * Applies skill effects to this agent or to targets. SetEffect builds effect data from skill and
 * effect table entries. Event-type effects apply at once; other types are registered through New
 * under their occur type, applied in Occur, and given a lifetime of repeat times tic seconds,
 * which OnUpdate counts down. Applying an effect either hands it to the effect manager or, for
 * self-targeted effects, sets abilities on this agent. It may also schedule repeated applications
 * through coroutines on the agent.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Fensanix
{
	namespace Action
	{
		//에피소드 이펙트 실행기
		public class EffectOccurence : AConditionalOccurance, InstanceArchive.IInstace, IEffectOccurence
		{
			private class EffectInstance
			{
				public readonly IEffectData effectData;
				/// <summary>
				/// Remaining seconds before this registration is deleted.
				/// </summary>
				public float life;
				public EffectInstance( IEffectData _ed, float _time )
				{
					effectData		= _ed;
					life			= _time;
				}
			}

			//초기화
			public void Init( params object[] _params )
			{
				// Expects only the owning agent.
				Util.CheckCondition( _params.Length == 1 );
				base.Init( _params[ 0 ] as AActionAgent );
			}
			
			/// <summary>
			/// 이펙트 추가
			/// </summary>
			public void SetEffect( ANewGDR.AData _skillData, GameObject _opposite, int _effectID )
			{
				SetEffect( _skillData, _opposite, AActionSemantics.Inst.GetEffectTableData( _effectID ) );
			}

			//이펙트 추가
			public void SetEffect( ANewGDR.AData _skillData, GameObject _opposite, ANewGDR.AData _effectData )
			{
				IEffectData ed = AActionSemantics.Inst.CreateEffectData( agent, _skillData, _effectData );
				SetEffect( ed, _opposite );
			}

			public void SetEffect( IEffectData _ed, GameObject _opposite )
			{
				EffectOccurType vt = AActionSemantics.Inst.GetOccurType( _ed.GetEffectTableData() );
				// On-event effects are applied right away and never registered, so they have no
				// lifetime.
				if( vt == EffectOccurType.eOnEvent )
				{
					CheckCreateEffect( _ed );
					return;
				}
	
				CreateEffect( vt, _ed, _opposite );
			}

			/// <summary>
			/// 이펙트 생성
			/// </summary>
			private void CreateEffect( EffectOccurType _ot, IEffectData _ed, GameObject _opposite ) { CreateEffect( _ot, _ed, _opposite, 0.0f ); }
			private void CreateEffect( EffectOccurType _ot, IEffectData _ed, GameObject _opposite, float _forceDuration )
			{
				float duration = _forceDuration;

				// Zero means no forced duration was given. Repeat 3 with tic 2 gives 6 seconds; a
				// repeat or tic of zero fails the check below.
				if( duration == 0.0f )
				{
					int rep					= _ed.GetRepeat();
					float tic				= _ed.GetTic();
					duration				= rep * tic;
				}
				
				Util.CheckCondition( duration > 0.0f, "Duration is zero. Effect ID: " + _ed.GetID() );
				EffectInstance ei			= new EffectInstance( _ed, duration );
				New( _ot, ei );
			}

			/// <summary>
			/// 이펙트 즉시 체크
			/// </summary>
			private void _CheckCreateEffect( IEffectData _ed )
			{
				_CheckCreateEffect( _ed, null );
			}

			/// <summary>
			/// 이펙트 즉시 체크
			/// </summary>
			private void _CheckCreateEffect( IEffectData _ed, ArrayList _exclusion )
			{
				// Effects on others need hit effect info for the manager. The exclusion list is
				// passed through and is null for a single application.
				if( _ed.IsSelfTarget() == false )
				{
					Util.CheckCondition( _ed.HasHitEffectInfo(), "There's not a HitEffectInfo. Skill Effect ID: " + _ed.GetID() );
					ActionEffectManager.Instance.CreateEffect( _ed, _exclusion );
				}
				else
				{
					// Self-targeted effects show a hit effect only when one is defined, but they
					// always apply their abilities.
					if( _ed.GetHitEffectInfo() != null )
						ActionEffectManager.SetTargetEffect( _ed, agent.gameObject );
					agent.SetAbilities( _ed );
				}
			}

			private void CheckCreateEffect( IEffectData _ed )
			{
				_CheckCreateEffect( _ed );
				CheckRemainOption( _ed );
			}

			private IEnumerator Coroutine_CheckCreateEffect( IEffectData _ed, float _interval, float _duration )
			{
				float life = _duration;
				while( true )
				{
					// Waits before each application. With duration 1 and interval 0.3, it applies
					// at 0.3, 0.6 and 0.9, then stops at 1.2 when life drops below zero.
					yield return new WaitForSeconds( _interval );
					
					// Stops as soon as the owner can no longer act.
					if( ActionAgentContainer.IsActable( _ed.GetOwner() ) == false )
						yield break;

					life -= _interval;
					if( life <= 0.0f )
						yield break;

					_CheckCreateEffect( _ed );
				}
			}

			private IEnumerator Coroutine_CheckCreateEffect( IEffectData _ed, float _duration )
			{
				// One exclusion list persists across every 0.1-second tick of this run and is
				// passed to the manager each time.
				ArrayList exclusion = new ArrayList();
				float life = _duration;
				while( true )
				{
					yield return new WaitForSeconds( 0.1f );

					if( ActionAgentContainer.IsActable( _ed.GetOwner() ) == false )
						yield break;

					life -= 0.1f;
					if( life <= 0.0f )
						yield break;

					_CheckCreateEffect( _ed, exclusion );
				}
			}

			private void CheckRemainOption( IEffectData _ed )
			{
				SkillRemainType1 type = _ed.GetSkillRemainType1();
				if( type == SkillRemainType1.None ) 
					return;

				float duration = 0.0f;
				// AnimLength reads the owner's current clip length at this moment; other types use
				// the first remain value as seconds.
				if( type == SkillRemainType1.AnimLength )
					duration = _ed.GetOwner().GetComponent<ActionAgentContainer>().Agent.animation.GetCurAnimLength();
				else
					duration = _ed.GetSkillRemainValue1();

				if( _ed.GetSkillRemainType2() == SkillRemainType2.Tic )
					agent.MBEvents.StartCoroutine( Coroutine_CheckCreateEffect( _ed, _ed.GetSkillRemainValue2(), duration ) );
				else
					agent.MBEvents.StartCoroutine( Coroutine_CheckCreateEffect( _ed, duration ) );
			}

			protected override void Occur( EffectOccurType _ot, object _data, GameObject _opposite )
			{
				EffectInstance ei = _data as EffectInstance;
				// The effect is updated with the object that met the condition before it is
				// applied.
				ei.effectData.UpdateOccurType( _opposite );
				CheckCreateEffect( ei.effectData );
			}

			protected override void OnUpdate( object[] _params )
			{
				// The base update runs first, then lifetimes are aged.
				base.OnUpdate( _params );

				float deltaTime			= (float)_params[ 0 ];
				foreach( KeyValuePair<EffectOccurType, ArrayList> pair in container )
				{
					// Expired instances are collected per list and deleted after its loop, since
					// the list cannot change while it is being enumerated.
					ArrayList deleteList	= new ArrayList();

					//업데이트
					foreach( EffectInstance ei in pair.Value )
					{
						ei.life -= deltaTime;
						if( ei.life <= 0.0f )
							deleteList.Add( ei );
					}
					
					//삭제
					foreach( EffectInstance ei in deleteList )
						Delete( pair.Key, ei );
				}
			}
		}
	}
}
