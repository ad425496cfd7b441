/*
 * On each enable, runs the inherited FCHelperEX list after a 0.01 s coroutine wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Torvaria
{
	public class FCHelperOnEnable : FCHelperOnEvent
	{
		IEnumerator CoroutineCall()
		{
			yield return new WaitForSeconds(0.01f);
			Call();
		}

		void OnEnable()
		{
			StartCoroutine(CoroutineCall());
		}
	}
}
