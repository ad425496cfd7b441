/*
 * Relays Unity's Start, per-frame Update and level-load callbacks to registered Listener objects,
 * and runs delayed work as coroutines on this component. The first instance whose Awake runs
 * becomes the static Inst; later instances leave it unchanged and only relay to their own lists.
 * Delays are counted in seconds or in frames, and the FunctionCollection and SendMessage variants
 * can repeat by starting a fresh coroutine after each call. Inst is null until some instance has
 * run Awake, so callers must not use it earlier.
 */
using UnityEngine;
using System.Collections;

namespace Fensanix
{
	[AddComponentMenu("Fensanix/Management/MBFunctions")]
	public class MonoBehaviourFunctions : MonoBehaviour
	{
		static MonoBehaviourFunctions instMonoBehaviourFunctions = null;
		public static MonoBehaviourFunctions Inst
		{
			get
			{
				return instMonoBehaviourFunctions;
			}
		}

		ArrayList listeners = new ArrayList();
		public class Listener
		{
			public virtual void Start()
			{
			}

			public virtual void Update( float _delta )
			{
			}

			public virtual void OnLevelWasLoaded()
			{
			}
		}

		public void AddListener( Listener _listener )
		{
			listeners.Add( _listener );
		}

		public void RemoveListener( Listener _listener )
		{
			listeners.Remove(_listener);
		}

		void Awake()
		{
			// Keeps the first instance; a second component does not replace it.
			if( instMonoBehaviourFunctions != null ) return;
			instMonoBehaviourFunctions = this;
		}

		void Start()
		{
			// Listeners added after this Start never receive Start. Adding or removing a listener
			// from inside any of these callbacks changes the ArrayList mid-loop, and its
			// enumerator then throws.
			foreach( Listener listener in listeners ) {
				listener.Start();
			}
		}

		void Update()
		{
			foreach( Listener listener in listeners ) {
				// Time.deltaTime is scaled time, so listeners get a delta of 0 while
				// Time.timeScale is 0.
				listener.Update( Time.deltaTime );
			}
		}

		void OnLevelWasLoaded( int _level )
		{
			foreach( Listener listener in listeners ) {
				listener.OnLevelWasLoaded();
			}
		}

		IEnumerator CoroutineBaseFuncAfterSeconds( float _seconds, Util.BaseDelegate _func )
		{
			// WaitForSeconds counts scaled game time, so every delay here stretches with
			// Time.timeScale and stalls while it is 0.
			yield return new WaitForSeconds(_seconds);
			_func();
		}
		public void BaseFuncAfterSeconds( float _seconds, Util.BaseDelegate _func )
		{
			StartCoroutine( CoroutineBaseFuncAfterSeconds( _seconds, _func ) );
		}

		IEnumerator CoroutineFunctionCallAfterSeconds( float _seconds, FunctionCollection.Helper _helper, bool _loop )
		{
			yield return new WaitForSeconds(_seconds);
			_helper.CallFunction();

			// Repeats by starting a new coroutine after each call. With _seconds of 2 the helper
			// runs at 2, 4, 6 seconds and so on, until this component's coroutines are stopped or
			// it is disabled or destroyed.
			if( _loop ) {
				FunctionCallAfterSeconds( _seconds, _helper, _loop );
			}
		}
		public void FunctionCallAfterSeconds( float _seconds, FunctionCollection.Helper _helper, bool _loop )
		{
			StartCoroutine( CoroutineFunctionCallAfterSeconds( _seconds, _helper, _loop ) );
		}

		IEnumerator CoroutineSendMessageAtferSeconds( float _seconds, GameObject _target, string _functionName, object _param, bool _loop )
		{
			yield return new WaitForSeconds(_seconds);
			_target.SendMessage(_functionName, _param);
			if( _loop ) {
				SendMessageAfterSeconds( _seconds, _target, _functionName, _param, _loop );
			}
		}
		public void SendMessageAfterSeconds( float _seconds, GameObject _target, string _functionName, object _param, bool _loop )
		{
			StartCoroutine( CoroutineSendMessageAtferSeconds( _seconds, _target, _functionName, _param, _loop ) );
		}

		/// <summary>
		/// Static so the overload below can run it on any MonoBehaviour, which ties the coroutine's
		/// lifetime to that object instead of this one.
		/// </summary>
		static IEnumerator CoroutineCallFuncAfterSeconds( float _seconds, Util.BaseDelegateParams _func, params object[] _params )
		{
			yield return new WaitForSeconds(_seconds);
			_func(_params);
		}
		public void CallFuncAfterSeconds( float _seconds, Util.BaseDelegateParams _func, params object[] _params )
		{
			StartCoroutine( CoroutineCallFuncAfterSeconds( _seconds, _func, _params ) );
		}

		public static void CallFuncAfterSeconds( MonoBehaviour _target, float _seconds, Util.BaseDelegateParams _func, params object[] _params )
		{
			_target.StartCoroutine( CoroutineCallFuncAfterSeconds( _seconds, _func, _params ) );
		}

		IEnumerator CoroutineCallFuncOnNextFrame( int _num, Util.BaseDelegateParams _func, params object[] _params )
		{
			// _num of 1 resumes on the next frame. _num of 0 or less skips the loop, so _func runs
			// at once inside StartCoroutine.
			for( int i = 0; i < _num; ++i ) {
				yield return null;
			}

			_func( _params );
		}
		public void CallFuncOnNextFrame( Util.BaseDelegateParams _func, params object[] _params )
		{
			CallFuncAfterFrames( 1, _func, _params );
		}

		public void CallFuncAfterFrames( int _num, Util.BaseDelegateParams _func, params object[] _params )
		{
			StartCoroutine( CoroutineCallFuncOnNextFrame( _num, _func, _params ) );
		}

		IEnumerator CoroutineDestroyGameObjectDelayed( GameObject _go, float _delay )
		{
			yield return new WaitForSeconds( _delay );
			// Deactivates first so the object stops updating and rendering immediately, because
			// Destroy only takes effect at the end of the frame.
			_go.SetActive(false);
			Destroy( _go );
		}
		public void DestroyGameObjectDelayed( GameObject _go, float _delay )
		{
			StartCoroutine( CoroutineDestroyGameObjectDelayed( _go, _delay ) );
		}
	}
}
