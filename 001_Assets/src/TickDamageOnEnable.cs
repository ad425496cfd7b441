/*
 * Applies an effect shortly after the object is enabled, then repeats it every interval seconds
 * until duration ends.
 */
using UnityEngine;
using System.Collections;

namespace Torvaria
{
	public class TickDamageOnEnable : ASpecialAction
	{
		public float interval;
		public float duration;

		public bool autoDisable;

		protected virtual void OnStart()
		{
		}

		void OnEnable()
		{
			StartCoroutine(CoroutineOnEnable());
			OnStart();
		}

		IEnumerator CoroutineOnEnable()
		{
			yield return new WaitForSeconds(0.01f);

			ApplyEffect();

			// With interval at 0 or less, only the first hit fires and autoDisable never runs.
			if (interval > 0.0f)
			{
				StartCoroutine("CoroutineApplyEffect");
				StartCoroutine("CoroutineStop");
			}
		}

		void ApplyEffect()
		{
			Fensanix.Action.ActionEffectManager.Instance.ApplyEffect (CreateEffectData(), transform, (ArrayList)null);
		}

		IEnumerator CoroutineApplyEffect()
		{
			while (true)
			{
				yield return new WaitForSeconds(interval);
				ApplyEffect();
			}
		}

		IEnumerator CoroutineStop()
		{
			yield return new WaitForSeconds(duration);
			// This also ends the repeat loop. For example, interval 1 and duration 3.5 give hits
			// near 0.01, 1.01, 2.01 and 3.01 s.
			StopAllCoroutines();

			if (autoDisable)
				gameObject.SetActive(false);
		}
	}
}
