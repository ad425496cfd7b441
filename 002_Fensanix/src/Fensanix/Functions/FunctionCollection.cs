/*
 * Dispatches named actions to private instance methods of the single FunctionCollection. Call
 * looks up Param.function by reflection, caches the bound delegate in a Hashtable and invokes it
 * with the Param. Each action takes its targets from param1, mostly GameObjects, and its arguments
 * from the string param2, which many actions split on commas. Timed actions run their coroutines
 * through MonoBehaviourFunctions.Inst, so that component must already exist. Helper is a
 * serializable Param that triggers itself through a replaceable static delegate. MBaseCustomFuncs
 * lets a MonoBehaviour subclass plug its own private methods into the CustomFunction action.
 */
using UnityEngine;
using System.Collections;

namespace Fensanix
{
	public class FunctionCollection
	{
		public static FunctionCollection Inst
		{
			get
			{
				return sInstFuctionCollection;
			}
			// Can be set once, from within the assembly; Util.CheckCondition is applied to confirm
			// it is still unset.
			internal set
			{
				Util.CheckCondition( sInstFuctionCollection == null );
				sInstFuctionCollection = value;
			}
		}

		public delegate void FunctionType( Param _param );

		event FunctionType customFuncs;
		public void RegisterCustomFunc( FunctionType _customFunc )
		{
			customFuncs += _customFunc;
		}

		public void Call( Param _param )
		{
			FunctionType func = GetFunction( _param );
			func( _param );
		}

		FunctionType GetFunction( Param _param )
		{
			// The Hashtable indexer returns null for a missing key, so each name reaches
			// reflection only on its first use.
			FunctionType func = cachedFuctions[_param.function] as FunctionType;
			if( func == null ) {
				return AddFunction(_param.function);
			}
			return func;
		}

		FunctionType AddFunction( string _funcName )
		{
			// Only non-public instance methods match, so actions must stay private and take
			// exactly one Param. A name such as _ResetTimeScale is found, but CreateDelegate
			// throws because its signature differs.
			System.Reflection.MethodInfo method = GetType().GetMethod(_funcName, 
				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			if( method == null ) {
				throw new System.Exception( "Can't find function. (name: " + _funcName + ")" );
			}
			FunctionType func = (FunctionType)System.Delegate.CreateDelegate(typeof(FunctionType), this, method);
			cachedFuctions.Add( _funcName, func );
			return func;
		}

		void SetActive( Param _param )
		{
			// The foreach casts each param1 element to GameObject, so any other Unity object in
			// the array throws InvalidCastException.
			foreach( GameObject go in _param.param1 ) {
				go.SetActive( System.Convert.ToInt32(_param.param2) > 0 );
			}
		}

		void SwitchActive( Param _param )
		{
			foreach( GameObject go in _param.param1 ) {
				go.SetActive(go.activeSelf == false);
			}
		}

		void EnableAllComponents( Param _param )
		{
			bool enable = System.Convert.ToInt32(_param.param2) > 0;
			foreach( GameObject go in _param.param1 ) {
				// Only MonoBehaviour scripts on the object itself are toggled. Colliders,
				// renderers and children are left alone.
				MonoBehaviour[] m_behaviours = go.GetComponents<MonoBehaviour>();
				foreach( MonoBehaviour mb in m_behaviours ) {
					mb.enabled = enable;
				}
			}
		}

		void EnableNavMeshObstacle( Param _param )
		{
			bool enable = System.Convert.ToInt32(_param.param2) > 0;
			foreach( GameObject go in _param.param1 ) {
				go.GetComponent<UnityEngine.NavMeshObstacle>().enabled = enable;
			}
		}

		/// <summary>
		/// Takes no Param so it can serve as the zero-argument callback for BaseFuncAfterSeconds.
		/// It cannot be called by name through Call.
		/// </summary>
		void _ResetTimeScale()
		{
			Time.timeScale = 1f;
		}

		void ResetTimeScale( Param _param )
		{
			_ResetTimeScale();
		}

		static protected readonly char sep = ',';

		void SetTimeScale( Param _param )
		{
			// param2 is "scale" or "scale,seconds". For "0.5,3" the scale becomes 0.5 and resets
			// to 1 after 3 scaled seconds, which is about 6 real seconds. With a scale of 0 the
			// reset never fires.
			string[] strs = _param.param2.Split(sep);
			Time.timeScale = System.Convert.ToSingle( strs[0] );
			if( strs.Length == 2 ) {
				MonoBehaviourFunctions.Inst.BaseFuncAfterSeconds(System.Convert.ToSingle(strs[1]), _ResetTimeScale );
			}
		}

		void SendMessageAll( Param _param )
		{
			foreach( GameObject go in _param.param1 ) {
				go.SendMessage(_param.param2);
			}
		}

		/// <summary>
		/// Chooses its form by the number of targets. With three or more objects it broadcasts
		/// param2 to all of them with no argument. With exactly two, it calls param2 on the first
		/// object and passes the second as the argument. With one, param2 is read as "method" or
		/// "method,value".
		/// </summary>
		void SendMessage( Param _param )
		{
			object msg = null;
			string func = "";
			if( _param.param1.Length > 1 ) {
				if( _param.param1.Length > 2 ) {
					SendMessageAll( _param );
					return;
				}
				msg = _param.param1[1];
				func = _param.param2;
			}
			else {
				string[] strs = _param.param2.Split(sep);
				if( strs.Length > 1 ) {
					Util.CheckCondition(strs.Length == 2, _param.param1[0].name);
					int _msgInt;
					float _msgFloat;
					bool _msgBool;
					// The argument type is tried in the order int, float, bool, string: "5" sends
					// an int, "2.5" a float (parsed in the current culture), "true" a bool and
					// "abc" a string.
					if( int.TryParse( strs[1], out _msgInt ) ) {
						msg = _msgInt;
					}
					else if( float.TryParse( strs[1], out _msgFloat ) ) {
						msg = _msgFloat;
					}
					else if( bool.TryParse( strs[1], out _msgBool ) ) {
						msg = _msgBool;
					}
					else {
						msg = strs[1];
					}
					func = strs[0];
				}
				else {
					func = _param.param2;
				}
			}
		
			GameObject obj = _param.param1[0] as GameObject;
			obj.SendMessage(func, msg);

		}

		internal AudioSource GetAudioSource( Object _param )
		{
			// Accepts an AudioSource directly or a GameObject. For a GameObject it looks on the
			// object first and then in its children. Anything else yields null.
			AudioSource source = _param as AudioSource;
			if( source == null ) {
				GameObject obj = _param as GameObject;
				if( obj ) {
					source = obj.GetComponent<AudioSource>();
					if( source == null ) {
						source = obj.GetComponentInChildren<AudioSource>();
					}
				}
			}
			return source;
		}

		void PlaySound( Param _param )
		{
			AudioSource source = GetAudioSource(_param.param1[0]);
			// A second object in param1 is used as the clip. Otherwise param2 is a Resources path,
			// loaded on every call.
			if( _param.param1.Length > 1 ) {
				source.clip = _param.param1[1] as AudioClip;
			}
			else {
				source.clip = (AudioClip)Resources.Load( _param.param2, typeof(AudioClip) );
			}
			source.Play();
		}

		void SetAnimSpeed( Param _param )
		{
			// param2 is "clip,speed". For example, "Run,2" sets clip Run to double speed on each
			// target's own Animation component, which must contain that clip.
			string[] strs = _param.param2.Split(sep);
			Util.CheckCondition(strs.Length == 2);
			float speed = System.Convert.ToSingle(strs[1]);
			foreach( GameObject go in _param.param1 ) {
				go.GetComponent<Animation>()[strs[0]].speed = speed;
			}
		}

		void StopAnim( Param _param )
		{
			foreach( GameObject go in _param.param1 ) {
				Animation[] anims = go.GetComponentsInChildren<Animation>();
				foreach( Animation anim in anims ) {
					anim.Stop();
				}
			}
		}

		void PlayAnim( Param _param )
		{
			foreach( GameObject go in _param.param1 ) {
				Animation anim = go.GetComponent<Animation>();
				// Falls back to the first Animation in the children when the object has none of
				// its own.
				if( anim == null ) {
					anim = go.GetComponentInChildren<Animation>();
				}
				anim.Play( _param.param2 );
			}
		}

		void CrossFade( Param _param )
		{
			foreach( GameObject go in _param.param1 ) {
				Animation anim = go.GetComponent<Animation>();
				anim.CrossFade(_param.param2);
			}
		}

		void ChildrenCrossFade( Param _param )
		{
			foreach( GameObject go in _param.param1 ) {
				Animation[] anims = go.GetComponentsInChildren<Animation>();
				foreach( Animation anim in anims ) {
					anim.CrossFade(_param.param2);
				}
			}
		}

		void AddRigidbody( Param _param )
		{
			foreach( GameObject go in _param.param1 ) {
				go.AddComponent<Rigidbody>();
			}
		}

		void EnableCollider( Param _param )
		{
			// Any nonzero value enables here, so "-1" enables, whereas SetActive treats it as off.
			bool enable = System.Convert.ToInt32(_param.param2) == 0 ? false : true;
			foreach( GameObject go in _param.param1 ) {
				// Only the first Collider found, on the object or else in its children, is
				// toggled.
				go.GetComponentInChildren<Collider>().enabled = enable;
			}
		}

		void EnableNavMeshAgent( Param _param )
		{
			bool enable = System.Convert.ToInt32(_param.param2) == 0 ? false : true;
			foreach( GameObject go in _param.param1 ) {
				go.GetComponent<NavMeshAgent>().enabled = enable;
			}
		}

		void EnableAllNavMeshAgent( Param _param )
		{
			bool enable = System.Convert.ToInt32(_param.param2) == 0 ? false : true;
			foreach( GameObject go in _param.param1 ) {
				NavMeshAgent[] agents = go.GetComponentsInChildren<NavMeshAgent>();
				foreach( NavMeshAgent agent in agents ) {
					agent.enabled = enable;
				}
			}
		}

		void SetTransform( Param _param )
		{
			// param1 must be [target, reference]. The target takes the reference's world position
			// and rotation; its scale is unchanged.
			Util.CheckCondition( _param.param1.Length == 2 );
			GameObject target = _param.param1[0] as GameObject;
			GameObject go = _param.param1[1] as GameObject;

			target.transform.position = go.transform.position;
			target.transform.rotation = go.transform.rotation;			
		}

		void SetTransformInChildren( Param _param )
		{
			Util.CheckCondition( _param.param1.Length == 2 );
			GameObject targetRoot = _param.param1[0] as GameObject;
			GameObject go = _param.param1[1] as GameObject;
			// Iterating a Transform yields direct children only, and every child ends up at the
			// same pose.
			foreach( Transform child in targetRoot.transform ) {
				child.position = go.transform.position;
				child.rotation = go.transform.rotation;
			}
		}

		void EnableComponent( Param _param )
		{
			string[] strs = _param.param2.Split(sep);
			Util.CheckCondition(strs.Length == 2);

			// param2 is "TypeName,flag". The component is looked up by type name on each target
			// and must be a MonoBehaviour.
			bool enable = (System.Convert.ToInt32(strs[1]) > 0);

			foreach( GameObject go in _param.param1 ) {
				(go.GetComponent(strs[0]) as MonoBehaviour).enabled = enable;
			}
		}

		IEnumerator CoroutineUpdateFov( Camera _cam, float _fov, float _speed )
		{
			float curFov = _cam.fieldOfView;
			// The rate is the whole FOV gap times _speed, so the move takes 1/_speed scaled
			// seconds whatever the distance. From 60 to 30 with _speed 2, the rate is -60 per
			// second and the move lasts 0.5 s.
			float speed = (Mathf.Max(curFov, _fov) - Mathf.Min(curFov, _fov)) * _speed;
			if( curFov > _fov ) {
				speed = -speed;
			}

			for( ; ; ) {
				float prevFov = curFov;
				curFov += Time.deltaTime * speed;

				// The product of the distances before and after a step is zero or negative once
				// the step reaches or crosses _fov. The camera then snaps exactly to _fov and the
				// loop ends; it also ends at once if the camera is already at _fov.
				if( (prevFov - _fov) * (curFov - _fov) <= 0 ) {
					_cam.fieldOfView = _fov;
					break;
				}
				else {
					_cam.fieldOfView = curFov;
				}
				yield return null;
			}
		}

		void ChangeFOV( Param _param )
		{
			string[] strs = _param.param2.Split(sep);
			Util.CheckCondition( strs.Length == 2 );
			Camera cam = null;
			// With no target object, the main camera is used.
			if( _param.param1.Length != 0 ) {
				cam = (_param.param1[0] as GameObject).GetComponent<Camera>();
			}
			else {
				cam = Camera.main;
			}

			float fov = System.Convert.ToSingle(strs[0]);
			float speed = System.Convert.ToSingle(strs[1]);
			// Runs on MonoBehaviourFunctions.Inst because this class is not a MonoBehaviour and
			// cannot own coroutines.
			MonoBehaviourFunctions.Inst.StartCoroutine( CoroutineUpdateFov( cam, fov, speed ) );
		}

		void LoadLevel( Param _param )
		{
			Application.LoadLevel( System.Convert.ToInt32(_param.param2) );
		}

		void Instantiate( Param _param )
		{
			// param1[0] is the template to clone. param2 is "type" or "type,dx,dy,dz", and the
			// offsets are added to the clone's local position.
			GameObject newObj = GameObject.Instantiate( _param.param1[0] ) as GameObject;
			string[] strs = _param.param2.Split(sep);
			if( strs.Length == 4 ) {
				Vector3 v = newObj.transform.localPosition;
				v.x += System.Convert.ToSingle( strs[1] );
				v.y += System.Convert.ToSingle( strs[2] );
				v.z += System.Convert.ToSingle( strs[3] );
				newObj.transform.localPosition = v;
			}
			if( _param.param1.Length == 1 ) {
				return;
			}
			// With a second object but an empty param2, the clone keeps the template's pose.
			if( _param.param2 == "" ) {
				return;
			}
			string _type = "";
			if( strs.Length == 0 ) {
				_type = _param.param2;
			}
			else {
				_type = strs[0];
			}

			GameObject that = _param.param1[1] as GameObject;
			// Type "1" attaches the clone under the second object via Util.AttachToParent; any
			// other type adds that object's world position. For example, "0,0,1,0" lifts the clone
			// by 1 and then shifts it by the anchor's position.
			if( _type == "1" ) {
				Util.AttachToParent( that.transform, newObj.transform );
			}
			else {
				newObj.transform.position += that.transform.position;
			}
		}

		void InstantiateResource( Param _param )
		{
			string[] strs = _param.param2.Split(sep);
			if( strs.Length != 2 ) {
				return;
			}

			// param2 must be "resourcePath,type", or nothing is loaded. Type "0" offsets the clone
			// by param1[0]'s position; any other value attaches the clone under that object.
			GameObject newObj = GameObject.Instantiate(Resources.Load<GameObject>(strs[0])) as GameObject;
			string _type = strs[1];
			GameObject that = _param.param1[0] as GameObject;
			if( _type == "0" ) {
				newObj.transform.position += that.transform.position;
			}
			else {
				Util.AttachToParent(that.transform, newObj.transform);
			}
		}

		void CustomFunction( Param _param )
		{
			// Does nothing until a handler has been registered through RegisterCustomFunc;
			// registered handlers all receive the same Param.
			if( customFuncs != null ) {
				customFuncs( _param );
			}
		}

		/// <summary>
		/// Maps each action name to its bound delegate and is filled lazily by AddFunction.
		/// </summary>
		System.Collections.Hashtable cachedFuctions = new System.Collections.Hashtable();
#region NON-MONO
		static FunctionCollection sInstFuctionCollection = null;
#endregion
		/// <summary>
		/// Shared argument record for every action: function names the method, param1 holds the
		/// target objects, and param2 holds string arguments.
		/// </summary>
		public class Param
		{
			public string function;
			public Object[] param1;
			public string param2;
		}

		[System.Serializable]
		public class Helper : Param
		{
			public delegate void CallFunc( Helper _param );
			static public void CallBase( Helper _param )
			{
				FunctionCollection.Inst.Call(_param);
			}
			
			/// <summary>
			/// Routes each Helper's CallFunction to FunctionCollection.Inst.Call unless code in the
			/// same assembly assigns another delegate, which then applies to every Helper.
			/// </summary>
			static internal CallFunc func = CallBase;
			public void CallFunction()
			{
				func(this);
			}
		}

		/// <summary>
		/// Init must run once FunctionCollection.Inst exists. After that, a CustomFunction whose
		/// param2 is "Name,args" runs this component's private method Name with the remaining args.
		/// Calling Init twice registers the handler twice, so each call then runs twice.
		/// </summary>
		public class MBaseCustomFuncs : MonoBehaviour
		{
			static protected readonly char sep = FunctionCollection.sep;

			public void Init()
			{
				FunctionCollection.Inst.RegisterCustomFunc( new FunctionType(OnFunc) );
			}

			System.Collections.Hashtable cachedFuctions = new System.Collections.Hashtable();
			FunctionCollection.FunctionType GetFunction( string _funcName )
			{
				FunctionCollection.FunctionType func = cachedFuctions[_funcName] as FunctionCollection.FunctionType;
				if( func == null ) {
					return AddFunction(_funcName);
				}
				return func;
			}
		
			FunctionCollection.FunctionType AddFunction( string _funcName )
			{
				// GetType() returns the runtime subclass, so its private methods are found.
				// Private methods declared on intermediate base classes are not returned by this
				// lookup.
				System.Reflection.MethodInfo method = GetType().GetMethod(_funcName, 
				                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				if( method == null ) {
					throw new System.Exception( "Can't find function. (name: " + _funcName + ")" );
				}
				FunctionCollection.FunctionType func = (FunctionCollection.FunctionType)System.Delegate.CreateDelegate(typeof(FunctionCollection.FunctionType), this, method);
				cachedFuctions.Add( _funcName, func );
				return func;
			}

			void OnFunc( Param _p )
			{
				// For "Heal,10,2" the method Heal gets param2 "10,2" and the same param1. A bare
				// "Heal" gets an empty string. TrimEnd also drops trailing empty arguments, so
				// "Heal,10," yields "10".
				string[] strs = _p.param2.Split(sep);
			
				string funcName = strs[0];
				
				Param p = new Param();
				p.param1 = _p.param1;
				p.param2 = "";
				for( int i = 1; i < strs.Length; ++i ) {
					p.param2 += strs[i] + sep;
				}
				p.param2 = p.param2.TrimEnd(sep);
				GetFunction( funcName ).Invoke( p );
			}
		}
	}
}
