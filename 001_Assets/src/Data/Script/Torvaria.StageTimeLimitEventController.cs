/*
 * Reads the selected stage's time limit from the stage table and, if it is nonzero, starts the
 * timed event checks on Awake. With manualUpdate set, the per-frame loop is stopped right after it
 * starts, so checks run only when called.
 */
using UnityEngine;

namespace Torvaria{
	public class StageTimeLimitEventController : TimeEventController {		
		
		public bool manualUpdate;
		static public float GetCurrentStageTimeLimit(){
			int id = 0;
			id = References._GamerData.selectStageID;
				if(id==0) return 0;
				
			
				var table = GameDataRepository.Inst.GetStageTableData( id )
					     ;
			if( table==null ) return 0f;
			// A stage id of 0 or a missing table yields 0, which makes Awake skip starting.
			return (float)table.GetValueInt( StageTableKey.Limit_Time );	
		}
		
		void Awake(){
			float time = GetCurrentStageTimeLimit();
			if( time==0f ) return;
			
			OnSetTimeLimit( new object[]{ time } );
		}
		
		void OnSetTimeLimit( object[] _params ){
			StartEventController( _params );
			if( manualUpdate ){
				EndEventController();
			}
		}
	}
}
