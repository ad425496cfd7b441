/*
 * Scrolls a label sideways as a marquee when its printed text is wider than width. CheckStartAnim
 * measures the text and either resets the position or starts a coroutine that moves this transform
 * left at speed per second, wrapping back to restartPosX. An inactive object defers the start to
 * OnEnable, and disabling a running marquee re-arms it.
 */
using UnityEngine;
using System.Collections;

namespace Torvaria
{
	public class ScrollStageInfo : MonoBehaviour
	{
		public float width;
		public float restartPosX;
		public float speed;

		float destination;
		bool startOnEnable = false;
		bool play = false;

		public void CheckStartAnim(UILabel _label)
		{
			_label.UpdateNGUIText();

			if (_label.printedSize.x < width)
			{
				Unset();
				return;
			}

			// For a printed width of 300 the wrap point is x = -301, one unit past the full text
			// length.
			destination = -(_label.printedSize.x + 1);
			if (!gameObject.activeInHierarchy)
			{
				startOnEnable = true;
				return;
			}

			Set();
		}

		void Unset()
		{
			StopAllCoroutines();
			transform.localPosition = new Vector3(0, 0, 0);
			play = false;
		}

		void Set()
		{
			StopAllCoroutines();
			StartCoroutine("CoroutineAnim");
			play = true;
		}

		IEnumerator CoroutineAnim()
		{
			while (true)
			{
				yield return null;
				Vector3 newPos = transform.localPosition;
				newPos.x -= Time.deltaTime * speed;
				if (newPos.x < destination)
				{
					newPos.x = restartPosX;
				}
				transform.localPosition = newPos;
			}
		}

		void OnEnable()
		{
			if (!startOnEnable)
			{
				return;
			}

			Set();
			startOnEnable = false;
		}

		void OnDisable()
		{
			if (play)
			{
				startOnEnable = true;
			}
			Unset();
		}
	}
}
