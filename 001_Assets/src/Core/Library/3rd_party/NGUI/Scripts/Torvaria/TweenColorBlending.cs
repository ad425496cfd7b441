/*
 * Tints every renderer material under this object between the material's original color and `to`
 * as the tween factor moves. Do plays the tween once, forward from 0, or backward from 1 when
 * revert is set. Cache records the materials and their colors on first use and never rebuilds
 * them.
 */
using UnityEngine;
using System.Collections.Generic;

//오브젝트(캐릭터)의 렌더러 색을 to 색으로 섞었다가 (revert 면 to 에서 원래 색으로) 돌리는 트윈.
public class TweenColorBlending : UITweener
{
	public Color	to = Color.red;
	public bool		revert = false;

	[System.NonSerialized] List<Material>	mMaterials;
	[System.NonSerialized] List<Color>		mOrigins;

	void Cache()
	{
		// After the first call the lists are fixed, so renderers added later are not tinted.
		if (mMaterials != null)
			return;

		mMaterials = new List<Material>();
		mOrigins = new List<Color>();
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			if (r == null || r.material == null)
				continue;
			// Reading r.material gives each renderer its own material instance, so shared
			// materials on other objects are not tinted.
			mMaterials.Add(r.material);
			mOrigins.Add(r.material.color);
		}
	}

	//한번 실행한다.
	public void Do()
	{
		Cache();
		style = Style.Once;
		tweenFactor = revert ? 1f : 0f;
		Play(!revert);
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		Cache();
		for (int i = 0; i < mMaterials.Count; ++i)
			mMaterials[i].color = Color.Lerp(mOrigins[i], to, factor);
	}
}
