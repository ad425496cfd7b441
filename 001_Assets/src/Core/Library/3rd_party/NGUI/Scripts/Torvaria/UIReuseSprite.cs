/*
 * Grays a sprite by halving each of its RGB channels while keeping alpha, and restores the saved
 * color when graying is turned off. For example, (1, 0.8, 0.4, 1) becomes (0.5, 0.4, 0.2, 1).
 */
using UnityEngine;

//흑백 전환이 되는 스프라이트 (잠긴 가디언, 배우지 않은 스킬 아이콘 등).
public class UIReuseSprite : UISprite
{
	static readonly Color GrayColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	[System.NonSerialized] bool mGray;
	[System.NonSerialized] Color mOriginColor = Color.white;

	public bool isGray { get { return mGray; } }

	public void GrayScale(bool _IsGray)
	{
		// A call with the current state does nothing, so the original color is saved only on the
		// change to gray and is not overwritten by the gray color.
		if (mGray == _IsGray)
			return;

		mGray = _IsGray;
		if (_IsGray)
		{
			mOriginColor = color;
			color = new Color(GrayColor.r * mOriginColor.r, GrayColor.g * mOriginColor.g, GrayColor.b * mOriginColor.b, mOriginColor.a);
		}
		else
		{
			// Any color set while the sprite was gray is replaced by the saved color here.
			color = mOriginColor;
		}
		MarkAsChanged();
	}
}
