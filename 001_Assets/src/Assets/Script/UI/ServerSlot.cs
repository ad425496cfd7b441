/*
 * Fills one reusable scroll-view row for a server: its localized name, a selection marker and a
 * coloured status label. The scroll view calls UpdateData with the row's ServerData, and a click
 * hands the server's Index to the selection box.
 */
using UnityEngine;
using static Fensanix.ANewGDR;

namespace Torvaria 
{
    public class ServerSlot : UIReuseScrollViewCell
    {
        public ServerSelectBoxUI mServerSelectBoxUI;
        public UISprite mBack;
        public UILabel mName;
        public UILabel mStatus;
        public GameObject mSelectObj;

        private ServerData mServerData;

        /// <summary>
        /// CellData must be a ServerData; any other object becomes null and Init throws.
        /// </summary>
        public override void UpdateData(object CellData, int index)
        {
            ServerData _ServerData = CellData as ServerData;
            
            Init(_ServerData);
        }

	    public void Init(ServerData _Data)
        {
            mServerData = _Data;
            mName.text = StringTable.Get("$$" + _Data.mGroupNum.ToString());

            mSelectObj.SetActive(_Data.IsSelect);
            // A default status text is set first. SetStatus replaces the text and colour only for
            // NEW, HOT, BUSY and CHECK, so any other status keeps this text.
            mStatus.text = StringTable.Get("$$NeoServer");
            SetStatus(mServerData);
        }

        /// <summary>
        /// Reads the stored mServerData rather than the argument, so mServerData must be set first.
        /// </summary>
        public void SetStatus(ServerData _Data)
        {
            if (mServerData.mServerStatus == ServerStatus.NEW)
            {
                mStatus.color = new Color(1.0f, 0.78f, 0.26f);
                mStatus.text = StringTable.Get("$$Server_Status_New");
            }
            else if (mServerData.mServerStatus == ServerStatus.HOT)
            {
                mStatus.color = new Color(0.33f, 0.92f, 0.1f);
                mStatus.text = StringTable.Get("$$Server_Status_Best");
            }
            else if (mServerData.mServerStatus == ServerStatus.BUSY)
            {
                mStatus.color = new Color(1.0f, 0f, 0f);
                mStatus.text = StringTable.Get("$$Server_Status_Busy");
            }
            else if (mServerData.mServerStatus == ServerStatus.CHECK)
            {
                mStatus.color = new Color(0.75f, 0.75f, 0.75f);
                mStatus.text = StringTable.Get("$$Server_Status_Check");
            }
        }
        
        
        /// <summary>
        /// Works like Init, except that the marker is always hidden and no default status text is
        /// set.
        /// </summary>
        public void InitData(ServerData _Data)
        {
            mServerData = _Data;
            mName.text = StringTable.Get("$$" + _Data.mGroupNum.ToString());
            mSelectObj.SetActive(false);
            SetStatus(mServerData);
        }

        /// <summary>
        /// Shows the server's own name as is, without a string-table lookup, and leaves the marker
        /// and status untouched.
        /// </summary>
        public void InitNewServer(ServerData _Data)
        {
            mServerData = _Data;
            mName.text = mServerData.mName;
        }

        /// <summary>
        /// Passes only the server's Index to the selection box.
        /// </summary>
        public void OnClickEnterServer()
        {
            mServerSelectBoxUI.SelectServer(mServerData.Index);
        }

        public void SelectServer(bool _IsSelect)
        {
            mSelectObj.SetActive(_IsSelect);
        }
    }
}
