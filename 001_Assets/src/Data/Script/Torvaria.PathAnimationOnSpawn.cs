/*
 * When an agent spawns under the configured spawn point, takes it as the target, optionally places
 * it at startPos, and plays the animations entries as a chain of steps. Each step cross-fades a
 * looping clip and then waits moveProp.time, moves to a single point, or follows a path. When a
 * step finishes, OnEndPathAnim receives the next index and starts that step, wraps to 0 when loop
 * is set, or ends the event.
 */
using UnityEngine;
using System.Collections;

namespace Torvaria{
	//스폰이되면.. 경로를 따라 움직이면서.. 애니메이션까지 설정합니다..
	public class PathAnimationOnSpawn : ABaseEventOnSpawn {
		public Transform spawnPoint;//이곳이 아니라면.. 완전 무시
		public Transform startPos;
		public bool disableRotation;
		public bool loop;
		public AnimationInfo[] animations;//animation&path
		[System.Serializable]
		public class AnimationInfo{
			public iTweenEx.BaseProp moveProp;
			public string anim;
			public Transform[] path;
		}
		public bool enableNavMeshAgentOnEnd;
		
		private GameObject target;
		protected override GameObject GetTarget(){
			return target;
		}
		private void InitTransform(){
			if( startPos==null ) return;
			target.transform.position = startPos.transform.position;
			if(!disableRotation) target.transform.rotation = startPos.transform.rotation;
			
		}
		
		public bool pause=false;
		private void OnResume(){
			SetAnimation( 0 );	
		}
		
		override protected bool OnEvent(ActionAgent _target) {
			// A null spawnPoint accepts every agent; otherwise the agent's parent must be that
			// transform, or the event is declined by returning false.
			if( spawnPoint!=null&&spawnPoint!=_target.transform.parent ) return false;
			Fensanix.Util.CheckCondition( target==null );
			Fensanix.Util.CheckCondition( animations!=null && animations.Length>0 );
		
			target = _target.gameObject;
			InitTransform();
			// With pause set, the agent is placed but stays still until OnResume starts step 0.
			if( !pause ){
				SetAnimation( 0 );
			}
			return true;	
			
		}
		
		private IEnumerator CoroutineEndPathAnim( float _delay, int _nextIndex ){
			yield return new WaitForSeconds(_delay );
			OnEndPathAnim(_nextIndex );	
		}
		private void SetAnimOnly( float _time, int _nextIndex ){
			Fensanix.Util.CheckCondition( _time>0f );
			StartCoroutine( CoroutineEndPathAnim( _time, _nextIndex ));
			
		}
		
		private void SetAnimation( int _index ){
			AnimationInfo animInfo = animations[_index];
			
			// An empty anim name leaves the current animation playing and only moves or waits.
			if( animInfo.anim!=string.Empty) {
				target.animation[ animInfo.anim ].wrapMode = WrapMode.Loop;
				target.animation.CrossFade( animInfo.anim );
			}
			
			if( animInfo.path==null || animInfo.path.Length==0 ) {
				// With no path, the step is a plain wait: a coroutine calls OnEndPathAnim after
				// moveProp.time, which is checked to be positive.
				SetAnimOnly( animInfo.moveProp.time, _index+1 );
			}
			else if( animInfo.path.Length==1 ) {
				// A single point is reached as a world-space position move, and iTween then calls
				// OnEndPathAnim on this object with _index+1.
				iTweenEx.Macro.MoveTo( target,animInfo.moveProp, animInfo.path[0].position,false,gameObject, "OnEndPathAnim", _index+1 );
			}
			else {
				// Two or more points are followed as a path, with the same completion callback.
				iTweenEx.Macro.MoveTo( target,animInfo.moveProp, animInfo.path,gameObject, "OnEndPathAnim", _index+1 );
			}
		}
		
		private void OnEndPathAnim( int _nextIndex ){

			int nextIndex = _nextIndex;
			// With 3 steps, finishing step 2 passes 3; loop restarts at 0, otherwise EndEvent is
			// called with the target.
			if( nextIndex>=animations.Length ){
				if(!loop ) {
					EndEvent( target );	
					return;
				}
				nextIndex = 0;
			}
			SetAnimation( nextIndex);
		}
		
		override protected void EnableMotor( Fensanix.Action.AActionAgent _agent ){
			// The base motor enabling runs only when enableNavMeshAgentOnEnd is set.
			if( enableNavMeshAgentOnEnd!=false ) base.EnableMotor( _agent );
		}
	}	
}
