/*
 * Polls mouse button 0 each frame and broadcasts down, drag and up events with the current mouse
 * position to registered listeners. Listeners come from AddListener or from the inspector-assigned
 * array, which Start appends. Removals requested during a broadcast are queued and applied after
 * the loop, because changing the ArrayList mid-enumeration throws. AddListener is not queued, so
 * it must not be called from inside a listener callback.
 */
using UnityEngine;
using System.Collections;

namespace Fensanix
{
	[AddComponentMenu("Fensanix/Input/UserInputProcessor")]
	public class UserInputProcessor : MonoBehaviour
	{
		public interface IListener
		{
			void OnInputDown( Vector3 _point );
			void OnInputDrag( Vector3 _point );
			void OnInputUp( Vector3 _point );
		}

		public class MonoBehaviourListener : MonoBehaviour, IListener
		{
			public virtual void OnInputDown(Vector3 _point)
			{
			}

			public virtual void OnInputDrag(Vector3 _point)
			{
			}

			public virtual void OnInputUp(Vector3 _point)
			{
			}
		}

		ArrayList internalListeners = new ArrayList();
		public MonoBehaviourListener[] listeners;

		public void AddListener( IListener _listener )
		{
			internalListeners.Add( _listener );
		}

		public void RemoveListener( IListener _listener )
		{
			// A listener removed during a broadcast still receives the current event if it comes
			// later in the list.
			if( broadcast ) {
				removeWaiters.Add(_listener);
				return;
			}
			internalListeners.Remove(_listener);
		}

		public bool Contains( IListener _listener )
		{
			return internalListeners.Contains(_listener);
		}

		void Start()
		{
			// Inspector listeners are appended in Start, so listeners registered in other
			// components' Awake come first in broadcast order.
			if( listeners == null ) return;
			foreach( MonoBehaviourListener listener in listeners ) {
				internalListeners.Add( listener );
			}
		}

		/// <summary>
		/// Holds removals requested during a broadcast; it is emptied after each broadcast.
		/// </summary>
		ArrayList removeWaiters = new ArrayList();
		void CheckRemoveWaiters()
		{
			foreach( IListener listener in removeWaiters ) {
				internalListeners.Remove( listener );
			}
			removeWaiters.Clear();
		}

		private bool broadcast = false;
		void BroadcastSignalInputDown( Vector3 _point )
		{
			broadcast = true;
			foreach( IListener listener in internalListeners ) {
				listener.OnInputDown( _point );
			}
			broadcast = false;

			CheckRemoveWaiters();
		}

		void BroadcastSignalInputDrag( Vector3 _point )
		{
			broadcast = true;
			foreach( IListener listener in internalListeners ) {
				listener.OnInputDrag( _point );
			}
			broadcast = false;

			CheckRemoveWaiters();
		}

		void BroadcastSignalInputUp( Vector3 _point )
		{
			broadcast = true;
			foreach( IListener listener in internalListeners ) {
				listener.OnInputUp( _point );
			}
			broadcast = false;

			CheckRemoveWaiters();
		}

		bool inputDown = false;
		void Update()
		{
			// The press frame sends only Down and returns, so the first Drag arrives on the
			// following frame.
			if( Input.GetMouseButtonDown(0) ) {
				this.BroadcastSignalInputDown( GetCurrentPoint() );
				inputDown = true;
				return;
			}
			// Drag is sent on every held frame, even if the pointer has not moved. Up is sent only
			// for presses whose Down this component saw.
			if( inputDown ) {
				if( Input.GetMouseButton(0) ) {
					this.BroadcastSignalInputDrag( GetCurrentPoint() );
					
				}
				if( Input.GetMouseButtonUp(0) ) {
					this.BroadcastSignalInputUp( GetCurrentPoint() );
					
					inputDown = false;
				}
			}
		}

		public Vector3 GetCurrentPoint()
		{
			return Input.mousePosition;
		}
	}
}
