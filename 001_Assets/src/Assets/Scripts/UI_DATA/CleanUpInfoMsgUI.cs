/*
 * Builds and runs the popup that lets the player raid a stage once or three times. Show fills the
 * grid with item slots, keeps the stage id and the RaidEndUI to hand off to, registers Hide as the
 * back handler and opens the window. Each raid button runs the same chain of checks: hard-mode
 * remaining count, an existing clear record, enough clean tickets, and enough entry points. A
 * failed check shows a system message. A passing request hides this popup, which also empties the
 * grid, and passes the count to RaidEndUI.
 */
using Fensanix;
using static Fensanix.ANewGDR;
using UnityEngine;

using Torvaria.Net.Request;
using Torvaria.Msg;

using LitJson;
using System;
using Torvaria.ServerDataScheme;

namespace Torvaria
{
    public class CleanUpInfoMsgUI : BaseSceneUI
    {
        public UIGrid mGrid;
        public GameObject mReward;
        public UILabel mDesc;

        public UILabel mCleanUpOneBtnLabel;
        public UILabel mCleanUpThreeBtnLabel;
        public UILabel mCancelBtnLabel;
        public UILabel mTitle;

        /// <summary>
        /// Both fields are only assigned in Show, so a raid click before Show has run has no stage
        /// or end screen to work with.
        /// </summary>
        private RaidEndUI mRaidEndUI;
        private int mStageId;

        private bool IsShow;

        void Start()
        {
            SetLabel();
        }
        public void SetLabel()
        {
            mCleanUpOneBtnLabel.text = StringTable.Get("$$Raid") + " X1";
            mCleanUpThreeBtnLabel.text = StringTable.Get("$$Raid") + " X3";
            mCancelBtnLabel.text = StringTable.Get("$$No");
            mTitle.text = StringTable.Get("$$Raid");
        }

        /// <summary>
        /// Uses InitNeedItem, whereas AddItemSlot calls Init on the same prefab component; each new
        /// instance is activated only after it has been initialised.
        /// </summary>
        private void AddRewardSlot(AttendUI.AttendRewardData _Data)
        {
            var item = Util.InstantiatePrefab(mReward, mGrid.transform);
            item.GetComponent<AttendRewardSlot>().InitNeedItem(_Data);
            item.SetActive(true);
        }

        private void AddItemSlot(AttendUI.AttendRewardData _Data)
        {
            var item = Util.InstantiatePrefab(mReward, mGrid.transform);
            item.GetComponent<AttendRewardSlot>().Init(_Data);
            item.SetActive(true);
        }

        /// <summary>
        /// Unity's Destroy is deferred to the end of the frame, so removing children while
        /// enumerating the grid transform does not disturb the loop.
        /// </summary>
        private void ClearIcon()
        {
            foreach (Transform node in mGrid.transform)
            {
                Destroy(node.gameObject);
            }
        }

        /// <summary>
        /// The grid is filled before the window opens; null entries in _Datas are skipped by
        /// SetItem.
        /// </summary>
        public void Show(AttendUI.AttendRewardData[] _Datas, string _Desc, int _StageId, RaidEndUI _RaidEndUI)
        {
            SetItem(_Datas);
            mDesc.text = _Desc;
            mStageId = _StageId;
            mRaidEndUI = _RaidEndUI;
            // Hide is registered as the close callback under the StageCleanUpSelectUI back entry,
            // so the shared back handling closes this popup.
            References.SetUIHide(References.UIBack.StageCleanUpSelectUI, new TopMenuUpperObject.OnHide(Hide));

            Show();
        }

        private void SetReward(AttendUI.AttendRewardData[] _Datas)
        {
            for (int i = 0; i < _Datas.Length; i++)
            {
                if (_Datas[i] != null)
                {
                    AddRewardSlot(_Datas[i]);
                }
            }

            mGrid.Reposition();
        }

        private void SetItem(AttendUI.AttendRewardData[] _Datas)
        {
            for (int i = 0; i < _Datas.Length; i++)
            {
                if (_Datas[i] != null)
                {
                    AddItemSlot(_Datas[i]);
                }
            }
            mGrid.Reposition();
        }

        protected override void OnShow(object _param)
        {

        }

        /// <summary>
        /// Hides the popup, restores the shared UI state and destroys every reward slot, so the
        /// next Show starts from an empty grid.
        /// </summary>
        public override void Hide()
        {
            IsShow = false;
            References.SetUIStatue();
            ClearIcon();
            window.SetActive(false);
        }
        public void OnClickRaidOne()
        {
            OnClickRaidGame(1);
        }
        public void OnClickRaidThree()
        {
            OnClickRaidGame(3);
        }
        void OnClickRaidGame(int count)
        {
            OnClickRaidGame(count, mStageId);
        }
        /// <summary>
        /// Checks run in a fixed order and the first failure returns with its message. A hard-mode
        /// stage with Count 2 asked for 3 raids stops at the first check. A missing clear record
        /// stops at the second. With 2 tickets and count 3 the third check fails. With
        /// need_enter_point 6, three raids need a ticket value of at least 18, otherwise the player
        /// is offered BuyTicket.
        /// </summary>
        private void OnClickRaidGame(int count, int _StageId)
        {
            var item = References._GamerData.Inven.InInven(Torvaria.Define.Value.CleanTicket);
            int itemCount = (item == null ? 0 : item.stackCount);

            var _StageTableData = GameDataRepository.Inst.GetStageTableData(_StageId);
            Stage.Clear stageInfo = References._GamerData.StageData.GetStageInfo(_StageId);

            if(_StageId >= Stage.hardModeIndex && stageInfo != null && stageInfo.Count < count)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NonCount"));
                return;
            }

            if (stageInfo == null)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NoStageRaid"));
                return;
            }

            if (itemCount <= 0 || itemCount < count)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NoRaidTicket"));
                return;
            }

            if (References._GamerData.ticket < count * _StageTableData.GetValueInt(StageTableKey.need_enter_point))
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NoLeaf"), BuyTicket);
                return;
            }

            // The popup is closed before the end screen opens, and closing clears the reward grid.
            Hide();
            mRaidEndUI.Show(count);
        }

        /// <summary>
        /// The params argument is ignored; the signature only has to fit the sysMsgUI callback.
        /// </summary>
        public void BuyTicket(params object[] _params)
        {
            LobbySceneLogic.Inst.topMenuUpperObject.BuyTicket();
        }
    }
}
