/*
 * After CenterOn starts the SpringPanel, the scroll view jumps straight to the spring's target and
 * the spring is switched off. A null target falls back to the base Recenter.
 */
using UnityEngine;

//UICenterOnChild 에 바로(스프링 없이) 가운데로 맞추는 Recenter(Transform) 를 더했다.
public class UIReuseCenterOnChild : UICenterOnChild
{
	public void Recenter(Transform _Target)
	{
		if (_Target == null)
		{
			Recenter();
			return;
		}

		CenterOn(_Target);

		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(transform);
		if (sv == null)
			return;

		SpringPanel sp = sv.GetComponent<SpringPanel>();
		if (sp != null && sp.enabled)
		{
			// This moves by the distance left to the target, so the view ends where the spring
			// would have stopped.
			sv.MoveRelative(sp.target - sv.transform.localPosition);
			sp.enabled = false;
		}
	}
}
