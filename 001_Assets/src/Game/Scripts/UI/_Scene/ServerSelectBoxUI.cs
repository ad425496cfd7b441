/*
 * Holds the server list model and the server selection box. ServerData parses one server from a
 * '|'-separated list of key:value pairs. ServerSelectBoxUI receives a list of these along with the
 * last-used server and marks one as selected in a reusable grid. It shows the last server
 * separately and, on Enter, passes the selected server back to ServerSelectUI. Show must come
 * first: it registers Hide as the back action, finds the last server's index by group number and
 * fills the grid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Torvaria
{
    /// <summary>
    /// One server entry. SortIndex comes from the data, while Index is set to the list position
    /// when the box fills its grid.
    /// </summary>
    [System.Serializable]
    public class ServerData
    {
        public int mGroupNum;
        public string mName;
        public ServerStatus mServerStatus;

        public bool IsOpen;
        public bool IsNew;

        public string chatting_server;

        public bool IsSelect = false;
        public int Index;

        public int SortIndex;

        public ServerData()
        {
        }

        /// <summary>
        /// For example, "GID:3|name:East|status:ON" sets mGroupNum to 3, mName to "East" and IsOpen
        /// to true. Pairs without a value and unknown keys are skipped.
        /// </summary>
        public ServerData(string _Server)
        {
            string[] _Serverlines = _Server.Split('|');

            for (int i = 0; i < _Serverlines.Length; i++)
            {
                SetServer(_Serverlines[i]);
            }
        }

        public void SetServer(string _Data)
        {
            // Only the piece after the first ':' is read, so "name:a:b" gives "a".
            string[] _Dataline = _Data.Split(':');

            if (_Dataline.Length <= 1)
            {
                return;
            }

            if (string.IsNullOrEmpty(_Dataline[1]))
            {
                return;
            }

            switch (_Dataline[0])
            {
                case "GID":
                    // int.Parse throws when the GID or sort value is not a number.
                    mGroupNum = int.Parse(_Dataline[1]);
                    break;
                case "name":
                    mName = _Dataline[1];
                    break;
                case "status":
                    SetOpen(_Dataline[1]);
                    break;
                case "isNew":
                    SetNew(_Dataline[1]);
                    break;
                case "flow":
                    SetStatus(_Dataline[1]);
                    break;
                case "chatting":
                    chatting_server = _Dataline[1];
                    break;
                case "sort":
                    SortIndex = int.Parse(_Dataline[1]);
                    break;
            }
        }

        public void SetOpen(string _Data)
        {
            // Only the exact text "ON" marks the server as open. Any other value, including "on",
            // marks it as closed.
            if (_Data == "ON")
            {
                IsOpen = true;
            }
            else
            {
                IsOpen = false;
            }
        }

        public void SetNew(string _Data)
        {
            // IsNew is set to false whatever value is given.
            IsNew = false;
        }

        public void SetStatus(string _Data)
        {
            if (_Data == "BUSY")
            {
                mServerStatus = ServerStatus.BUSY;
            }
            else if (_Data == "NEW")
            {
                mServerStatus = ServerStatus.NEW;
            }
            else if (_Data == "CHECK")
            {
                mServerStatus = ServerStatus.CHECK;
            }
            else if (_Data == "HOT")
            {
                mServerStatus = ServerStatus.HOT;
            }
            else
            {
                // Flow values other than the four listed fall back to NEW.
                mServerStatus = ServerStatus.NEW;
            }
        }
    }

    public class ServerSelectBoxUI : MonoBehaviour
    {

        public ServerSelectUI mServerSelectUI;


        public UIGrid mServerTabGrid;
        public ServerTabSlot mTabSlot;

        public GameObject mRecommendServer;

        public UIGrid mPerServerGrid;
        public UIGrid mNewServerGrid;

        public ServerSlot[] mPerServerSlots;
        public ServerSlot[] mNewServerSlots;

        public UIReuseGrid mServerGrid;
        public GameObject mServerObj;
        public ServerSlot[] mServerSlots;

        public GameObject mTabScorll;
        public UILabel mTitle;

        public UILabel mPerServerLabel;
        public UILabel mNewServerLabel;

        public UILabel mLogoutLabel;

        public UILabel[] mServerStatuLabels;
        public UISprite[] mServerStatus;


        public UILabel mLastServerDesc;

        public ServerSlot mLastServerSlot;

        public UILabel mServerListLabel;

        public UILabel mNoSelectServerLabel;

        /// <summary>
        /// Replaced by the list passed to Show. The same objects get Index and IsSelect written
        /// into them.
        /// </summary>
        List<ServerData> mServers = new List<ServerData>();
        List<ServerData> mNewServers;
        ArrayList mSelectServers;

        /// <summary>
        /// mLastServer is the server passed to Show, and mSelectServer is the highlighted one that
        /// Enter sends.
        /// </summary>
        ServerData mLastServer;
        ServerData mSelectServer;

        List<ServerTabSlot> mTabs = new List<ServerTabSlot>();

        void Start()
        {
            SetLable();
        }

        void SetLable()
        {
            mTitle.text = StringTable.Get("$$ServerList");
        }


        /// <summary>
        /// Destroys every child of the tab grid except the first.
        /// </summary>
        void Clear()
        {
            int i = 0;
            foreach (Transform child in mServerTabGrid.transform)
            {
                if (i == 0)
                {
                    i++;
                }
                else
                {
                    Destroy(child.gameObject);
                }
            }
        }

        void AddServerSlot(ServerData _Data)
        {
            GameObject _New = Fensanix.Util.InstantiatePrefab(mServerObj, mServerGrid.transform);
            ServerSlot _Slot = _New.GetComponent<ServerSlot>();
            _Slot.Init(_Data);
        }

        void AddServerTabSlot(int _Index)
        {
            GameObject _New = Fensanix.Util.InstantiatePrefab(mTabSlot.gameObject, mServerTabGrid.transform);
            ServerTabSlot _Slot = _New.GetComponent<ServerTabSlot>();

            _Slot.Init(_Index, this);
            mTabs.Add(_Slot);
        }

        void AdPerdServerTabSlot(int _Index)
        {
            GameObject _New = Fensanix.Util.InstantiatePrefab(mTabSlot.gameObject, mPerServerGrid.transform);
            ServerTabSlot _Slot = _New.GetComponent<ServerTabSlot>();

            _Slot.Init(_Index, this);
        }

        void AddNewServerTabSlot(int _Index)
        {
            GameObject _New = Fensanix.Util.InstantiatePrefab(mTabSlot.gameObject, mNewServerGrid.transform);
            ServerTabSlot _Slot = _New.GetComponent<ServerTabSlot>();

            _Slot.Init(_Index, this);
        }

        /// <summary>
        /// The index into mServers of the highlighted server.
        /// </summary>
        int mIndex;

        public void Show(List<ServerData> _Servers, ServerData _SelectServer)
        {
            References.SetUIHide(References.UIBack.ServerUI, Hide);
            gameObject.SetActive(true);

            mServers = _Servers;
            mLastServer = _SelectServer;

            mIndex = 0;
            // Matches by group number, not by reference. With no match, or no last server, the
            // first server is highlighted.
            if (mLastServer != null)
            {
                for (int i = 0; i < mServers.Count; i++)
                {
                    if (mLastServer.mGroupNum == mServers[i].mGroupNum)
                    {
                        mIndex = i;
                        break;
                    }
                }
            }
            else
            {
                mIndex = 0;
            }

            SetServer();
        }

        void SetServer()
        {
            // The grid is initialised only once, while it still has no children.
            if (mServerGrid.transform.childCount == 0)
            {
                mServerGrid.InitData(null, null);
            }

            mServerGrid.ClearItem();

            // Each server is rewritten with its position and a selection flag, so only the entry
            // at mIndex ends up selected. With an empty list nothing is selected, and
            // mSelectServer keeps its old value.
            for (int i = 0; i < mServers.Count; i++)
            {
                mServers[i].Index = i;
                mServers[i].IsSelect = false;

                if (i == mIndex)
                {
                    mServers[i].IsSelect = true;
                    mSelectServer = mServers[i];
                }

                mServerGrid.AddItem(mServers[i]);
            }

            mServerGrid.UpdateAllCellData();

            // Without a last server, a no-selection label takes the place of the last-server slot.
            if (mLastServer == null)
            {
                mLastServerSlot.gameObject.SetActive(false);
                mNoSelectServerLabel.gameObject.SetActive(true);
            }
            else
            {
                mNoSelectServerLabel.gameObject.SetActive(false);
                mLastServerSlot.gameObject.SetActive(true);
                mLastServerSlot.InitData(mLastServer);
            }
        }

        public void SelectServer(int _Index)
        {
            // Selecting the already highlighted server does nothing. Any other index rebuilds the
            // whole grid.
            if (mIndex == _Index)
            {
                return;
            }

            mIndex = _Index;

            SetServer();
        }

        /// <summary>
        /// Tab 0 is mTabSlot itself, and tab n maps to mTabs[n-1]. For example, _Index 2 turns on
        /// mTabs[1] and turns every other tab off.
        /// </summary>
        void SetToggle(int _Index)
        {
            if (_Index == 0)
            {
                mTabSlot.SetToggle(true);
                for (int i = 0; i < mTabs.Count; i++)
                {
                    mTabs[i].SetToggle(false);
                }
            }
            else
            {
                mTabSlot.SetToggle(false);
                for (int i = 0; i < mTabs.Count; i++)
                {
                    if (i == _Index - 1)
                    {
                        mTabs[i].SetToggle(true);
                    }
                    else
                    {
                        mTabs[i].SetToggle(false);
                    }
                }
            }
        }

        public void Hide()
        {
            // Hiding releases the grid's prefabs, restores UI state through References and removes
            // the extra tabs.
            gameObject.SetActive(false);
            mServerGrid.ClearPrefab();

            References.SetUIStatue();

            Clear();
        }

        public void OnClickEnterServer()
        {
            // Enters the server that SetServer last marked as selected.
            mServerSelectUI.RequestServerSelect(mSelectServer);
        }

        public void LogOut()
        {
            // The box hides before the logout is passed on to ServerSelectUI.
            Hide();
            mServerSelectUI.LogOut();
        }
    }
}
