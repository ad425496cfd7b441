/*
 * Wraps iTween calls around a serializable BaseProp holding delay, ease, loop, time and speed.
 * Macro.Hash turns a BaseProp into an iTween argument table, and its overloads add one extra key
 * and, optionally, the oncomplete callback keys. The MoveTo, RotateTo, RotateAdd and ScaleTo
 * helpers build on that table and start the tween on the target. Each helper adds islocal, except
 * the MoveTo that takes a path together with a callback.
 */
using UnityEngine;
using System.Collections;

namespace iTweenEx{

	[System.Serializable]public class BaseProp{
		public float delay=0;
		public iTween.EaseType easeType;
		public iTween.LoopType loopType;
		public float time;
		/// <summary>
		/// A nonzero speed replaces time in Hash; leaving speed at 0 makes time the duration.
		/// </summary>
		public float speed=0;
	}
	
	
	
	public static class Macro{
		static public System.Collections.Hashtable Hash( BaseProp _prop ){
			var args = iTween.Hash(
     			"delay", _prop.delay,
	 			"easetype", _prop.easeType,
     			"looptype", _prop.loopType);
			
			// iTween receives either speed or time, never both; for example, speed 5 with time 2
			// sends only speed 5.
			if( _prop.speed!=0f ){ args.Add("speed", _prop.speed );}
			else args.Add("time", _prop.time );
			return args; 
			
		}
		
		static public System.Collections.Hashtable Hash( BaseProp _prop, string _addKey, object _addValue ){
			var args = Hash( _prop );
			// Hashtable.Add throws on a duplicate key, so _addKey must not be delay, easetype,
			// looptype, speed or time.
			args.Add(_addKey, _addValue );
			return args;
		}
		
		static public System.Collections.Hashtable Hash( BaseProp _prop, string _addKey, object _addValue, GameObject _methodTarget, string _method, object _methodParam  ){
			var args = Hash( _prop, _addKey, _addValue );
			args.Add("oncomplete", _method );
			args.Add("oncompletetarget", _methodTarget );
			// A null parameter leaves out the oncompleteparams key entirely.
			if( _methodParam!=null ) args.Add("oncompleteparams", _methodParam );
			return args;
		}
		
		static public void MoveTo( GameObject _target, BaseProp _prop, Transform _pos, bool _isLocal  ){
			// The transform's world position is read once here, so later movement of _pos does not
			// change the destination.
			MoveTo( _target, _prop, _pos.position, _isLocal );
			
		}
		static public void MoveTo( GameObject _target, BaseProp _prop, object _pos, bool _isLocal ){
			var args = Hash( _prop, "position", _pos );
			args.Add("islocal", _isLocal );
			iTween.MoveTo( _target, args );
		}
		
		static public void MoveTo( GameObject _target, BaseProp _prop, Vector3 _pos, bool _isLocal, GameObject _methodTarget, string _method, object _methodParam ){
			var args = Hash( _prop, "position", _pos, _methodTarget, _method, _methodParam );
			args.Add("islocal", _isLocal );
			iTween.MoveTo( _target, args );
		}
		
		static public void MoveTo( GameObject _target, BaseProp _prop, Transform[] _path, GameObject _methodTarget, string _method, object _methodParam ){
			var args = Hash( _prop, "path", _path, _methodTarget, _method, _methodParam );
			iTween.MoveTo( _target, args );
		}
		
		static public void MoveTo( GameObject _target, BaseProp _prop, Transform[] _path, bool _isLocal ){
			var args = Hash( _prop, "path", _path );
			args.Add("islocal", _isLocal );
			iTween.MoveTo( _target, args );
		}
		
		static public void RotateTo( GameObject _target, BaseProp _prop, object _rot, bool _isLocal ){
			System.Collections.Hashtable args = Hash( _prop, "rotation", _rot  );
			args.Add("islocal", _isLocal );
			iTween.RotateTo( _target, args );
		}
		
		/// <summary>
		/// RotateAdd sends the value as amount, rotating by it relative to the current rotation
		/// rather than to a fixed angle.
		/// </summary>
		static public void RotateAdd( GameObject _target, BaseProp _prop, Vector3 _rot, bool _isLocal ){
			System.Collections.Hashtable args = Hash( _prop, "amount", _rot  );
			args.Add("islocal", _isLocal );
			iTween.RotateAdd( _target, args );
		}
		
		static public void RotateTo( GameObject _target, BaseProp _prop, Vector3 _rot, bool _isLocal ){
			System.Collections.Hashtable args = Hash( _prop, "rotation", _rot  );
			args.Add("islocal", _isLocal );
			iTween.RotateTo( _target, args );
		}
				
		/// <summary>
		/// The scale is sent under the scale key with islocal, like the other helpers.
		/// </summary>
		static public void ScaleTo( GameObject _target, BaseProp _prop, Vector3 _scale, bool _isLocal ){
			System.Collections.Hashtable args = Hash( _prop, "scale", _scale  );
			args.Add("islocal", _isLocal );
			iTween.ScaleTo( _target, args );
		}
	}
}
