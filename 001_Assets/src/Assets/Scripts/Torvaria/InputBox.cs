using UnityEngine;
using Fensanix;
//using ActiveMap;
using Torvaria.Msg;
using Torvaria.Net;
using Torvaria.ServerDataScheme;
using Torvaria.Net.Request;
using Torvaria.Net.Request.Lobby;
using Torvaria.Net.Request.Game;
//using Ixvarex;

namespace Torvaria
{
	//입력받는 컨테이너
	//공지, 가입인사 등.
	public class InputBox : MonoBehaviour
	{
		public delegate void OnClick();
		//입력 필드 텍스트
		public UIInput mInput;
		//컨테이너 왼쪽(상단) 타이틀
		public UILabel mTitle;
		//버튼 문구
		public UILabel mBtnLabel;
		//버튼 클릭 이벤트를 위한 델리게이트
		public OnClick mClickEvent;

		//====================================================================================
		//라벨 셋팅
		public void SetLabel(string _Title, string _BtnLabel)
		{
			if (mTitle != null)
				mTitle.text = _Title;

			if (mBtnLabel != null)
				mBtnLabel.text = _BtnLabel;
		}
		//====================================================================================
		//라벨, 클릭 이벤트 셋팅
		public void SetInput(string _Input, OnClick _ClickEvent)
		{
			// Setting the value replaces any text the user typed.
			mInput.value = _Input;
			mClickEvent = _ClickEvent;
		}
		//====================================================================================
		//라벨, 클릭 이벤트 셋팅(이벤트 없는 버전)
		public void SetInput(string _Input)
		{
			// The current click handler stays bound.
			mInput.value = _Input;
		}
		//====================================================================================
		public void OnBtnClick()
		{
			// With no handler bound, the button does nothing.
			if (mClickEvent != null)
				mClickEvent ();
		}
	}
}
