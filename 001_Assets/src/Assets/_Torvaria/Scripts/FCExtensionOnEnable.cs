/*
 * On each enable, waits 0.01 s in a coroutine and then runs the ExtensionFunction; Call also lets
 * other code run it directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Extension;

namespace Torvaria
{
	public class FCExtensionOnEnable : MonoBehaviour
	{
		public Extension.ExtensionFunction functions;
		
		private IEnumerator CoroutineCall()
		{
			yield return new WaitForSeconds(0.01f);
			Call();
		}

		public void Call()
		{
			functions.Call();
		}
		
		private void OnEnable()
		{
			StartCoroutine(CoroutineCall());
		}
	}
}
