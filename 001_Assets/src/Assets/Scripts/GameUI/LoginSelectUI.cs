/*
 * This is the login entry screen that chooses how to sign in. Start resets client data, activates
 * Google Play Games, picks which login buttons to show, and loads any saved account and settings.
 * It then routes by the saved login type (selection screen, guest, Google, or tester check), or,
 * when returning to server selection, shows the stored server list directly. Google login
 * authenticates, takes an ID token, polls for the account email and sends both to the server,
 * using LoginGuestUI's reply handler. While authenticating, a coroutine animates dots after the
 * progress text until IsAuthenticating is cleared.
 */
using UnityEngine;
using System.Collections;
using Fensanix;
using System.Collections.Generic;
using System;
using GooglePlayGames.BasicApi;
using Torvaria;
using Torvaria.Net;
using Torvaria.Msg;

namespace Torvaria
{
	public class LoginSelectUI : MonoBehaviour 
	{
		public GameObject mSelectLogin;
		public LoginGuestUI mLoginGuestUI;
		public ServerSelectUI mServerSelectUI;
	    public UILabel mLoginLabel;
		public UILabel mDebug;

	    private bool IsLogOut;
		public GameObject[] mLoginObjs;
		public UIGrid mLoginGrid;
		public GameObject mAuthenticating;
		public Collider mBackCollider;
		public UILabel mAuthenticatingLabel;
		public UILabel mTitleCopyRight;
		private int mAuthenticatingCount;
		private bool IsAuthenticating;
		private LoginType mLoginTypeInfo;
		/// <summary>
		/// While this is true, Start shows the first two login buttons. When false, just the second
		/// is shown, and the third stays hidden either way.
		/// </summary>
		public static bool testerRelease = true;
		void Start()
		{
			ChattingManager.close();
			for(int i = 0; i < mLoginObjs.Length; ++i)
			{
				mLoginObjs[i].SetActive(false);
			}
			References.CheckUI();
			Login();
		}
		private void Login()
		{
			Igaw.Init();
			Igaw.StartSession();
			
			IsAuthenticating = false;
			// Starts from new client data. A saved account found below replaces it through Oldbie.
			References.Inst.InitData(new References.ClientData(), null);
			OnGoogleSetup();
			if(testerRelease)
			{
				mLoginObjs[0].SetActive(true);
				mLoginObjs[1].SetActive(true);
				mLoginObjs[2].SetActive(false);
			}
			
			else
			{
				mLoginObjs[0].SetActive(false);
				mLoginObjs[1].SetActive(true);
				mLoginObjs[2].SetActive(false);
			}

			mLoginGrid.Reposition();

			mAuthenticating.SetActive(false);
			mBackCollider.enabled = false;
			mAuthenticatingLabel.text = StringTable.Get("$$AuthDoing");

			if(ResourcesLoader.UseAssetbundle == true)
				mTitleCopyRight.text = StringTable.Get("$$TitleCopyRight");
			else
				mTitleCopyRight.text = "ⓒEXAMPLESTUDIO. ALL RIGHTS RESERVED.";
			
			SingletonBase<DebugLog>.instance.DebugLogPlus(Config.ServerPath);
			LoginType LoginType = LoginType.None;
			
	        IsLogOut = false;
	        
			References.Inst.settingData = new References.SettingData();
	        // After a logout, the saved client data is deleted before the saved-account checks
	        // below.
	        if(References.Inst.IsLogOut == true)
	        {
		        References.Inst.DeleteClientData();
	            References.Inst.IsLogOut = false;
	        }
	        // The saved login type is used when user data and server data exist and a server-data
	        // entry is stored. Otherwise it stays None, and SetLogin shows the selection buttons.
	        if(UserData.Exists() == true && References.ServerDataExists() == true)
	        {
	            References.ClientServerData ClientServerData = null;
	            if(UserData.IsValue(Define.Value.UserServerDataKey) == true)
	                ClientServerData = UserData.GetValue(Define.Value.UserServerDataKey) as References.ClientServerData;
	            if(ClientServerData != null)
	            {
	                Oldbie(ClientServerData);
	                // The stored integer is cast to LoginType. A value outside the four cases in
	                // SetLogin leads to no action.
	                LoginType = (LoginType)ClientServerData.mLoginType;
	                References.Inst.InitData(UserData.GetValue(Define.Value.UserSettingData) as References.SettingData);
	            }
	            else
	                LoginType = LoginType.None;
	        }

	        References.Inst.bgmPlayer.SetMute(References.Inst.settingData.IsBGM == false);
			References.Inst.settingData.ApplyValueInBattle();
	        mLoginTypeInfo = LoginType;

			// When IsServerSelet is set, login is skipped. The server cookie is set, and the list
			// kept in References.Inst.serverList is shown.
			if(References.Inst.IsServerSelet == false)
	        	SetLogin();
	        else
	        {
				mServerSelectUI.SetLoginSelectUI(this, mLoginTypeInfo);
		        Response.SetServerCookie();
	        	mLoginGuestUI.ShowServerSelectUI();
	        	Hide();
	        }
		}
		public void SetLogin()
		{
			mServerSelectUI.SetLoginSelectUI(this, mLoginTypeInfo);
			SetLogin(mLoginTypeInfo);
		}
		public void SetLabel()
		{
			mLoginLabel.text = StringTable.Get("$$LoginSelect");
		}
		private void SetLogin(LoginType _LoginType)
		{
			switch(_LoginType)
			{
				case LoginType.None :
					PlayGame();
					break;
				case LoginType.Guest :
					GuestLogin();
					break;
				case LoginType.Google :
					GoogleLogin();
					break;
				case LoginType.Mobi :
					MobiLogin();
					break;
			}
		}
		private void Newbie()
		{
	        GamerData data = new GamerData();
	        data.ticket = 0;
	        data.skillPoint = data.skillPointMax;

	        Dictionary<int, Inventory.Item> itemDic = new Dictionary<int, Inventory.Item>();

	        data.Inven = new Inventory();
	        data.Inven.init(itemDic);
	    
	        data.InitPartyList();
	        data.SetParty();

	       	data.Id = string.Empty;

	       	References.Inst.InitData(data);
		}
		private void Oldbie(References.ClientServerData _ServerData)
		{
	        UserData.Read();

	        // The last server's group number is the key under which that server's client data was
	        // saved.
	        References.Inst.InitIDData(UserData.GetValue(_ServerData.mLastServer.mGroupNum) as References.ClientData, _ServerData);
	        
	        // A missing saved password becomes empty, which makes GuestLogin show the login form
	        // instead of logging in automatically.
	        if(UserData.GetValue(Define.Value.UserPassword) == null)
	            mLoginGuestUI.passWard = string.Empty;
	        else
	            mLoginGuestUI.passWard = (string)UserData.GetValue(Define.Value.UserPassword);

	        //Language Set
	        if(UserData.GetValue(Define.Value.UserLanguageKey) != null)
	        {
	            // The saved value is an int that is cast to the language enum.
	            int Language = (int)UserData.GetValue(Define.Value.UserLanguageKey);
	            StringTable.Inst.SetLanguage((StringTable.StringLanguage)Language);
	        }
		}
		public void PlayGame()
		{
			IsAuthenticating = false;
			Response.SetCookie();
			mSelectLogin.SetActive(true);
		}
		public void GuestLogin()
		{
			Response.SetCookie();
			mServerSelectUI.SetLoginSelectUI(this, LoginType.Guest);
			// With no logout and existing server data, this logs in automatically with the saved
			// ID and password. Otherwise the ID and password form is shown.
			if(IsLogOut == false && References.ServerDataExists() == true)
			{
				if(string.IsNullOrEmpty(mLoginGuestUI.passWard) || string.IsNullOrEmpty(References._GamerData.Id))
				{
					mLoginGuestUI.Show(false);
					Hide();
					return;
				}
				mLoginGuestUI.OnClickGuestLogin();
			}
			else
				mLoginGuestUI.Show(false);
			
			Hide();
		}

		IEnumerator CoroutineSyncEmail() {
			while(true) {
				// Polls every 0.1 seconds and keeps looping while the email is null or empty. Once
				// an email arrives, it logs in and stops.
				yield return new WaitForSeconds(0.1f);
				
				string userEmail = GooglePlayGames.PlayGamesPlatform.Instance.GetUserEmail();
				
				// Email address has been resolved.
				if(userEmail != null && userEmail != string.Empty) {
					OnUpdatedUserEmail(userEmail);
					break;
				}
			}
		}

		private void StartSyncEmail() 
		{
			// Stopping by name first keeps a single polling coroutine running even if an ID token
			// arrives twice.
			StopCoroutine("CoroutineSyncEmail");
			StartCoroutine("CoroutineSyncEmail");
		}

		private void TryGuestLogin(string _id)
		{
			IsAuthenticating = false;
			StopCoroutine(IsAutenticating());
			mAuthenticating.SetActive(false);
			

			Hide();
			mLoginGuestUI.GuestLogin(_id);
			Igaw.SetUserId( _id );
		}
		string access_token = string.Empty;
		private void OnUpdatedUserEmail(string _userEmail) 
		{
			string ID = _userEmail;
			References._GamerData.Id = _userEmail;
			string Language = "en";
			if(StringTable.Inst.language == StringTable.StringLanguage.KO)
				Language = "ko";
			
			// The ID token saved in GoogleLogin is sent with the email.
			// LoginGuestUI.OnResponseLogin handles the reply and continues to the server list.
			NetworkProcessor.Inst.Request(new Net.Request.LoginGoogle(access_token, _userEmail, Language), mLoginGuestUI.OnResponseLogin);

			IsAuthenticating = false;
			StopCoroutine(IsAutenticating());
			mAuthenticating.SetActive(false);
			

			Hide();
			Igaw.SetUserId(_userEmail);
		}
		private void OnResponseIsTester(params object[] _params)
		{
			// The callback's parameters are read as [0], the tester flag; [2], the ID when the
			// flag is true; and [1], an error code otherwise.
			bool IsTester = (bool)_params[0];
			if(IsTester)
			{
				string ID = (string)_params[2];
				mAuthenticatingLabel.text = ID;
				TryGuestLogin(ID);
			}
			else
			{
				int ErrorCode = (int)_params[1];
				mAuthenticatingLabel.text = StringTable.Get("$$NoneGuest");
				mAuthenticating.SetActive(true);
				// With the back collider enabled and the "none" message showing, OnClickBackHide
				// later undoes these three changes.
				mBackCollider.enabled = true;
				IsAuthenticating = false;
				StopCoroutine(IsAutenticating());
			}
		}
		public void OnClickBackHide()
		{
			mAuthenticatingLabel.text = StringTable.Get("$$AuthDoing");
			mAuthenticating.SetActive(false);
			mBackCollider.enabled = false;
		}
		IEnumerator IsAutenticating()
		{
			while(true)
			{
				yield return new WaitForSeconds(0.3F);
				// The flag is checked after each wait, so the animation ends within 0.3 seconds of
				// IsAuthenticating being cleared.
				if(IsAuthenticating == false)
					yield break;

				mAuthenticatingCount++;
				string Back = string.Empty;
				// Cycles through 1, 2 and 3 dots. For example, a count of 3 goes to 4 and wraps to
				// 1.
				if(mAuthenticatingCount >= 4)
					mAuthenticatingCount = 1;

				for(int i = 0; i < mAuthenticatingCount; ++i)
					Back += ".";

				mAuthenticatingLabel.text = StringTable.Get("$$AuthDoing") + Back;
			}
		}
		public void GoogleLogin()
		{
			Response.SetCookie();
			mAuthenticating.SetActive(true);
			IsAuthenticating = true;
			StartCoroutine(IsAutenticating());
			mServerSelectUI.SetLoginSelectUI(this, LoginType.Google);
			// Authentication is asynchronous. On success the ID token is stored in access_token
			// and email polling starts; on failure the progress panel is hidden.
			Social.localUser.Authenticate((bool success) => {
				// handle success or failure
				if (success)
				{
					Debug.Log("google success");
				
					
					GooglePlayGames.PlayGamesPlatform.Instance.GetIdToken((string Code) => 
					{
						Debug.Log("Success, ID Token received");
						access_token = Code;
						StartSyncEmail();
					});
				}
				else
				{
					Debug.Log("google fail");
					mAuthenticating.SetActive(false);
					StopCoroutine(IsAutenticating());
				}
			});
		}
		public void MobiLogin()
		{
			mAuthenticating.SetActive(true);
			mServerSelectUI.SetLoginSelectUI(this, LoginType.Mobi);
			IsAuthenticating = true;
			StartCoroutine(IsAutenticating());
			// The tester check's result arrives in OnResponseIsTester.
			MobiProtocol.IsTester(OnResponseIsTester);
			
		}
		private void OnGoogleSetup()
		{
			PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
				.EnableSavedGames()
				.RequireGooglePlus()
				.Build();
			GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
			// Activate makes Play Games the Social platform that GoogleLogin authenticates
			// through.
			GooglePlayGames.PlayGamesPlatform.Activate();
		
		}
		private void SetGoogleLoginMsg()
		{
			References.Inst.sysMsgUI.SetFuncYes(GoogleLauncherLogin);
			References.Inst.sysMsgUI.SetFuncNo(GoogleLauncherCancel);
			References.Inst.sysMsgUI.Show("Login Success ID: " + References._GamerData.userId, false);
		}
		private void GoogleLauncherLogin(params object[] _param)
		{
		}
		private void GoogleLauncherCancel(params object[] _param)
		{
		}
		public void OnNewMessage(BaseBroadCaster.AMessage _msg)
		{
		}
		private void OnResponseGoogleLogin(ResultRequestServer _msg)
		{
			if(Response.CheckErrorMsg(_msg.error, _msg.result) == false)
				return;
			mServerSelectUI.SetLoginSelectUI(this, LoginType.Google);
	        if(_msg.data.ToJson().Contains("user_no"))
	        {
	            References._GamerData.userNum = int.Parse(_msg.data["user_no"].ToString());
	        }
			
	      	//SetServerList
			NetworkProcessor.Inst.Request(new Net.Request.Server.Info(Config.publishNum), OnResponseServerInfo);
			Hide();
		}
		private void OnResponseServerInfo(ResultRequestServer _msg)
		{
			if(Response.CheckErrorMsg(_msg.error, _msg.result) == false)
				return;	
			string[] ServerList = new string[0];
	        // This handles the list the same way as LoginGuestUI.OnResponseServerInfo, but it
	        // neither stores the list nor writes the password.
	        if(_msg.data.ToJson().Contains("ServerGroups"))
	        {
	            ServerList = LitJson.JsonMapper.ToObject<string[]>(_msg.data["ServerGroups"].ToJson());
	        }
			ServerData[] Servers = SetServers(ServerList);
			mServerSelectUI.Show(Servers);
		}
	    private ServerData[] SetServers(string[] _Servers)
	    {
	        List<ServerData> ServerData = new List<ServerData>();

	        foreach(string ServerJson in _Servers)
	        {
	            if(ServerJson.Contains("GID") == false)
	                continue;
	            ServerData Value = new ServerData(ServerJson);
	            ServerData.Add(Value);
	        }
	        return ServerData.ToArray();
		    
	    }
		/// <summary>
		/// Hide clears IsLogOut and Show sets it. GuestLogin reads the flag to choose between
		/// automatic and manual login.
		/// </summary>
		void Hide()
		{
			mSelectLogin.SetActive(false);
			IsLogOut = false;
		}
		public void Show()
		{
			mSelectLogin.SetActive(true);
			IsLogOut = true;
		}
	}
}
