/*
 * A label button that toggles between on and off. OnClick flips the state, sets the sprite to
 * mOnSprite or mOffSprite, and passes the new state to the stored callback. Init puts the button
 * back to off without calling the callback.
 */
using UnityEngine;

//누를 때마다 켜짐/꺼짐이 바뀌는 라벨 버튼.. 바뀔 때 Click(켜짐) 을 부른다.
public class UIButtonLabel : MonoBehaviour
{
	public delegate void Click(bool _IsClick);

	public UILabel		mLabel;
	public UISprite		mSprite;
	public string		mOnSprite = "ButtonC";
	public string		mOffSprite = "ButtonE";

	private Click	mClickEvent;
	private bool	mIsClick;

	public bool IsClick { get { return mIsClick; } }

	//눌리지 않은 상태로 되돌린다.
	public void Init()
	{
		mIsClick = false;
		SetSprite(false);
	}

	public void Init(string _Label, Click _ClickEvent)
	{
		mClickEvent = _ClickEvent;
		SetLabel(_Label);
		// The callback is stored before the reset, but Init does not call it, so setting up a
		// button fires no event.
		Init();
	}

	public void SetLabel(string _Label)
	{
		if (mLabel != null)
			mLabel.text = _Label;
	}

	public void SetSprite(bool _IsOn)
	{
		if (mSprite != null)
			mSprite.spriteName = _IsOn ? mOnSprite : mOffSprite;
	}

	public void SetActive(bool _IsActive)
	{
		gameObject.SetActive(_IsActive);
	}

	public void OnClick()
	{
		mIsClick = !mIsClick;
		SetSprite(mIsClick);

		// The callback is optional, so a button with no callback still toggles its look.
		if (mClickEvent != null)
			mClickEvent(mIsClick);
	}
}
