/*
 * Tracks the remaining cooldown seconds for each ID. Init subscribes to the agent's per-frame
 * update, which subtracts the frame's delta time from every entry and drops entries that reach
 * zero or below. SetCooling does the same for an arbitrary amount. A cumulative reduction fraction
 * shortens the durations passed to Add.
 */
using System.Collections;
using UnityEngine;

namespace Fensanix
{
	namespace Action
	{
		/// <summary>
		/// 쿨동중인 인스턴스를 관리한다
		/// </summary>
		public class CoolingInstances : InstanceArchive.IInstace
		{
			private class Instance
			{
				public float time;
				public readonly int id;		

				public Instance( int _id, float _coolTime ) { time = _coolTime; id = _id; }
			}

			/// <summary>
			/// Keys are IDs; values are Instance objects holding the remaining seconds.
			/// </summary>
			private Hashtable	coolingInstances	= new Hashtable();
			/// <summary>
			/// Fraction removed from each new cooldown. CorrectCoolTimeMax adds to it, so repeated
			/// calls accumulate.
			/// </summary>
			private float		correctCoolTime		= 0.0f;

			public void Init( object[ ] _params )
			{
				Util.CheckCondition( _params.Length == 1 );
				( _params[ 0 ] as AActionAgent ).MBEvents.AddEvent( MonoBehaviourEvents.UpdateEvent, OnUpdate );
			}

			/// <summary>
			/// 쿨동중에 추가된다
			/// </summary>
			public void Add( int _id, float _coolTime )
			{
				// Hashtable.Add throws if the ID is already cooling, so use Contains or Reset for
				// an active ID.
				coolingInstances.Add( _id, new Instance( _id, CalcCoolTimeMax( _coolTime ) ) );
			}

			/// <summary>
			/// 쿨동중에 새로 설정한다
			/// </summary>
			public bool Reset( int _id, float _coolTime )
			{
				// The new time is stored as given, without the correction that Add applies.
				if( coolingInstances.Contains( _id ) == false )
					return false;

				( coolingInstances[ _id ] as Instance ).time = _coolTime;
				return true;
			}

			/// <summary>
			/// 클리어
			/// </summary>
			public void Clear()
			{
				coolingInstances.Clear();
			}

			/// <summary>
			/// 쿨동중에 있는지 검사
			/// </summary>
			public bool Contains( int _id )
			{
				return coolingInstances.Contains( _id );
			}

			/// <summary>
			/// 쿨타임 남은 값을 반환
			/// </summary>
			public float GetCoolTime( int _id )
			{
				if( coolingInstances.Contains( _id ) == false )
					return 0.0f;

				return ( coolingInstances[ _id ] as Instance ).time;
			}

			private void OnUpdate( object[] _params )
			{
				if( coolingInstances.Count == 0 )
					return;

				// The update event passes the delta time as its first parameter.
				float deltaTime						= (float)_params[ 0 ];
				// Expired keys are collected here and removed after the loop, because a Hashtable
				// cannot be changed while it is being enumerated.
				ArrayList arr						= new ArrayList();

				//쿨타임 갱신
				foreach( DictionaryEntry entry in coolingInstances )
				{
					Instance ci		= entry.Value as Instance;
					ci.time			-= deltaTime;

					//쿨타임이 끝났다면 
					if( ci.time <= 0.0f )
						arr.Add( entry.Key );
				}

				//루프 중에 삭제
				foreach( object key in arr )
					coolingInstances.Remove( key );
			}

			public void SetCooling( float _value )
			{
				ArrayList arr						= new ArrayList();

				//쿨타임 갱신
				foreach( DictionaryEntry entry in coolingInstances )
				{
					Instance ci		= entry.Value as Instance;
					ci.time			-= _value;

					//쿨타임이 끝났다면 
					if( ci.time <= 0.0f )
						arr.Add( entry.Key );
				}

				//루프 중에 삭제
				foreach( object key in arr )
					coolingInstances.Remove( key );
			}

			/// <summary>
			/// 쿨타임 보정값을 설정하자
			/// </summary>
			public void CorrectCoolTimeMax( float _delta )
			{
				correctCoolTime	+= _delta;
			}

			/// <summary>
			/// 실제 쿨타임을 계산한다
			/// </summary>
			public float CalcCoolTimeMax( float _coolTimeMax )
			{
				// A 10-second cooldown with a correction of 0.2 becomes 8. With 0.95 it would be
				// 0.5, so it is raised to the 1-second floor.
				return Mathf.Max( _coolTimeMax - _coolTimeMax * correctCoolTime, 1.0f );
			}
		}
	}
}
