/*
 * Shows a 90-second countdown in the clock's label while enabled. Each enable resets the clock and
 * starts a coroutine that formats the remaining seconds once per second, putting non-empty text in
 * parentheses.
 */
using UnityEngine;
using System.Collections;

namespace Torvaria
{
	public class ArenaClockUI : MonoBehaviour
	{
		public Clock clock;

		int second = 90;

		void OnEnable()
		{
			second = 90;
			clock.current = 0;
			clock.currentMax = 999;
			clock.limitSecondTime = 90f;
			StartCoroutine("onTimer");
		}

		void OnDisable()
		{
			StopCoroutine("onTimer");
		}

		IEnumerator onTimer()
		{
			string time = string.Empty;
			while (true)
			{
				time = clock.GetTime(second);
				clock.gameObject.GetComponent<UILabel>().text = time == string.Empty ? time : "(" + time + ")";
				yield return new WaitForSeconds(1f);
				second--;
			}
		}
	}
}
