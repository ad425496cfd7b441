/*
 * On enable, activates one child picked by name order: the first one normally, the second in hard
 * mode, clamped to the last child. With children "A" and "B", hard mode picks "B"; with only "A",
 * it still picks "A". If References.Inst is not set yet, the choice waits one frame.
 */
using System;
using UnityEngine;
using System.Collections;

namespace Torvaria
{
	public class CampaignModeSelector : MonoBehaviour
	{
		GameObject[] children;

		void Select()
		{
			Fensanix.Util.CheckCondition(References.Inst != null);
			Fensanix.Util.CheckCondition(transform.childCount > 0);
			children = new GameObject[transform.childCount];
			int i = 0;
			foreach (Transform child in transform) {
				children[i++] = child.gameObject;
			}

			Array.Sort(children, (x, y) => { return x.name.CompareTo(y.name); });
			int selected = 0;
			if (Define.Value.IsHardMode()) {
				selected = 1;
			}

			children[Mathf.Min(transform.childCount - 1,
                      selected)].SetActive(true);
		}

		IEnumerator CoroutineSelect()
		{
			yield return null;
			Select();
		}

		void OnEnable()
		{
			if (References.Inst == null) {
				StartCoroutine(CoroutineSelect());
			}
			else {
				Select();
			}
		}
	}
} // Torvaria
