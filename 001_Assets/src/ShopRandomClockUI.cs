/*
 * Shows a clock and its current value. The onTimer coroutine refreshes both labels once a second
 * and, while current is below currentMax, reloads current from skillPoint and writes it back.
 * OnDisable stops that coroutine by name.
 */
using System.Collections;
using UnityEngine;
using Torvaria;

namespace Torvaria
{
	public class ShopRandomClockUI : MonoBehaviour
	{
		public GameObject textObj;
		public Clock clock;

		public ShopRandomClockUI()
		{
		}

		private void Init()
		{
		}

		private void OnEnable()
		{
			Init();
		}

		private void OnDisable()
		{
			StopCoroutine("onTimer");
		}

		private IEnumerator onTimer()
		{
			string time = string.Empty;
			while (true)
			{
				// An empty time shows nothing; any other time is wrapped in parentheses.
				clock.gameObject.GetComponent<UILabel>().text = time == string.Empty ? time : "(" + time + ")";
				textObj.GetComponent<UILabel>().text = clock.current.ToString();
				yield return new WaitForSeconds(1.0f);
				if (clock.current < clock.currentMax)
				{
					clock.current = References._GamerData.skillPoint;
					time = clock.GetTime();
					References._GamerData.skillPoint = clock.current;
				}
			}
		}
	}
}
