/*
 * This is the form for creating a new account. Show resets the three inputs and stores two
 * callbacks supplied by the login screen. NewLogin validates the ID and the two matching
 * passwords, writes them into shared data and calls the first callback. CreateID runs after the
 * account is created: it shows a confirmation, then after half a second calls the second callback
 * to fetch servers. Hiding clears the inputs and returns to the login screen with the stored
 * re-login flag.
 */
using UnityEngine;
using System.Collections;
using Fensanix;
using System.Collections.Generic;
using Torvaria;
using Torvaria.Net;
using Torvaria.Msg;

namespace Torvaria
{
	public class CreatePlayerUI : BaseSceneUI
	{
	    public LoginGuestUI mLoginGuestUI;
	    public InputBox mInputID;
	    public InputBox mInputPassword;
	    public InputBox mInputPWCheck;

	    public UILabel mPWCheckLabel;
	    public UILabel mIDCheckLabel;
	    
	    public GameObject mCreationInfo;
	    public UISprite mIDBack;
    	public UILabel mID;
		public UILabel mTitle;
		
		private string mPassWard;
		private bool IsClick;
		
		public bool IsReLogin;
		public InputBox.OnClick ClickFunction;
		public InputBox.OnClick ShowServerListFunction;
		
	    public string passWard { get { return mPassWard; } set { mPassWard = value; } }
		
	    // Use this for initialization
	    void Start () 
	    {
			
	    }
		public void Show(InputBox.OnClick _Click, InputBox.OnClick _ShowServerList, bool _IsReLogin)
		{
	        mTitle.text = StringTable.Get("$$IdCreate");
			mPWCheckLabel.text = string.Empty;
	        mIDCheckLabel.text = string.Empty;
			
	        mInputID.SetInput(string.Empty);
	        mInputID.SetLabel(StringTable.Get("$$FindFriend"), StringTable.Get("$$Login"));
	        mInputPassword.SetInput(string.Empty);
	        mInputPassword.SetLabel(StringTable.Get("$$Password"), StringTable.Get("$$Login"));
	        mInputPWCheck.SetInput(string.Empty);
	        mInputPWCheck.SetLabel(StringTable.Get("$$PasswordCheck"), StringTable.Get("$$Creation"));
	        
	        ClickFunction = _Click;
	        ShowServerListFunction = _ShowServerList;
	        IsReLogin = _IsReLogin;
	        mCreationInfo.SetActive(false);
			// With one argument this call resolves to the inherited Show, not the parameterless
			// coroutine below.
			Show(null);
		}
	
	    IEnumerator Show()
	    {
	        // The half-second delay keeps the creation notice on screen before the server list
	        // request starts.
	        yield return new WaitForSeconds(0.5f);
			
	        ShowServerListFunction();
	    }
	    public void NewLogin()
	    {
	        mPWCheckLabel.text = string.Empty;
	        mIDCheckLabel.text = string.Empty;
			
			// Checks run in order and stop at the first failure. Each writes its message to the
			// label under the field it concerns.
			if(string.IsNullOrEmpty(mInputID.mInput.value))
	        {
	            mIDCheckLabel.text = StringTable.Get("$$NoID");
	            return;
	        }
	        if(References.Inst.NonWordsNoMsg(mInputID.mInput.value) == false)
	        {
	            mIDCheckLabel.text = StringTable.Get("$$NonWords");
	            return;
	        }
	        if(string.IsNullOrEmpty(mInputID.mInput.value))
	        {
	            mPWCheckLabel.text = StringTable.Get("$$PasswordFour");
	            IsClick = false;
	            return;
	        }
	        // Passwords shorter than four characters are rejected, and the confirmation entry must
	        // be identical.
	        if(mInputPassword.mInput.value.Length < 4)
	        {
	            mPWCheckLabel.text = StringTable.Get("$$PasswordFour");
	            IsClick = false;
	            return;
	        }
	        if(mInputPassword.mInput.value != mInputPWCheck.mInput.value)
	        {
	            mPWCheckLabel.text = StringTable.Get("$$DeferencePW");
	            IsClick = false;
	            return;
	        }
			
        	// The ID goes to the shared gamer data and the password goes to the login screen,
        	// where LoginNewPlayer reads it when this callback sends the request.
        	References._GamerData.Id = mInputID.mInput.value;
			mLoginGuestUI.passWard = mInputPassword.mInput.value;
	        ClickFunction();
	    }
	    public void CreateID()
	    {
	        mID.text = mInputID.mInput.value;
	        // The label width is measured while it holds the bare ID, and the sprite is then
	        // widened by 35 per character. For example, a 6-character ID adds 210.
	        mIDBack.width = (int)mID.width + (mInputID.mInput.value.Length * 35);
	        mID.text = mInputID.mInput.value + " " + StringTable.Get("$$Creation");
	        mCreationInfo.SetActive(true);
	        StartCoroutine(Show ());
	    }
		
		protected override void OnShow(object _param)
		{
			// Registers Hide as the hide action for the NewUserUI entry.
			References.SetUIHide(References.UIBack.NewUserUI, Hide);	
		}
		public override void Hide()
		{
			mInputID.mInput.value = string.Empty;
			mInputPassword.mInput.value = string.Empty;
			mInputPWCheck.mInput.value = string.Empty;
			window.SetActive(false);
			References.SetUIStatue();
			// Hands control back to the login screen, whose OnShow casts this value to bool.
			mLoginGuestUI.Show(IsReLogin);
		}
		public void Close()
		{
			Hide();
		}
	}
}
