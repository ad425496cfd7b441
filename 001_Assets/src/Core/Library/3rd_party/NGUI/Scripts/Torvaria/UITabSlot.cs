using UnityEngine;

//탭 버튼.. Init 으로 번호, 이름, 클릭 이벤트를 정하고 누르면 Click(번호) 를 부른다.
public class UITabSlot : MonoBehaviour
{
	public delegate void Click(int _Index);

	public UILabel		mLabel;
	public GameObject	mOnObj;		//선택된 탭
	public GameObject	mOffObj;	//선택되지 않은 탭
	public GameObject	mNewObj;	//새 소식 표시

	private int		mIndex;
	private Click	mClickEvent;
	private bool	mIsToggle;

	public int Index { get { return mIndex; } }
	public bool IsToggle { get { return mIsToggle; } }

	public void Init(int _Index, string _Label, Click _ClickEvent)
	{
		Init(_Index, _Label, _ClickEvent, false);
	}

	public void Init(int _Index, string _Label, Click _ClickEvent, bool _IsNew)
	{
		mIndex = _Index;
		mClickEvent = _ClickEvent;

		if (mLabel != null)
			mLabel.text = _Label;

		SetNew(_IsNew);
	}

	public void SetNew(bool _IsNew)
	{
		if (mNewObj != null)
			mNewObj.SetActive(_IsNew);
	}

	//선택 모양만 바꾼다.
	public void SetToggle(bool _IsOn)
	{
		mIsToggle = _IsOn;

		if (mOnObj != null)
			mOnObj.SetActive(_IsOn);
		if (mOffObj != null)
			mOffObj.SetActive(!_IsOn);
	}

	//선택 모양과 함께 라벨 색도 바꾼다.
	public void SetToggleObj(bool _IsOn)
	{
		SetToggle(_IsOn);

		if (mLabel != null)
			mLabel.color = _IsOn ? Color.white : new Color(0.6f, 0.6f, 0.6f, 1f);
	}

	public void OnClick()
	{
		if (mClickEvent != null)
			mClickEvent(mIndex);
	}
}
