/*
 * When this object receives OnSignal, it sends that same message, by its reflected method name, to
 * each direct child.
 */
using UnityEngine;
using System.Reflection;

namespace Torvaria
{
	public class BroadcastMessage : MonoBehaviour {
		private void Call(string _func) {
			foreach(Transform i in transform) {
				i.SendMessage(_func);
			}
		}

		void OnSignal() {
			Call(MethodBase.GetCurrentMethod().Name);
		}
	}
}
