/*
 * Runs the lobby chat over a Socket.IO connection and supplies the widgets that show chat lines,
 * scrolling text and class skills. ChattingManager is one shared instance: initInstance builds it
 * and connects, and the server's firstConnect event makes it register the user, join the guild
 * channel and ask for the notice. Each incoming message is appended to the general or guild list.
 * ChatSet and GuildChatSet turn a list into an index-keyed dictionary for the ChatUI given through
 * setChatUI, and currentTab decides which list is redrawn when a message arrives. ChattingSlot
 * renders one entry, MoveObject slides a label until it passes an end point, and ClassSkillSlot
 * fills one skill row.
 */
using System;
using UnityEngine;
using Fensanix;
using System.Collections.Generic;

namespace Torvaria
{
    public class ChattingManager
    {
        SocketIO.SocketIOComponent socket;
        ChatUI ui;
        /// <summary>
        /// The field initializer is overwritten by the constructor argument before init connects,
        /// so the value passed to initInstance is the host actually used.
        /// </summary>
        public string serverip = Net.Config.chatHost;

        private ChattingManager(string ip)
        {
            serverip = ip;
            init();
        }

        /// <summary>
        /// Null until initInstance runs and null again after close, so getInstance callers must
        /// handle null.
        /// </summary>
        private static ChattingManager _instance = null;
        /// <summary>
        /// General channel lines, emptied by ChangeChannel; guildDatas is never emptied here and
        /// also receives the connect and error lines.
        /// </summary>
        List<Torvaria.ServerDataScheme.ChatData> datas = new List<Torvaria.ServerDataScheme.ChatData>();
        List<Torvaria.ServerDataScheme.ChatData> guildDatas = new List<Torvaria.ServerDataScheme.ChatData>();

        public int channelNum;

        private bool initialized = false;
        /// <summary>
        /// 0 shows the general list and 1 the guild list; this value picks which list an incoming
        /// message redraws.
        /// </summary>
        private int currentTab = 0;
        private bool connected = false;
        int debugFirstConnectCount = 0;

        public bool getConnected()
        {
            return connected;
        }

        /// <summary>
        /// Creates the instance only once; a later call with a different ip is ignored until close
        /// resets _instance.
        /// </summary>
        public static void initInstance(string ip)
        {
            if (_instance == null)
            {
                _instance = new ChattingManager(ip);
            }
        }

        public static ChattingManager getInstance()
        {
            return _instance;
        }

        void init()
        {
            // With no network the socket is never created, so socket stays null, the send methods
            // return early and initialized stays false.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return;
            }

            // The socket lives on its own GameObject so that close can destroy the object together
            // with the component.
            GameObject go = new GameObject ("SocketIO");
			go.AddComponent ("SocketIOComponent");//컴포넌트 추가
			socket = go.GetComponent<SocketIO.SocketIOComponent> ();
			// The URL asks the Socket.IO server for Engine.IO protocol 4 over the websocket
			// transport on the configured chat port.
			socket.ConnectStart ("ws://" + serverip + ":" + Net.Config.chatPort + "/socket.io/?EIO=4&transport=websocket");
			//접속하는 방식, 서버 주소 넣기
			socket.On ("error", OnError);//에러 받으면 ...
			socket.On ("close", OnClose);
			socket.On ("receive", OnReceiveMSG);
            socket.On ("guildreceive", OnReceiveGuildMSG);
			socket.On ("joinChannel", joinChannel);
			socket.On ("firstConnect", OnFirstConnect);
			socket.On ("notice", OnRecieveNotice);
            socket.On ("receiveAnnounce", OnAnnounce);
            initialized = true;
        }

        /// <summary>
        /// Closes and destroys the socket object, drops the instance so initInstance can build a
        /// new one, and empties the stored announce list.
        /// </summary>
        public static void close()
        {
            if (_instance != null)
            {
                if (_instance.socket != null)
                {
                    _instance.socket.Close ();
                    GameObject.Destroy(_instance.socket.gameObject);
                }
				_instance = null;
                if (References._GamerData != null) {
                    if (References._GamerData.mAnnounceList != null) {
                        References._GamerData.mAnnounceList.Clear();
                    }
                }
            }
        }

        void OnAnnounce(SocketIO.SocketIOEvent e)
        {
            // The announce is stored on the gamer data and also appended to the general list under
            // a fixed sender label, but it is redrawn only when the general tab is showing.
            string announce = e.data.GetField("announce").str;
            Debug.Log("OnAnnounce:" + announce);
            Torvaria.ServerDataScheme.ChatData data = new Torvaria.ServerDataScheme.ChatData();

            References._GamerData.SetAnnounceList(announce);
            data.msg = announce;
            data.nickname = "알림";
            datas.Add(data);
            if (currentTab == 0)
                ChatSet(); // 공지갱신
        }

        void OnRecieveNotice(SocketIO.SocketIOEvent e)
        {
            // The lobby ChatUI shows the notice right away; in other scenes it is kept on
            // _GamerData.notice. In both cases it also goes to SetAnnounceNotice.
            string notice = e.data.GetField("notice").str;
            if ( ui != null)    // Lobby 에서
            {
                ui.SetNotice(notice);
            }
            else    // Lobby 가 아닌 씬에서
            {
                References._GamerData.notice = notice;
            }
            References._GamerData.SetAnnounceNotice(notice);
            Debug.Log(notice);
        }

        void OnFirstConnect(SocketIO.SocketIOEvent e)
        {
            // Counts firstConnect events for the log only.
            debugFirstConnectCount++;
            Debug.Log ("debugFirstConnectCount:" + debugFirstConnectCount);
			// The user id is sent as the nick, which is why ChattingSlot compares nicknames with
			// userId to colour the user's own lines.
			initUserInfo (References.serverGUID, References._GamerData.userId);
			// Only a guild number above zero joins a guild channel, and that number, as a string,
			// is the channel name.
			if (References._GamerData.myGuild.mNum > 0)
            {
                JoinGuildChannel(References.serverGUID, References._GamerData.myGuild.mNum + "");
            }
            // One shared entry goes into both lists, so either tab starts with the connect line;
            // only the general list is redrawn here.
            Torvaria.ServerDataScheme.ChatData data = new Torvaria.ServerDataScheme.ChatData();
            data.msg = "채팅 서버에 접속";
            data.nickname = "Notice";
            guildDatas.Add(data);
            datas.Add(data);
            ChatSet();
            connected = true;
            // connected is set before the notice is requested; the reply arrives through
            // OnRecieveNotice.
            socket.Emit("getNotice");
        }

        /// <summary>
        /// announce, broadcastChat and broadcastGuildChat all send the text as a data field and
        /// differ only in the event name; each does nothing without a socket.
        /// </summary>
        public void announce (string data)
        {
            if (socket == null)
                return;
            JSONObject jsonData = new JSONObject();
            jsonData.AddField("data", data);
            socket.Emit ("announce", jsonData);
        }

        public void broadcastChat (string data)
        {
            if (socket == null)
                return;
            JSONObject jsonData = new JSONObject();
            jsonData.AddField("data", data);
            socket.Emit ("broadcast", jsonData);
        }

        public void broadcastGuildChat(string data)
        {
            if (socket == null)
                return;
            JSONObject jsonData = new JSONObject();
            jsonData.AddField("data", data);
            socket.Emit("guildBroadcast", jsonData);
        }

        public void setChatUI(ChatUI ui)
        {
            this.ui = ui;
        }

        //C-NODE와 같이 유저 게임 식별값과 닉네임을 서버로 전달한다.
        public void initUserInfo(int gid, string nickname)
        {
			JSONObject jsonData = new JSONObject();
			jsonData.AddField ("gid", gid);
			jsonData.AddField ("nick", nickname);
			// Sent as the connect event; OnFirstConnect calls this with References.serverGUID and
			// the user id.
			socket.Emit ("connect", jsonData);
		}

        /// <summary>
        /// The message needs data and nick fields. The entry is always stored, but the view is
        /// redrawn only on the general tab so the guild view isn't replaced.
        /// </summary>
        void OnReceiveMSG (SocketIO.SocketIOEvent e)
        {
            Debug.Log ("msg:" + e.data.GetField ("data").str);
            Debug.Log ("nick:"+e.data.GetField ("nick").str);
            Torvaria.ServerDataScheme.ChatData data = new Torvaria.ServerDataScheme.ChatData();
			data.msg = e.data.GetField ("data").str;
			data.nickname = e.data.GetField("nick").str;
			Debug.Log ("chat set");
			datas.Add(data);
            if (currentTab == 0)
                ChatSet();
        }

        void OnReceiveGuildMSG(SocketIO.SocketIOEvent e)
        {
            Debug.Log("msg:" + e.data.GetField("data").str);
            Debug.Log("nick:" + e.data.GetField("nick").str);
            Torvaria.ServerDataScheme.ChatData data = new Torvaria.ServerDataScheme.ChatData();
            data.msg = e.data.GetField("data").str;
            data.nickname = e.data.GetField("nick").str;
            Debug.Log("chat set");
            // Stored even while the guild tab is hidden; Toggle(1) later shows the whole list.
            guildDatas.Add(data);
            if (currentTab == 1)
                GuildChatSet();
        }

        public void ChatSet ()
        {
			Debug.Log("chat set");
            // Keys are list positions as strings, e.g. three lines give "0", "1" and "2" in
            // arrival order; a new dictionary is built on every call.
            Dictionary<string, Torvaria.ServerDataScheme.ChatData> mergeChat = new Dictionary<string, ServerDataScheme.ChatData>();
            for (int i = 0; i < datas.Count; i++)
            {
                mergeChat.Add(""+i, datas[i]);
            }
            // Without a ChatUI the rebuilt dictionary is discarded, while the list itself keeps
            // growing.
            if (ui!=null)
                ui.ManagerChatSet(mergeChat);
        }

        public void GuildChatSet()
        {
            Debug.Log("guild chat set");
            Dictionary<string, Torvaria.ServerDataScheme.ChatData> mergeChat = new Dictionary<string, ServerDataScheme.ChatData>();
            for (int i = 0; i < guildDatas.Count; i++)
            {
                mergeChat.Add("" + i, guildDatas[i]);
            }
            if (ui != null)
                ui.ManagerChatSet(mergeChat);
        }

        /// <summary>
        /// Redraws the chosen list at once. An index other than 0 or 1 is stored but redraws
        /// nothing, and then no incoming message refreshes the view.
        /// </summary>
        public void Toggle(int _Index)
        {
            currentTab = _Index;
            if(_Index == 0)
                ChatSet();
            else if(_Index == 1)
                GuildChatSet();
        }

        public void ChangeChannel (int gid, int channelNum)
        {
            // Old channel lines are dropped before the join request; the joinChannel reply then
            // adds the new channel's line.
            datas.Clear();
			JSONObject jsonData = new JSONObject();
			jsonData.AddField ("gid", gid);
			jsonData.AddField ("channel", channelNum);
			socket.Emit ("joinChannel", jsonData);
		}

        public void JoinGuildChannel (int gid, string guildName)
        {
            JSONObject jsonData = new JSONObject();
            jsonData.AddField("gid", gid);
            jsonData.AddField("channel", guildName);
            // The guild channel name goes in the same channel field that ChangeChannel fills with
            // a number.
            socket.Emit("joinGuildChannel", jsonData);
        }

		//예외처리 하는곳
		void OnError (SocketIO.SocketIOEvent e)
		{
			// An error hides the chat UI and appends an Error line to both lists without
			// redrawing; the line shows on the next ChatSet or GuildChatSet.
			if (ui != null)
				ui.Hide ();
			Debug.Log (e.ToString ());
			Debug.Log ("[SocketIO] Error received: " + e.name + " " + e.data);
            Torvaria.ServerDataScheme.ChatData data = new Torvaria.ServerDataScheme.ChatData();
            data.msg = "Error";
            data.nickname = "Error";
            guildDatas.Add(data);
			datas.Add(data);
		}

		void OnDisconnect (SocketIO.SocketIOEvent e)
		{
			connected = false;
			socket.Close ();
			if (ui != null)
				ui.Hide ();
			Debug.Log (e.ToString ());
		}

		void OnClose (SocketIO.SocketIOEvent e)
		{
            connected = false;
            if (ui != null)
                ui.Hide ();
			// close runs from inside the socket's own close handler, so afterwards the instance is
			// gone and getInstance returns null.
			close ();
			Debug.Log ("[SocketIO] Close received: " + e.name + " " + e.data);
		}

		void joinChannel (SocketIO.SocketIOEvent e)
		{
			Debug.Log ("join channel:" + e.data.GetField ("channel").str);
            if (ui != null)
            {
                ui.ChangeChannelName(e.data.GetField("channel").str);
            }
            connected = true;
			// The channel arrives as a string and becomes channelNum through Convert.ToInt32,
			// which throws for a non-integer after the UI label and connected flag are already
			// updated.
			channelNum = Convert.ToInt32 (e.data.GetField ("channel").str);
            Torvaria.ServerDataScheme.ChatData data = new Torvaria.ServerDataScheme.ChatData();
            data.msg = e.data.GetField ("channel").str + " 채널에 접속";
			data.nickname = "Notice";
			datas.Add(data);
            ChatSet();
        }
    }

    /// <summary>
    /// One reusable scroll cell for a chat entry; the scroll view hands each cell a ChatData
    /// through UpdateData.
    /// </summary>
    public class ChattingSlot : UIReuseScrollViewCell
    {
        public UISprite       mIcon;
        public UILabel        mMsg;
        public UILabel        mID;
        public UILabel        mTime;

        private ServerDataScheme.ChatData mChatData;
        
        public override void UpdateData(object _CellData, int _index)
        {
            // The cast throws if the cell data is not a ChatData.
            mChatData = (ServerDataScheme.ChatData)_CellData;
            SetData();
        }

        void SetData()
        {
            System.DateTime DayTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            DayTime = DayTime.AddSeconds(mChatData.lastmodified);

            string nick = mChatData.nickname;
            // A line whose nickname equals the user's id is coloured light blue, and any other
            // line white; initUserInfo explains why the id is the nick.
            mMsg.color = SetMsgColor(nick);

            mMsg.text = nick + ": " + mChatData.msg;
        }
        Color SetMsgColor(string _Id)
        {
            if (string.Equals(_Id, References._GamerData.userId))
            {
                return new Color(0.25f, 0.62f, 1.0f);
            }
            return Color.white;
        }

        public void Refresh()
        {
        }
    }

    /// <summary>
    /// Slides a label along one axis at mMoveSeed units per second and destroys the object once it
    /// passes mEnd.
    /// </summary>
    public class MoveObject : MonoBehaviour
    {
        public enum Movement
        {
            Horizontal,
            Vertical,
        }

        public UILabel      mText;
        public float        mStart;
        public float        mEnd;
        public float        mMoveSeed             = 1f;
        /// <summary>
        /// 1 moves toward larger coordinates and -1 toward smaller; any value other than -1 uses
        /// the reached-or-above end test.
        /// </summary>
        public int          mMoveDirection        = 1;
        public Movement     mMovement;

        Transform mTrans;

        void Start ()
        {
            mTrans = transform;

            Vector3 pos         = mTrans.localPosition;
            // Starts one label width behind mStart, e.g. mStart 0, width 200 and direction 1 give
            // x = -200, so the text enters from outside. Only x is set, even for vertical
            // movement.
            pos.x               = mStart - (mMoveDirection * mText.width);
            mTrans.localPosition = pos;
        }

        void Update ()
        {
            Vector3 pos = mTrans.localPosition;
            // MOVE HORIZONTAL
            if (mMovement == Movement.Horizontal)
            {
                // Frame-rate independent: mMoveSeed 100 with direction -1 moves 100 units per
                // second toward smaller values.
                pos.x += mMoveDirection * mMoveSeed * Time.deltaTime;
            }
            // MOVE VERTICAL
            else if (mMovement == Movement.Vertical)
            {
                pos.y += mMoveDirection * mMoveSeed * Time.deltaTime;
            }
            mTrans.localPosition = pos;


            // JUST DESTROY ME!
            if (mMovement == Movement.Horizontal)
            {
                // The end test follows the travel direction, e.g. moving at -1 from 0 with speed
                // 100 and mEnd -300 destroys the object after about three seconds.
                if (mMoveDirection == -1)
                {
                    if (pos.x <= mEnd)
                    {
                        Destroy (gameObject);
                    }
                }
                else
                {
                    if (pos.x >= mEnd)
                    {
                        Destroy (gameObject);
                    }
                }
            }
            else if (mMovement == Movement.Vertical)
            {
                if (mMoveDirection == -1)
                {
                    if (pos.y <= mEnd)
                    {
                        Destroy (gameObject);
                    }
                }
                else
                {
                    if (pos.y >= mEnd)
                    {
                        Destroy (gameObject);
                    }
                }
            }
        }

    }

    /// <summary>
    /// One selectable class skill row: Init fills it, and OnClickSkill marks it and asks the
    /// guardian skill UI to refresh.
    /// </summary>
    public class ClassSkillSlot : MonoBehaviour
    {
        public UIReuseSprite icon;
        public GameObject    newMark;
        public GameObject    select;
        public UILabel       level;
        public UILabel       name;
        public UILabel       desc;

        private Servant      mGuardian;

        public void Init (int _ClassID, ClassType _ct, bool _select, bool _new)
        {
            // The two tanker types share one icon, as do the long-range physical and magic
            // dealers; any other ClassType throws.
            switch (_ct)
            {
            case ClassType.PhyiscalTanker:
            case ClassType.MagicTanker:
                icon.spriteName = Define.SpriteName.TankerCommandIcon;
                break;
            case ClassType.PhyiscalShortDealer:
                icon.spriteName = Define.SpriteName.ShortDealerCommandIcon;
                break;
            case ClassType.PhyiscalLongDealer:
            case ClassType.MagicDealer:
                icon.spriteName = Define.SpriteName.LongDealerCommandIcon;
                break;
            case ClassType.Supporter:
                icon.spriteName = Define.SpriteName.SupporterCommandIcon;
                break;
            default:
                throw new Exception ("");
            }

            // The new mark and select frame are only switched off here, never on, so a true flag
            // keeps whatever state the object already has.
            if (_new == false)
                newMark.SetActive (false);

            if (_select == false)
                Unselect ();

            // The skill's table row is looked up by class id and passed to StringTable for the
            // name and description, and the level label is cleared.
            ANewGDR.AData data = GameDataRepository.Inst.GetSkillTableData (_ClassID);

            level.text  = "";
            name.text   = StringTable.GetSkillText (_ClassID, SkillTableKey.name, data);
            desc.text   = StringTable.GetSkillText (_ClassID, SkillTableKey.desc, data);
        }

        public void Select ()
        {
            select.SetActive (true);
        }

        public void Unselect ()
        {
            select.SetActive (false);
        }

        public void OnClickSkill ()
        {
            // This row turns on its own select mark before the guardian skill UI refreshes;
            // nothing here clears other rows.
            Select ();
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSkillUI.RefreshClassSkill ();
        }
    }
}
