/*
 * This handles login with an ID and password. Submitting the password validates the ID, stores the
 * ID and password, and requests a login. A successful reply records the user number and token,
 * sets the server cookie and requests the server list, which is parsed into ServerData and shown
 * in the server selection screen. New accounts go through CreatePlayerUI, which receives
 * NewPlayerLogin and NewPlayerShowServerList as its callbacks. IsClick blocks repeat requests; it
 * is cleared on validation failures, on a wrong-password reply and on a successful server list.
 */
using UnityEngine;
using Fensanix;
using System.Collections.Generic;
using System;
using Torvaria;
using Torvaria.Net;
using Torvaria.Msg;

namespace Torvaria
{
	public class LoginGuestUI : BaseSceneUI
	{
		public CreatePlayerUI mCreatePlayerUI;
		public GameObject mLoginObj;
		public ServerSelectUI mServerSelectUI;
		public InputBox mInputID;
		public InputBox mInputPassword;
		public UILabel mTitle;
		public UILabel mPWCheckLabel;
		public UILabel mIDCheckLabel;
		public UILabel mNewPlayerBtnLabel;
		
		private string mPassWard;
		private bool IsClick;
		private bool IsNewPlayer;
		
	    public string passWard { get { return mPassWard; } set { mPassWard = value; } }
		
		public bool IsReLogin;
		// Use this for initialization
		void Start () 
		{
			IsClick = false;
			mTitle.text = StringTable.Get("$$LoginLabel");
			mInputID.SetInput(string.Empty);
			mInputID.SetLabel(StringTable.Get("$$FindFriend"), StringTable.Get("$$Login"));
			// Submitting the password field runs the login check directly.
			mInputPassword.SetInput(string.Empty, OnClickInputLogin);
			mInputPassword.SetLabel(StringTable.Get("$$Password"), StringTable.Get("$$Login"));
			mPassWard = string.Empty;
			mNewPlayerBtnLabel.text = StringTable.Get("$$NewPlayer");
		}
		
		protected override void OnShow(object _param)
		{
            // The parameter must be a bool, or this cast throws.
            IsReLogin = (bool)_param;    
	        mLoginObj.SetActive(true);
			mPWCheckLabel.text = string.Empty;
	        mIDCheckLabel.text = string.Empty; 
		}
		private void Newbie()
		{
	        References._GamerData.Id = mInputID.mInput.value;
	        mPassWard = mInputPassword.mInput.value;
		}
		private void OnClickInputLogin()
		{
			// Submissions are ignored while IsClick is set.
			if(IsClick)
				return;

			Response.SetCookie();
			
			mPWCheckLabel.text = string.Empty;
	        mIDCheckLabel.text = string.Empty; 
			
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
			
	        References._GamerData.Id = mInputID.mInput.value;
	        mPassWard = mInputPassword.mInput.value;
			
			// This is set before Login so further submissions are dropped. Login clears it again
			// if a release-build check fails.
			IsClick = true;
			Login();
		}
	    private void OnClickShowCreatePlayerUI()
	    {
	        mLoginObj.SetActive(false);
	        mCreatePlayerUI.Show(NewPlayerLogin, NewPlayerShowServerList, IsReLogin);
	    }
	    public void OnClickGuestLogin()
	    {
	        if(IsClick)
	            return;
	        IsClick = true;
	        string ID = References._GamerData.Id;
	        // Guest login reuses the password saved on the device. With none saved, it shows a
	        // message and re-enables input.
	        mPassWard = (string)UserData.GetValue(Define.Value.UserPassword);
			
	        if(String.IsNullOrEmpty(mPassWard))
	        {
	            References.Inst.sysMsgUI.Show(StringTable.Get("$$IDOverLab"));
	            IsClick = false;
	            return;
	        }
	        
			References.CheckUI();
			// The language code is "ko" for Korean and "en" for every other language. The same
			// choice is repeated in the other request builders.
			string Language = "en";
			if(StringTable.Inst.language == StringTable.StringLanguage.KO)
				Language = "ko";
			
	        NetworkProcessor.Inst.Request(new Net.Request.LoginGuest(ID, mPassWard, Language), OnResponseLogin);
	    }
		public void GuestLogin(string _Id)
		{
			if(IsClick)
				return;

			IsClick = true;
			string ID = _Id;
	        References._GamerData.Id = _Id;
			References.CheckUI();
			string Language = "en";
			if(StringTable.Inst.language == StringTable.StringLanguage.KO)
				Language = "ko";
			
	        // This requests a login with the given ID and no password, and the reply goes to the
	        // same handler as an ordinary login.
	        NetworkProcessor.Inst.Request(new Net.Request.LoginGuestNoPass(ID, Language), OnResponseLogin);
		}
		public void NewPlayerLogin()
		{
			LoginNewPlayer();
		}
	    private void LoginNewPlayer()
	    {
	        string ID = References._GamerData.Id;
	        References.CheckUI();
			string Language = "en";
			if(StringTable.Inst.language == StringTable.StringLanguage.KO)
				Language = "ko";
			
	        NetworkProcessor.Inst.Request(new Net.Request.LoginGuest(ID, mPassWard, Language), OnResponseLoginNewPlayer);
	    }
	    private void OnResponseLoginNewPlayer(ResultRequestServer _msg)
	    {
	        if(Response.CheckErrorMsg(_msg.error, _msg.result) == false)
	        {
	            if(_msg.result == Define.ServerResult.ERR_FAILED_INVALID_PASSWORD)
	            {
	                References.Inst.sysMsgUI.Show(StringTable.Get("$$DontPassword"));
	            }
	            return;
	        }
			
			References.Inst.storageData = new StorageData();
			// The counter is incremented on a newly created StorageData, and firstTime is recorded
			// when the counter equals 1.
			References.Inst.storageData.numLogIn++;
	        if(References.Inst.storageData.numLogIn == 1)
	        {
				References.Inst.storageData.firstTime = DateTime.UtcNow.ToString();
	        }
			
	        // user_no is parsed as an int when the reply's JSON text contains it.
	        if(_msg.data.ToJson().Contains("user_no"))
	        {
	            References._GamerData.userNum = int.Parse(_msg.data["user_no"].ToString());
	        }
	        // Shows the creation notice, after which CreatePlayerUI calls NewPlayerShowServerList
	        // following its delay.
	        mCreatePlayerUI.CreateID();
	    }
	    public void NewPlayerShowServerList()
	    {
	        NetworkProcessor.Inst.Request(new Net.Request.Server.Info(Config.publishNum), OnResponseServerInfo);
	    }
	    private void Login()
	    {
			// In debug builds these checks are skipped, so passwords of any length reach the
			// request.
			if(Debug.isDebugBuild == false)
			{			
		        if(string.IsNullOrEmpty(mInputID.mInput.value))
		        {
		            mPWCheckLabel.text = StringTable.Get("$$PasswordFour");
		            IsClick = false;
		            return;
		        }
		        if(mInputPassword.mInput.value.Length < 4)
		        {
		            mPWCheckLabel.text = StringTable.Get("$$PasswordFour");
		            IsClick = false;
		            return;
		        }
			}
	        string ID = References._GamerData.Id;
	        References.CheckUI();
			string Language = "en";
			if(StringTable.Inst.language == StringTable.StringLanguage.KO)
				Language = "ko";
			
	        NetworkProcessor.Inst.Request(new Net.Request.LoginGuest(ID, mPassWard, Language), OnResponseLogin);
	    }
	    public void OnResponseLogin(ResultRequestServer _msg)
	    {
	        // On an error nothing proceeds. A wrong password shows its message and re-enables
	        // input.
	        if(Response.CheckErrorMsg(_msg.error, _msg.result) == false)
	        {
	            if(_msg.result == Define.ServerResult.ERR_FAILED_INVALID_PASSWORD)
	            {
	                mPWCheckLabel.text = StringTable.Get("$$DontPassword");
	                IsClick = false;
	            }
	            return;
	        }
	        
	        if(_msg.data.Keys.Contains("user_no"))
	            References._GamerData.userNum = int.Parse(_msg.data["user_no"].ToString());
	        if(_msg.data.Keys.Contains("token"))
	            Config.token = _msg.data["token"].ToString();
	        // The cookie is set after the token is stored and before the server list request that
	        // follows.
	        Response.SetServerCookie();

			SetServerList();
	    }
		
		private void LogOut()
		{
			References.Inst.DeleteClientData();
			Hide();
		}
		public void SetServerList()
		{
			IsNewPlayer = false;
			References.Inst.storageData = new StorageData();
			References.Inst.storageData.numLogIn++;
	        if(References.Inst.storageData.numLogIn == 1)
	        {
				References.Inst.storageData.firstTime = DateTime.UtcNow.ToString();
	        }
		    NetworkProcessor.Inst.Request(new Net.Request.Server.Info(Config.publishNum), OnResponseServerInfo);
		}
	    private void OnResponseServerInfo(ResultRequestServer _msg)
	    {
	        if(Response.CheckErrorMsg(_msg.error, _msg.result) == false)
	        {
	            return;
	        }

			// Input is re-enabled once the server list reply has passed the error check.
			IsClick = false;
	        // The password entered or loaded earlier is handed to WritePassword once the server
	        // list has arrived.
	        References.Inst.WritePassword(mPassWard);
	       
	        // Without ServerGroups in the reply, the list stays empty and the selection screen
	        // receives no servers.
	        string[] ServerList = new string[0];
	        if(_msg.data.ToJson().Contains("ServerGroups"))
	        {
	            ServerList = LitJson.JsonMapper.ToObject<string[]>(_msg.data["ServerGroups"].ToJson());
	        }
	        
			// The list is kept so ShowServerSelectUI can rebuild the server entries later without
			// a new request.
			References.Inst.serverList = ServerList;
			Debug.Log(References._GamerData.Id);
	        ServerData[] Servers = SetServers(ServerList);
	        mServerSelectUI.Show(Servers);
	        
		}
		
		public void ShowServerSelectUI()
		{
	        ServerData[] Servers = SetServers(References.Inst.serverList);
	        mServerSelectUI.Show(Servers);
		}
	    private ServerData[] SetServers(string[] _Servers)
	    {
	        List<ServerData> ServerData = new List<ServerData>();
			
	        foreach(string ServerJson in _Servers)
	        {
	            // Entries whose text lacks "GID" are skipped. For example, three entries of which
	            // one lacks it give two ServerData.
	            if(ServerJson.Contains("GID") == false)
	                continue;
	            ServerData Value = new ServerData(ServerJson);
	            ServerData.Add(Value);
	        }
	        return ServerData.ToArray();
		    
	    }
		public override void Hide()
		{
			mInputID.mInput.value = string.Empty;
			mInputPassword.mInput.value = string.Empty;
			// CreatePlayerUI.Hide shows this screen again, so deactivating window afterwards is
			// what leaves it hidden.
			mCreatePlayerUI.Hide();
			window.SetActive(false);
		}
		public void Close()
		{
			Hide();
		}
	}
}
