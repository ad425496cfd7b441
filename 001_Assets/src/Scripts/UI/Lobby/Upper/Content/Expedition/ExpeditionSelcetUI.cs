/*
 * Shows the reward preview for one expedition and sends the request to start it. OnShow receives
 * an ExpeditionUI.ExpeditionData, selects tab 1 and fills the gold label and drop slots.
 * OnClickTab switches between tabs 1, 2 and 3, which multiply the shown rewards by 1, 3 or 7 and
 * set a duration of 1, 4 or 10 hours. OnClickSelect sends a Begin request with the expedition id,
 * that duration and the nonzero guardian ids of the selected party. OnResponBegin then stores the
 * returned server time, hunt data and payment, refreshes the expedition list and closes the top
 * menu.
 */
using UnityEngine;
using System.Collections.Generic;
using Torvaria.Net.Request.Hunt;
//using Torvaria.GameMessage.Quest;
using Torvaria.Net.Request;

namespace Torvaria
{
    public class ExpeditionSelectUI : BaseSceneUI
    {
        public UIToggle mFristTab;
        public UILabel[] mTabLabels;
        public UILabel[] mDisTabLabels;

        public UILabel mGold;
        public ShopItemSlot[] mItemSlots;

        public UILabel mTitle;

        public UILabel mBtn;


        /// <summary>
        /// Set only in OnShow, and read by SetItem and StartExpedition, so OnShow must run before
        /// either of them.
        /// </summary>
        ExpeditionUI.ExpeditionData mExpeditionData;

        /// <summary>
        /// A tab number from 1 to 3, not a zero-based index; it sets both the reward multiplier in
        /// SetItem and the hour count in StartExpedition.
        /// </summary>
        int mTabIndex;

        void Start()
        {
            SetLabel();
        }

        private void SetLabel()
        {
            mTabLabels[0].text = "1 " + StringTable.Get(StringTable.eText.Hour);
            mTabLabels[1].text = "4 " + StringTable.Get(StringTable.eText.Hour);
            mTabLabels[2].text = "10 " + StringTable.Get(StringTable.eText.Hour);

            mDisTabLabels[0].text = "1 " + StringTable.Get(StringTable.eText.Hour);
            mDisTabLabels[1].text = "4 " + StringTable.Get(StringTable.eText.Hour);
            mDisTabLabels[2].text = "10 " + StringTable.Get(StringTable.eText.Hour);
            mBtn.text = StringTable.Get(StringTable.eText.ExpeditionStart);
        }
        /// <summary>
        /// Turns the first tab on, then turns off whatever toggle its group reports as active,
        /// before the window is hidden.
        /// </summary>
        public override void Hide()
        {
            mFristTab.value = true;
            UIToggle toggle = UIToggle.GetActiveToggle(mFristTab.group);
            if (toggle != null)
                toggle.value = false;

            
            base.Hide();
        }

        protected override void OnShow(object _param)
        {
            // Hide is passed as the top menu's back action.
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);

            // The parameter must be an ExpeditionData: the as cast yields null for anything else,
            // and SetItem reads from this object right after.
            mExpeditionData = _param as ExpeditionUI.ExpeditionData;
            // Each opening starts on tab 1, the one-hour option.
            mTabIndex = 1;
            SetItem(mTabIndex);

            mTitle.text = mExpeditionData.GetName();
        }

        public void OnClickTab(int _Index)
        {
            // Reselecting the current tab returns early, so the tab sound and the reward rebuild
            // happen only on a real change.
            if (mTabIndex == _Index)
                return;
            mTabIndex = _Index;
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.UITab);
            SetItem (_Index);

        }

        void SetItem(int _TabIndex)
        {
            // Tab 2 gives a multiplier of 3 and tab 3 gives 7; any other value keeps 1. For
            // example, a table gold of 120 shows 840 on tab 3.
            int stackcount=1;
            if(_TabIndex == 2)
                stackcount = 3;
            else if(_TabIndex == 3)
                stackcount = 7;

            Inventory.Item []mItems = mExpeditionData.GetDrop();

            mGold.text = (mExpeditionData.GetGold()*stackcount).ToString();
            // Slots are filled by index into the drop array, so GetDrop must return at least as
            // many entries as there are slots. Entries with tableID 0 or less hide their slot.
            for (int i = 0; i < mItemSlots.Length; i++)
            {
                mItemSlots[i].gameObject.SetActive(true);
                if (mItems[i].tableID <= 0)
                {
                    mItemSlots[i].gameObject.SetActive(false);
                }
                else
                {
                    mItemSlots[i].InitData(mItems[i].tableID, mItems[i].stackCount*stackcount,true);
                }
            }
        }

        public void OnClickSelect()
        {
            StartExpedition(null);        
        }


        public void StartExpedition(params object[] _params)
        {
            // Collects the selected party's guardian table ids and skips 0, which marks an empty
            // party position.
            List<int> mIds = new List<int>();
            foreach (int id in References._GamerData.GetPartyTableIDs(References._GamerData.selectPartyID))
	        {
                if (id == 0)
                    continue;
                
                mIds.Add(id);
     	    }
            // Duration in hours sent to the server: tab 1 gives 1, tab 2 gives 4 and tab 3 gives
            // 10. These are the same time_no values that ExpeditionData turns into seconds.
            int time = 1;
            if (mTabIndex == 2)
                time = 4;
            else if (mTabIndex == 3)
                time = 10;

            NetworkProcessor.Inst.Request(new Begin(mExpeditionData.mTableId, time, mIds), OnResponBegin);
        }

        public void Cancel(params object[] _params)
        {

        }



        void OnResponBegin(Torvaria.Msg.ResultRequestServer _msg)
        {
            // On an error result nothing local is changed.
            if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
                return;

            References._GamerData.nowTime = double.Parse(_msg.data["now"].ToString());         
			LitJson.JsonData userData = _msg.data["user"];
            // The hunt map is parsed only when the user JSON text contains "hunt"; otherwise the
            // stored expedition data stays as it was.
            if( userData.ToJson().Contains("hunt"))
                References._GamerData.SetExpeditionData(LitJson.JsonMapper.ToObject<Dictionary<string,Torvaria.ServerDataScheme.Hunt>>(userData["hunt"].ToJson()));

            References._GamerData.SetPayment(_msg);

            // Rebuilds the expedition list so the new hunt shows up with its party.
            LobbySceneLogic.Inst.contentUpperObject.mExpeditionUI.Refresh();

            LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
            
            LobbySceneLogic.Inst.topMenuUpperObject.HideUI();

            LobbySceneLogic.Inst.UpdatePlayerInfo();
        }
        public void CloseUI()
        {
            LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
        }

    }
}
