/*
 * Drives an agent toward a target until the gap between their colliders falls inside a skill's
 * usable range, then fires the skill through eventOnAction. TryNewAction stores the skill and
 * target, measures the gap, and then either acts at once or starts movement. After that, a
 * coroutine started in Init checks the state every 0.2 seconds and re-issues the move only on
 * alternate ticks. skillData and target are set and cleared together, and the coroutine skips all
 * work while skillData is null. If the target vanishes or stops being targetable,
 * eventOnCancelAIUpdate is raised and the motor stops.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Fensanix
{
	namespace Action
	{
		///////////////////////////////////////////////////////////////////////////////////////
		/// 사용 가능 사거리 AI
		///////////////////////////////////////////////////////////////////////////////////////
		public class AI4UsableRange : InstanceArchive.IInstace, IAI4UsableRange
		{
			//액션
			private AActionAgent			agent			= null;
			/// <summary>
			/// Cached in Init so GetDist can read this agent's position on every check.
			/// </summary>
			private Transform				mainTransform	= null;

			//커스텀 구조
			private ANewGDR.AData			skillData		= null;
			/// <summary>
			/// Set and cleared together with skillData, so it is non-null only while an action is
			/// pending.
			/// </summary>
			private AActionAgent	target			= null;

			/// <summary>
			/// Half-size of the target's collider, taken from the larger of its X and Z extents; it
			/// is zero when the target has no collider.
			/// </summary>
			private float					targetRadius	= 0.0f;
			/// <summary>
			/// Only the Z extent of this agent's collider is used; the value stays zero when there
			/// is no collider.
			/// </summary>
			private float					myRadius		= 0.0f;

			public AActionAgent GetMySelf()						{ return agent; }
			public AActionAgent GetTarget()						{ return target; }
			public ANewGDR.AData GetSkillData()							{ return skillData; }
			public float GetMyRaidus()							{ return myRadius; }
			public float GetTargetRadius()						{ return targetRadius; }
			public float GetTargetDistance()					{ return GetDist(); }

			///////////////////////////////////////////////////////////////////////////////////////
			/// 초기화
			///////////////////////////////////////////////////////////////////////////////////////
			public void Init( object[] _params )
			{
				// The first parameter must be the owning agent, which also hosts the update
				// coroutine started below.
				agent		= _params[ 0 ] as AActionAgent;
				mainTransform	= agent.transform;

				if( agent.collider != null )
					myRadius = agent.collider.bounds.extents.z;

				agent.StartCoroutine( CoroutineUpdate() );
			}

			private IEnumerator CoroutineUpdate()
			{
				// Each pass of the loop takes 0.4 seconds. The first half may re-send the move
				// order while still out of range; the second half only checks range and target
				// state.
				while( true )
				{
					yield return new WaitForSeconds( 0.2f );
					// skillData is tested first because AIUpdate dereferences target, which is
					// null whenever skillData is.
					if( skillData != null && ImpAIUpdate() == ResultAIUpdate.NONE )
						agent.Go( AActionSemantics.Inst.GetURPos( this ) );

					yield return new WaitForSeconds( 0.2f );
					if( skillData != null )
						ImpAIUpdate();
				}
			}

			/// <summary>
			/// TryNewAction에 대한 결과를 반환하는 열거형
			/// </summary>
			protected enum TryNewActionLogicResult
			{
				CANCEL			= 0,
				IMMEDIATE		= 1,
				START_AI		= 2,
			}

			/// <summary>
			/// Applies the verdict of TryNewActionLogic. CANCEL is handled for overriding classes,
			/// since the base logic returns only START_AI or IMMEDIATE.
			/// </summary>
			private bool TryNewAction( TryNewActionLogicResult rst, float _dist )
			{
				switch( rst )
				{
					case TryNewActionLogicResult.CANCEL		:
						ClearActionData();
						agent.LastError = AActionAgent.PlayActionError.CancelByUsableRangeLogic;
						return false;
					case TryNewActionLogicResult.IMMEDIATE	:
						Action( skillData );
						break;
					case TryNewActionLogicResult.START_AI	:
						agent.Go( AActionSemantics.Inst.GetURPos( this ) );
						break;
				}
				return true;
			}

			private void UpdateTargetRadius()
			{
				if( target.collider != null )
					targetRadius = Mathf.Max( target.collider.bounds.extents.x, target.collider.bounds.extents.z );
				else
					targetRadius = 0.0f;
			}

			///////////////////////////////////////////////////////////////////////////////////////
			/// 액션명과 타겟을 설정하고 AI를 시작한다
			///////////////////////////////////////////////////////////////////////////////////////
			public bool TryNewAction( ANewGDR.AData _skillData, AActionAgent _target )
			{
				// A fixed motor cannot approach the target, so the action goes straight to
				// eventOnAction whatever the range. The call fails with NoEventAction when no
				// handler is attached.
				if( agent.Motor.IsFixed() == true )
				{
					if( eventOnAction != null )
					{
						ClearActionData();
						eventOnAction.Invoke( _skillData );
						return true;
					}

					agent.LastError = AActionAgent.PlayActionError.NoEventAction;
					return false;
				}

				// A maximum range of zero means no approach is needed, so the skill fires at once
				// without storing skill or target.
				if( AActionSemantics.Inst.GetUsableRangeMax( agent, _skillData ) == 0.0f )
				{
					Action( _skillData );
					return true;
				}

				// Repeating the pending request keeps the current pursuit instead of issuing the
				// move again.
				if( _skillData == skillData && _target == target )
					return true;

				skillData	= _skillData;
				target			= _target;

				//대상의 반경을 측정한다
				UpdateTargetRadius();

				// The radius must be refreshed before measuring because GetDist subtracts it.
				float tr = GetDist();
				return TryNewAction( TryNewActionLogic( tr ), tr );
			}

			///////////////////////////////////////////////////////////////////////////////////////
			/// AI를 중단한다
			///////////////////////////////////////////////////////////////////////////////////////
			public void Stop()
			{
				agent.Motor.Stop();
				ClearActionData();
			}

			/// <summary>
			/// 이동하다가 액션을 하기 위해 멈출 수 있는지 가려주는 로직
			/// </summary>
			protected virtual TryNewActionLogicResult TryNewActionLogic( float dist )
			{
				// Both bounds count as in range. With min 1 and max 3, a gap of 0.5 or 4 starts
				// movement, while 1, 2 or 3 acts immediately.
				if( dist < AActionSemantics.Inst.GetUsableRangeMin( agent, skillData ) )
					return TryNewActionLogicResult.START_AI;
				if( dist > AActionSemantics.Inst.GetUsableRangeMax( agent, skillData ) )
					return TryNewActionLogicResult.START_AI;

				return TryNewActionLogicResult.IMMEDIATE;
			}

			/// <summary>
			/// 액션관련 데이터를 날린다
			/// </summary>
			private void ClearActionData()
			{
				skillData		= null;
				target			= null;
			}

			/// <summary>
			/// 액션을 하고 모든 데이터를 날린다
			/// </summary>
			private void Action( ANewGDR.AData _skillData )
			{
				// Data is cleared before the event, so a handler can start a new TryNewAction
				// without hitting the same-request shortcut. The skill still reaches the handler
				// through the parameter.
				ClearActionData();
				agent.Motor.Stop();

				if( eventOnAction != null )
					eventOnAction.Invoke( _skillData );
			}

			private float GetDist()
			{
				// Gap between collider surfaces. Centers 5 apart with target radius 1 and own
				// radius 0.5 give 3.5. The absolute value turns overlap into a positive gap, so
				// centers 1 apart give 0.5 rather than -0.5.
				return Mathf.Abs( ( mainTransform.position - target.transform.position ).magnitude - targetRadius - myRadius );
			}

			/// <summary>
			/// AI업데이트의 결과를 리턴하는 열거형
			/// </summary>
			protected enum ResultAIUpdate
			{
				NONE		= 0,
				ACTION		= 1,
				CANCEL		= 2,
			}

			/// <summary>
			/// AI 업데이트
			/// </summary>
			protected virtual ResultAIUpdate AIUpdate()
			{
				//중간에 없어질 경우를 대비
				if( target.gameObject == null )
					return ResultAIUpdate.CANCEL;

				//중간에 타겟팅이 꺼진 경우
				if( target.IsTargetable() == false )
					return ResultAIUpdate.CANCEL;

				float tr = GetDist();
				float rangeMin = AActionSemantics.Inst.GetUsableRangeMin( agent, skillData );
				float rangeMax = AActionSemantics.Inst.GetUsableRangeMax( agent, skillData );

				// Both bounds are inclusive, matching TryNewActionLogic.
				if( tr >= rangeMin && tr <= rangeMax )
					return ResultAIUpdate.ACTION;

				return ResultAIUpdate.NONE;
			}

			/// <summary>
			/// AIUpdate중단에 대한 로직
			/// </summary>
			private void CancelAIUpdate()
			{
				// The event runs before Stop so listeners still receive the current skillData,
				// which Stop clears.
				if( eventOnCancelAIUpdate != null )
					eventOnCancelAIUpdate.Invoke( skillData );

				Stop();
			}

			/// <summary>
			/// AIUpdate의 처리
			/// </summary>
			private AI4UsableRange.ResultAIUpdate ImpAIUpdate()
			{
				// NONE leaves all state untouched so the pursuit continues; only ACTION and CANCEL
				// end it.
				AI4UsableRange.ResultAIUpdate rst = AIUpdate();
				if( rst == AI4UsableRange.ResultAIUpdate.NONE )
					return rst;

				switch( rst )
				{
					case ResultAIUpdate.ACTION		:	Action( skillData ); break;
					case ResultAIUpdate.CANCEL		:	CancelAIUpdate(); break;

					default				:	throw new Exception( "Invalid Result of AIUpdate" + rst );
				}

				return rst;
			}

			///////////////////////////////////////////////////////////////////////////////////////
			/// 이벤트
			///////////////////////////////////////////////////////////////////////////////////////
			public event Util.BaseDelegateParams eventOnAction;
			public event Util.BaseDelegateParams eventOnCancelAIUpdate;
		}
	}
}
