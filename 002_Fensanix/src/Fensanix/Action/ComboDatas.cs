/*
 * Holds an ordered list of basic-attack skill data and an index into it. The index advances when
 * the current attack succeeds and wraps to the first entry after the last. Init loads the list
 * from skill IDs and hooks the agent's reset event so the index returns to zero.
 */
using System;
using System.Collections;
using UnityEngine;

using static Fensanix.ANewGDR;

namespace Fensanix
{
	namespace Action
	{
		/// <summary>
		/// 평타 공격 데이터
		/// </summary>
		public class ComboDatas : IDefaultActionDatas, InstanceArchive.IInstace
		{
			public class InitParams: ArrayList
			{
			}

			private ArrayList	comboDatas		= new ArrayList();
			private int			comboCount		= 0;
			private AActionAgent	agent			= null;

			public int ComboCount { get { return comboCount; } }
			/// <summary>
			/// True while the index is zero, that is, before the first hit or right after a wrap.
			/// </summary>
			public bool LastCombo { get { return comboCount == 0 ? true : false; } }

			public AData GetData() { return ( comboDatas.Count != 0 ? comboDatas[ comboCount ] as AData : null ); }
			public AData GetData( int _index ) { Util.CheckCondition( comboDatas.Count > _index ); return comboDatas[ _index ] as AData; }

			/// <summary>
			/// 공격 성공시 콤보 카운트를 올린다(맞추면 올라감)
			/// </summary>
			public void OnSucceed( AData _skillData )
			{
				// Only a success of the currently expected attack advances the combo; any other
				// skill is ignored. With three entries, a hit at index 2 returns the index to 0.
				if( GetData() != _skillData )
					return;

				comboCount ++;
				if( comboCount >= comboDatas.Count )
					comboCount = 0;
			}

			/// <summary>
			/// 초기화
			/// </summary>
			public void Init( object[] _params )
			{
				// Expects the agent and an ArrayList of integer skill IDs, in that order.
				Util.CheckCondition( _params.Length == 2 );

				agent = _params[ 0 ] as AActionAgent;
				ArrayList skillIDs = _params[ 1 ] as ArrayList;

				agent.MBEvents.AddEvent( MonoBehaviourEvents.ResetEvent, OnReset );
				InitData( skillIDs );
				Reset();
			}

			/// <summary>
			/// 초기화
			/// </summary>
			public void Reset()
			{
				comboCount = 0;
			}

			//시작 인덱스와 수를 차례대로 세팅한다
			public void ResetData( int _startID, int _num )
			{
				comboDatas.Clear();
				// Loads consecutive IDs; start 10 with count 3 loads 10, 11 and 12.
				for( int i = _startID, ie = _startID + _num ; i < ie ; ++i )
				{
					AData skillData = AActionSemantics.Inst.GetSkillTableData( i );
					comboDatas.Add( skillData );
				}
				// Keeps the index valid when the new list is shorter.
				if( comboCount >= comboDatas.Count )
					comboCount = 0;
			}

			/// <summary>
			/// 데이터 초기화
			/// </summary>
			private void InitData( ArrayList _skillIDs )
			{
				comboDatas.Clear();
				foreach( int id in _skillIDs )
				{
					AData skillData = AActionSemantics.Inst.GetSkillTableData( id );
					comboDatas.Add( skillData );
				}
			}

			private void OnReset( object[] _params )
			{
				Reset();
			}
		}
	}
}
