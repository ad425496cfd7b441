using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Fensanix;
using LitJson;
using Torvaria.Net.Request;
using Linq = System.Linq;
using UnityEngine;

namespace Torvaria.Net
{
    public static class Response
    {
        private static bool showErrorMsg = false;

        private delegate void FuncCheckCookie(WWW _www);

        private static FuncCheckCookie checkCookie = CheckCookie;
        private static FuncCheckCookie checkPathCookie = CheckPathCookie;

        public static void StartShowErrorMsg()
        {
            showErrorMsg = true;
        }

        public static void EndShowErrorMsg()
        {
            showErrorMsg = false;
        }

        private static void DummyCheckCookit(WWW _www) { }

        public static void SetCookie()
        {
            if (Info.Cookie != string.Empty)
            {
                Info.Cookie = string.Empty;
                checkCookie = CheckCookie;
            }
        }

        public static void SetServerCookie()
        {
            if (Info.CookieServer == string.Empty) {
                if (Info.Cookie != string.Empty) {
                    Info.CookieServer = Info.Cookie;
                }

            } else {
                Info.Cookie = Info.CookieServer;
            }
        }

        public static void GetServerCookie()
        {
            if (Info.CookieServer != string.Empty) {
                Info.Cookie = Info.CookieServer;
            }
        }

        private static string Decrypt(string _src)
        {
            RijndaelManaged rijndael = new RijndaelManaged();
            rijndael.Mode = CipherMode.CBC;
            rijndael.Padding = PaddingMode.PKCS7;
            rijndael.KeySize = 256;
            rijndael.BlockSize = 128;

            byte[] _sourceBytes = Convert.FromBase64String(_src);

            byte[] iv = new byte[16];
            byte[] keySource = Encoding.ASCII.GetBytes("abcdefghijklmnop");

            Array.Copy(_sourceBytes, iv, 16);

            byte[] source = new byte[_sourceBytes.Length - 16];
            Array.Copy(_sourceBytes, 16, source, 0, _sourceBytes.Length - 16);

            rijndael.Key = keySource;
            rijndael.IV = iv;

            ICryptoTransform decryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV);

            MemoryStream ms = new MemoryStream(source);
            CryptoStream cryptoStream = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);

            StreamReader reader = new StreamReader(cryptoStream);

            return reader.ReadToEnd();
        }

        private static void CheckCookie(WWW _www)
        {
            if (Info.Cookie != string.Empty)
            {
                Log.Info("Cookie is changed.");
            }

            if (!_www.responseHeaders.ContainsKey("SET-COOKIE"))
            {
                return;
            }

            Info.Cookie = _www.responseHeaders["SET-COOKIE"];
            checkCookie = DummyCheckCookit;
        }

        private static void CheckPathCookie(WWW _www)
        {
            if (Info.CookiePath != string.Empty)
            {
                Log.Info("Cookie is changed.");
            }

            if (!_www.responseHeaders.ContainsKey("SET-COOKIE"))
            {
                return;
            }

            Info.CookiePath = _www.responseHeaders["SET-COOKIE"];
            checkPathCookie = DummyCheckCookit;
        }

        public static T PurchaseData<T>(string _JsonStr) where T : struct
        {
            JsonData parse = JsonMapper.ToObject(_JsonStr);

            T resultData = JsonMapper.ToObject<T>(parse.ToJson());

            return resultData;
        }

        public static IEnumerator WaitForRequest(string _url, NetworkProcessor.DelegateOnResponse _error, NetworkProcessor.DelegateOnResponse _success)
        {
            WWW www = new WWW(_url);

            NetworkProcessor.Inst.StartWaitNetworkLoading();
            yield return www;

            JsonData data = null;

            if (www.error == null)
            {
                data = JsonMapper.ToObject(www.text);

                SingletonBase<DebugLog>.instance.DebugLogPlus(www.text);

                if (string.IsNullOrEmpty(www.text)) {
                    _error.Invoke(null);
                    NetworkProcessor.Inst.EndWaitNetworkLoading();
                    yield break;
                }

                Msg.ResultRequestServer msg = new Msg.ResultRequestServer(string.Empty, string.Empty, data, ID.NoID);

                if (_success != null) {
                    _success.Invoke(msg);
                }
                NetworkProcessor.Inst.EndWaitNetworkLoading();
            } else {
                NetworkProcessor.Inst.EndWaitNetworkLoading();

                if (_error != null) {
                    _error.Invoke(null);
                }

                SingletonBase<DebugLog>.instance.DebugLogPlus(www.error);
            }
        }

        public static IEnumerator WaitForRequest(WWW _www, BaseData _requestData)
        {
            NetworkProcessor.Inst.StartWaitNetworkLoading(_requestData);
            References.IsRequet = true;
            yield return _www;

            JsonData data = null;

            string result = "ERR_FAILED";

            if (_www.error == null)
            {
                data = JsonMapper.ToObject(Info.encrypt ? Decrypt(_www.text) : _www.text);

                SingletonBase<DebugLog>.instance.DebugLogPlus(_www.text);

                result = data["result"].ToString();

                checkCookie(_www);
                NetworkProcessor.Inst.EndWaitNetworkLoading();

                if (result == Define.ServerResult.ERR_FAILED_BLACK_USER)
                {
                    int BeginTime = 0;
                    int EndTime = 0;

                    if (data.Keys.Contains("begin_time"))
                    {
                        BeginTime = int.Parse(data["begin_time"].ToString());
                    }

                    if (data.Keys.Contains("end_time"))
                    {
                        EndTime = int.Parse(data["end_time"].ToString());
                    }

                    DateTime BeginDate = GamerData.GetDateTime(BeginTime);
                    DateTime EndDate = GamerData.GetDateTime(EndTime);

                    Config.blackUserTime = string.Format("{0}/{1}/{2} ~ {3}/{4}/{5}",
                            BeginDate.Year, BeginDate.Month.ToString("00"), BeginDate.Day.ToString("00"),
                            EndDate.Year, EndDate.Month.ToString("00"), EndDate.Day.ToString("00"));
                }
            } else
            {
                NetworkProcessor.Inst.EndWaitNetworkLoading();
            }

            ProcessResponseData(_www.error, result, data, _requestData.GetID());

            if (showErrorMsg)
            {
                CheckErrorMsg(_www.error, result);
            }
            References.IsRequet = false;
        }

        public static bool CheckErrorMsg(string _error, string _result)
        {
            return CheckErrorMsg(_error, _result, true);
        }

        public static bool CheckErrorMsg(string _error,string _result,bool _showErrorMsg)
        {
            Debug.Log(_result);

            if (_error != null)
            {
                if (_showErrorMsg)
                {
                    References.ShowMsg(StringTable.Get("$$ERR_NETWORK"), OnNetError);
                    
                    string path = Application.persistentDataPath + "/ServerErrorLog.txt";
                    System.IO.File.WriteAllText(path, _error);
                }
                
                return false;
            }

            if (_result != "ERR_SUCCEED")
            {
                if (_result == Define.ServerResult.ERR_FAILED_ALREADY_REWARD ||
                    _result == Define.ServerResult.ERR_FAILED_ALREADY_TIMEOUT ||
                    _result == Define.ServerResult.ERR_FAILED_GUILD_PLAYER_EXIST ||
                    _result == Define.ServerResult.ERR_FAILED_INVALID_PASSWORD ||
                    _result == Define.ServerResult.ERR_FAILED_INVALID_USER_ID ||
                    _result == Define.ServerResult.ERR_FAILED_LEAGUE_NOT_JOIN ||
                    _result == Define.ServerResult.ERR_FAILED_NICK_EXIST ||
                    _result == Define.ServerResult.ERR_FAILED_NOT_FOUND_USER ||
                    _result == Define.ServerResult.ERR_FAILED_NOT_FOUND_SERVER ||
                    _result == Define.ServerResult.ERR_FAILED_LEAGUE_RANKER_CHANGED ||
                    _result == Define.ServerResult.ERR_FAILED_NOT_FOUND_COUPON ||
                    _result == Define.ServerResult.ERR_FAILED_COUPON_ALREADY_REWARD ||
                    _result == Define.ServerResult.ERR_FAILED_COUPON_TIME_OUT ||
                    _result == Define.ServerResult.ERR_FAILED_GUILD_ALREADY_JOIN ||
                    _result == Define.ServerResult.ERR_FAILED_GUILD_NOT_JOIN ||
                    _result == Define.ServerResult.ERR_FAILED_GUILD_MEMBER_MAX ||
                    _result == Define.ServerResult.ERR_FAILED_GUILD_WAIT_COOLTIME)
                {
                    return false;
                }
                if (_result == Define.ServerResult.ERR_FAILED_BLACK_USER)
                {
                    References.ShowMsg(StringTable.Get("$$BlockedUser") + "\n\n" + Config.blackUserTime, OnNetErrorQuit);
                    return false;
                }
                else if (_result == Define.ServerResult.ERR_FAILED_SERVER_DOWN)
                {
                    References.ShowMsg(StringTable.Get("$$ERR_FAILED_SERVER_DOWN"), OnServerDownQuit);
                    return false;
                }
                else if (_result == Define.ServerResult.ERR_FAILED_EVENT_ALREADY_CLOSE ||
                    _result == Define.ServerResult.ERR_FAILED_EVENT_NOT_OPEN||
                    _result == Define.ServerResult.ERR_FAILED_EVENT_ALREADY_CLOSE_SUB ||
                    _result == Define.ServerResult.ERR_FAILED_DAILY_ALREADY_REWARD)
                {
                    string message = StringTable.Get("$$" + _result);
                    
                    if (string.IsNullOrEmpty(message))
                    {
                        message = StringTable.Get("$$ERR_NETWORK");
                        
                        string path = Application.persistentDataPath + "/ServerErrorLog.txt";
                        System.IO.File.WriteAllText(path, _result);
                    }
                    
                    References.ShowMsg(message);
                    return false;
                }

                if (_showErrorMsg)
                {
                    string message = StringTable.Get("$$" + _result);
                    
                    if (string.IsNullOrEmpty(message))
                    {
                        message = StringTable.Get("$$ERR_NETWORK");
                        
                        string path = Application.persistentDataPath + "/ServerErrorLog.txt";
                        System.IO.File.WriteAllText(path, _result);
                    }
                    
                    References.ShowMsg(message, OnNetError);
                }

                return false;
            }

            return true;
        }

        private static void OnNetError(params object[] _params)
        {
#if PLATFORM_ANDROID && !UNITY_EDITOR
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
#elif PLATFORM_IOS && !UNITY_EDITOR
            GameCenterManager.Logout();
#endif
            References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Launcher);
        }

        private static void OnNetErrorQuit(params object[] _params)
        {
            Application.Quit();
        }

        private static void OnServerDownQuit(params object[] _params)
        {
            Application.OpenURL("http://notice.example/server-down");
            Application.Quit();
        }

        public static void ProcessResponseData(string _errorMsg, string _resultMsg, JsonData _data, ID _id)
        {
            Fensanix.App.ABaseApp.SendMsg(new Torvaria.Msg.ResultRequestServer(_errorMsg, _resultMsg, _data, _id));
        }
    }
}
