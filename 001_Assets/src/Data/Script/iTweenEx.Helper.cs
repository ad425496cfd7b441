/*
 * Drives randomised iTween motion on a target, or on itself when target is unset. On enable with
 * autoPlay set, Init restores this object's local pose saved in Awake and waits a delay picked at
 * random from startDelay, if there is one. It then starts a move, an additive rotation, a
 * rotate-to and a scale, each using one random entry from its array and skipped when that array is
 * empty. Move completion calls moveProp.signalOnEnd, and after offsetResetMoveEnd completions the
 * tweens on this object are stopped and Init restarts the cycle.
 */
using UnityEngine;
using System.Collections;

//가능하면 target의 iTween들은 iTween.Stop(gameObject)는 사용 하지 않는게..
#region iTween.Helper
//토네이도.. ㅎ ..툴은.. 정해진 경로를 정해진 시간동안 이동하다..

namespace iTweenEx{
	public class Helper : MonoBehaviour {
		public bool autoPlay = true ;
		public GameObject target;
		public float[] startDelay;
		/// <summary>
		/// 0 turns the reset off; for example, 3 resets on the third move completion.
		/// </summary>
		public int offsetResetMoveEnd;//몇번 끝났을 때. init 해줄건가..
		
		[System.Serializable]public class Path{
			public Transform[] path;	
		};

		[System.Serializable]public class MoveProp : iTweenEx.BaseProp{
			public Torvaria.FCHelperEX signalOnEnd;
			public Path[] pathes;
			/// <summary>
			/// Used only when pathes is empty.
			/// </summary>
			public Vector3[] postions;//pathes가 0이면 동작
		}
		
		[System.Serializable]public class RotateProp : iTweenEx.BaseProp{
			public Torvaria.FCHelperEX signalOnEnd;
			public Vector3[] rotations;
			public Transform[] rotateTos;
			
		}
		[System.Serializable]public class ScaleProp : iTweenEx.BaseProp{
			public Vector3[] scales;
			
		}
		
		[System.Serializable]public class TransformProp : iTweenEx.BaseProp{
			public Transform[] transforms;
		}
		
		
		public MoveProp moveProp;
		public RotateProp rotateProp;
		public ScaleProp scaleProp;

		public bool isLocal = true;
		
		IEnumerator SetPropAfterDelay( float _delay ){
			yield return new WaitForSeconds( _delay );
			SetProp();
		}
		private int countResetMoveEnd = 0;
		
		private Vector3 orgPos;
		private Quaternion orgRot;
		private Vector3 orgScale;
		/// <summary>
		/// Lets SetOrgTransform restore the pose only after Awake has captured it.
		/// </summary>
		private bool setOrgTransform = false;
		void Awake(){
			orgPos = transform.localPosition;
			orgRot = transform.localRotation;
			orgScale = transform.localScale;
			setOrgTransform = true;
		}
		
		void OnEnable(){ if(autoPlay)Init(); }
		
		void SetOrgTransform(){
			if(!setOrgTransform) return;
			
			transform.localPosition = orgPos; 
			transform.localRotation = orgRot;
			transform.localScale = orgScale;
		}
		
		private GameObject GetTarget(){
			if( target!=null ) return target;
			return gameObject;
		}
		
		
		public void Init(){
			SetOrgTransform();
			
			countResetMoveEnd = 0;		
			
			// An empty startDelay starts the tweens immediately; otherwise one entry is chosen at
			// random as the delay.
			if( startDelay.Length>0 ) {
				float time = startDelay[Random.Range(0, startDelay.Length)];
				StartCoroutine( SetPropAfterDelay(time ));
			}
			else SetProp();
		}
		
		private void SetProp(){
			SetMove();
			SetRotateAdd();
			SetRotateTo();
			SetScale();
		}
		
		private void OnCompleteMove(){
			moveProp.signalOnEnd.Call(); 
			if( offsetResetMoveEnd==0 ) return;
			// The count is incremented before the comparison: with offsetResetMoveEnd 2, the first
			// completion makes it 1 and returns, and the second reaches 2 and resets. Init sets it
			// back to 0.
			if( ++countResetMoveEnd < offsetResetMoveEnd ) return;
			
			iTween.Stop( gameObject );
			Init();
		}
		
		System.Collections.Hashtable GetPathArgs(){
			int index = Random.Range(0, moveProp.pathes.Length);
			System.Array tmpPath = moveProp.pathes[index].path;
			// With isLocal set, the path transforms are turned into their localPosition values;
			// otherwise the Transform array is passed as it is.
			if(isLocal ){
				System.Collections.Generic.List<Vector3> dummy = new System.Collections.Generic.List<Vector3>();
				foreach( Transform tr in moveProp.pathes[index].path )
					dummy.Add( tr.localPosition );
				Vector3[] ary = dummy.ToArray();
				tmpPath = ary;
			}
			
			System.Collections.Hashtable args = null;
			// Two or more points become a path and a single point becomes a position move, so each
			// chosen path must hold at least one transform.
			if( tmpPath.Length>1 ) args = iTweenEx.Macro.Hash( moveProp, "path", tmpPath ,gameObject,"OnCompleteMove",null);
			else args = iTweenEx.Macro.Hash( moveProp, "position", tmpPath.GetValue(0) , gameObject, "OnCompleteMove",null );
			return args;
		}
		System.Collections.Hashtable GetPosArgs(){
			int index = Random.Range(0, moveProp.postions.Length);
			Vector3 tmpPos = moveProp.postions[index];
			System.Collections.Hashtable args = iTweenEx.Macro.Hash( moveProp, "position", tmpPos ,gameObject,"OnCompleteMove",null);
			
			return args;
		}
		private void SetMove(){
			if( moveProp.pathes.Length==0 && moveProp.postions.Length==0 ) return;
			
			
			System.Collections.Hashtable args = null;
			// Paths take priority over positions when both are filled.
			if( moveProp.pathes.Length>0 ){
				args = GetPathArgs();
			}
			else{
				args = GetPosArgs();
			}
			
			// Hash never adds islocal, so this Add cannot collide with an existing key.
			args.Add("islocal", isLocal);
			iTween.MoveTo( GetTarget(), args );
		}
		
		
		private void SetRotateAdd(){
			if( rotateProp.rotations.Length==0  ) return;
			int index = Random.Range(0, rotateProp.rotations.Length);
			
			iTweenEx.Macro.RotateAdd( GetTarget() , rotateProp, rotateProp.rotations[index], isLocal );
			// RotateAdd is given no oncomplete callback, so its end signal is timed by a coroutine
			// that waits rotateProp.time seconds from now.
			StartCoroutine( CoroutineEndRotateAdd() );
			
		}
		
		IEnumerator CoroutineEndRotateAdd(){
			yield return new WaitForSeconds(rotateProp.time);
			rotateProp.signalOnEnd.Call();
		}
		
		private void OnCompleteRotate(){
			moveProp.signalOnEnd.Call(); 
			if( offsetResetMoveEnd==0 ) return;
			if( ++countResetMoveEnd < offsetResetMoveEnd ) return;
			iTween.Stop( gameObject );
			Init();
		}
		
		private void SetRotateTo(){
			if( rotateProp.rotateTos.Length==0  ) return;
			int index = Random.Range(0, rotateProp.rotateTos.Length);
			// A Transform selects the object overload of RotateTo, so the transform itself is sent
			// as the rotation value.
			iTweenEx.Macro.RotateTo( GetTarget() , rotateProp, rotateProp.rotateTos[index], isLocal );
			
		}
		
		private void SetScale(){
			if( scaleProp.scales.Length==0 ) return;
			int index = Random.Range(0, scaleProp.scales.Length);
			// One random scale entry is chosen and sent through ScaleTo with isLocal.
			iTweenEx.Macro.ScaleTo( GetTarget(), scaleProp, scaleProp.scales[index], isLocal );
		}
	}
}
#endregion
