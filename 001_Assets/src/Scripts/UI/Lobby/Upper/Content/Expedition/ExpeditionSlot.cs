/*
 * Draws one expedition row in a reusable scroll list and handles clicks on it. UpdateData takes an
 * ExpeditionUI.ExpeditionData, and SetData shows either its reward items or, while it is hunting,
 * its party and a countdown. Update lowers the remaining seconds once per accumulated second, and
 * SetBar marks the data complete when the time reaches zero. Clicking a completed row sends an End
 * request; its response adds any found items, shows the result window and removes the hunt.
 * Clicking an idle row checks the expedition limits, may ask for crystals, and then opens the
 * party window.
 */
using UnityEngine;
using System.Collections.Generic;
using Torvaria.Net.Request.Hunt;
using Torvaria.ServerDataScheme;

namespace Torvaria
{
    public class ExpeditionSlot : UIReuseScrollViewCell
    {
        public ExpeditionPartyUI mExpeditionPartyUI;
        public ExpeditionResultUI mExpeditionResultUI;
        public ExpeditionSystemUI mExpeditionSystemUI;

        public GameObject mItems;
        public GameObject mTeams;
        public UILabel mTimeInfo;

        public UILabel mGold;
        public ShopItemSlot[] mItemSlots;
        public ServantSlotUI[] mPartyMembers;

        public GameObject mCompleteBack;

        public UILabel mTitle;
        public UILabel mDesc;
        public UILabel mPower;
        public UILabel mEnemyPower;
        public UILabel mCompleteLabel;

        public UISprite mBack;

        /// <summary>
        /// Adds up frame time until a whole second has passed.
        /// </summary>
        float mDeletaTime;
        /// <summary>
        /// The Ori widths are used when rewards are shown and the Party widths when the party is
        /// shown.
        /// </summary>
        int mOriWidth = 490;
        int mPartyWidth = 396;

        int mOriDescWidth = 451;
        int mPartyDescWidth = 363;

        /// <summary>
        /// Crystal cost computed in OnClickSlot and checked again in OnClickOk after the player
        /// confirms.
        /// </summary>
        int mCash;

        /// <summary>
        /// Update and SetBar write mRTime and IsComplete straight onto this object, so whatever
        /// else references the same object sees those changes.
        /// </summary>
        ExpeditionUI.ExpeditionData mExpeditionData;
        void Start()
        {
        }

        public override void UpdateData(object CellData, int index)
        {
            mExpeditionData = CellData as ExpeditionUI.ExpeditionData;
            SetData();
        }

        /// <summary>
        /// Counts down only while the expedition is hunting and not yet complete. UpdateData must
        /// have set mExpeditionData before the first frame.
        /// </summary>
        void Update()
        {

            if (mExpeditionData.IsHunting && !mExpeditionData.IsComplete)
            {
                mDeletaTime += Time.deltaTime;
                if (mDeletaTime >= 1)
                {
                    mDeletaTime = 0;
                    // Removes one second per accumulated second of frame time; for example, 3600
                    // becomes 3540 after 60 seconds. The value is recomputed from the stored
                    // server time only when SetData runs again.
                    mExpeditionData.mRTime--;

                    SetBar();
                }
            }
        }

        private void SetData()
        {
            mTitle.text = mExpeditionData.GetName();
            mDesc.text = mExpeditionData.GetDesc();
            mPower.text = StringTable.Get(StringTable.eText.SuggestLevel) + " : [FF0000]" + mExpeditionData.GetLevel().ToString();
            mCompleteLabel.text = StringTable.Get(StringTable.eText.ExpeditionComplete);
            // The rewards panel and the team panel are never shown together; IsHunting picks one.
            mItems.SetActive(!mExpeditionData.IsHunting);
            mTeams.SetActive(mExpeditionData.IsHunting);
            mEnemyPower.text = StringTable.Get(StringTable.eText.SuggestLevel) + " : [FF0000]" + mExpeditionData.GetLevel().ToString();
            // The completion backdrop is hidden here and turned back on only by SetBar once time
            // has run out.
            mCompleteBack.SetActive(false);
            if (mExpeditionData.IsHunting)
            {
                // Each time the cell is filled, the remaining time is recomputed from the stored
                // server time, replacing the local countdown.
                mExpeditionData.SetRemainTime((int)References._GamerData.nowTime);
                SetTeam();
            }
            else
            {
                SetItem();
            }
        }

        void SetItem()
        {
            mBack.width = mOriWidth ;
            mDesc.width = mOriDescWidth;
            mDesc.UpdateNGUIText();
            Inventory.Item []mItems = mExpeditionData.GetDrop();
            mGold.text = mExpeditionData.GetGold().ToString();
            // Fills slots the same way as the select window, but with no multiplier and with false
            // as the last InitData argument.
            for (int i = 0; i < mItemSlots.Length; i++)
            {
                mItemSlots[i].gameObject.SetActive(true);
                if (mItems[i].tableID <= 0)
                {
                    mItemSlots[i].gameObject.SetActive(false);
                }
                else
                {
                    mItemSlots[i].InitData(mItems[i].tableID, mItems[i].stackCount,false);
                }
            }
            // Idle rows show no time.
            mTimeInfo.text = string.Empty;
        }

        private void SetTeam()
        {
            mBack.width = mPartyWidth;
            mDesc.width = mPartyDescWidth;
            mDesc.UpdateNGUIText();
            for (int i = 0; i < mPartyMembers.Length;i++ )
            {
                // Slots past the number of guardians on the hunt are turned off.
                if (mExpeditionData.mGuadrians.Count <= i)
                {
                    mPartyMembers[i].SetPartyActive(false);
                    continue;
                }
                // Guardians are looked up by table id; if a guardian is not in the player's list,
                // its slot is turned off too.
                var guardian = References._GamerData.guardians.GetGuardianByTableID(mExpeditionData.mGuadrians[i]);
                if (guardian != null)
                {
                    mPartyMembers[i].Init(guardian, false);
                }
                else
                    mPartyMembers[i].SetPartyActive(false);
                    

            }
            SetBar();
        }

        void SetBar()
        {
            // Zero or less means the hunt has finished. Setting IsComplete stops the Update
            // countdown and makes the next click end the hunt.
            if (mExpeditionData.mRTime <= 0)
            {
                mExpeditionData.IsComplete = true;
                mTimeInfo.text = "00:00:00";
                mCompleteBack.SetActive(true);
            }
            else
            {
                mTimeInfo.text = References.GetTime2(mExpeditionData.mRTime);
            }
        }

        public void OnClickSlot()
        {
            // A completed hunt is ended on the server before any limit check runs.
            if (mExpeditionData.IsComplete)
            {
                NetworkProcessor.Inst.Request(new End(mExpeditionData.mTableId), OnResponEnd);
                return;
            }
        
            int mCount = References._GamerData.mExpeditions.Count;
            // Starting a new expedition is refused once the number of running hunts reaches
            // max_count.
            if (!mExpeditionData.IsHunting && mCount >= ExpeditionTableKey.max_count)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get(StringTable.eText.NonExpedition));
                return;
            }

            // From cash_count running hunts on, each new start costs 50 crystals times (the count
            // over the threshold plus one). For example, with cash_count 2 and 3 running hunts,
            // overCount is 1 and the cost is 100.
            if (!mExpeditionData.IsHunting && mCount >= ExpeditionTableKey.cash_count)
            {
                int overCount = References._GamerData.mExpeditions.Count - ExpeditionTableKey.cash_count;
                var msg = StringTable.Get(StringTable.eText.MoreExpedition)+"(" +mCount.ToString()+"/"+ ExpeditionTableKey.cash_count.ToString() + ")";
                mCash = 50 * (overCount + 1);
                var rewardData = new AttendUI.AttendRewardData[1];
                rewardData[0] = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Crystal, 0, mCash);
                // OnClickOk is the confirm callback, and the party window opens only after its
                // crystal check.
                LobbySceneLogic.Inst.mNeedItemMsgUI.Show(rewardData, 0, StringTable.Get(StringTable.eText.ExpeditionGo), msg, OnClickOk);
                return;
            }
            // Clicking a row that is hunting but not complete does nothing.
            if (!mExpeditionData.IsHunting)
                ViewPartyUI();
        }
        public void OnClickOk()
        {
            // Stops without opening the party window when CheckCrystal rejects the cost in mCash.
            if (!LobbySceneLogic.Inst.CheckCrystal(mCash))
                return;
            ViewPartyUI();
        }

        public void ViewPartyUI()
        {
            mExpeditionPartyUI.Show(mExpeditionData);
        }

        void OnResponEnd(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
                return;

            References._GamerData.nowTime = double.Parse(_msg.data["now"].ToString());   

            LitJson.JsonData userData = _msg.data["user"];
            // find tells whether the expedition produced items; items are added and payment
            // applied only in that case.
            bool Find =  bool.Parse(_msg.data["find"].ToString());
            if (Find)
            {
                var itemD = LitJson.JsonMapper.ToObject<Dictionary<string, NItem>>(_msg.data["items"].ToJson());
                
                foreach (KeyValuePair<string,NItem> d in itemD)
                {
                    References._GamerData.Inven.AddItem(d.Value);
                }
                References._GamerData.SetPayment(_msg);
            }
            mExpeditionResultUI.Show(Find, mExpeditionData);
            // The hunt entry is removed after the result window has been shown with the same data.
            // The client list is then rebuilt from the remaining hunts and the grid is redrawn.
            References._GamerData.DeleteExpeditionData(mExpeditionData.mTableId);
            References._GamerData.mExpeditionClientData.SetExpediton(References._GamerData.mExpeditions);
            LobbySceneLogic.Inst.contentUpperObject.mExpeditionUI.SetExpedition();
            LobbySceneLogic.Inst.UpdatePlayerInfo();
        }
    }
}
