/*
 * Confirmation popup that lists cost and material slots built from AttendRewardData, with a
 * message and Yes/No buttons that run an optional OkEvent callback. The indexed Show opens
 * unconditionally and first hides the stone list; the other Show is ignored while IsShow is true
 * and registers Hide as the back action for RewardNeedUI. Slots are created under mGrid and
 * tracked in mItemIcons, and Hide destroys them all, so each Show builds its slots again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Torvaria
{
    public class GuardianSystemMsgUI : BaseSceneUI
    {
        public GameObject mReward;
        public UIGrid mGrid;
        public UILabel mDesc;
        public UILabel mOKBtnLabel;
        public UILabel mCancelBtnLabel;
        public UILabel mTitle;
        /// <summary>
        /// Slot objects created by this popup, in grid order; emptied by ClearIcon.
        /// </summary>
        private List<GameObject> mItemIcons = new List<GameObject>();

        public delegate void Click();

        Click OkEvent;

        int mIndex;

        /// <summary>
        /// Set only by the non-indexed Show; it blocks a second open and makes Hide call
        /// References.SetUIStatue.
        /// </summary>
        bool IsShow = false;

        void Start()
        {
            SetLabel();
        }

        public void SetLabel()
        {
            mOKBtnLabel.text = StringTable.Get("$$Yes");
            mCancelBtnLabel.text = StringTable.Get("$$No");
        }

        private void AddRewardSlot(AttendUI.AttendRewardData _Data)
        {
            GameObject obj = Fensanix.Util.InstantiatePrefab(mReward, mGrid.transform);
            obj.GetComponent<AttendRewardSlot>().InitNeedItem(_Data);
            obj.SetActive(true);

            mItemIcons.Add(obj);
        }

        private void AddItemSlot(AttendUI.AttendRewardData _Data)
        {
            GameObject obj = Fensanix.Util.InstantiatePrefab(mReward, mGrid.transform);
            obj.GetComponent<AttendRewardSlot>().Init(_Data);
            obj.SetActive(true);

            mItemIcons.Add(obj);
        }

        void ClearIcon()
        {
            // Destroys every grid child, not only the tracked slots. Unity defers Destroy to the
            // end of the frame, so the children remain under the grid until then.
            foreach (Transform t in mGrid.transform)
            {
                UnityEngine.Object.Destroy(t.gameObject);
            }
            mItemIcons.Clear();
        }

        public void Show(AttendUI.AttendRewardData[] _Datas, int _Index, string _Title, string _Desc, Click _OkEvent)
        {
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.MailSend);

            if (mTitle != null)
            {
                mTitle.text = _Title;
            }

            // Clearing IsShow makes a later Hide skip SetUIStatue for this opening; this overload
            // registers no back action.
            IsShow = false;
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.HideStoneList();
            SetReward(_Datas);
            mDesc.text = _Desc;
            OkEvent = _OkEvent;
            Show(null);
        }


        public void Show(AttendUI.AttendRewardData[] _Datas, string _Title, string _Desc, Click _OkEvent)
        { 
            if (IsShow)
                return;

            IsShow = true;

            if (mTitle != null)
            {
                mTitle.text = _Title;
            }

            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.MailSend);

            References.SetUIHide(References.UIBack.RewardNeedUI,new TopMenuUpperObject.OnHide(Hide));
            SetReward(_Datas);
            mDesc.text = _Desc;
            OkEvent = _OkEvent;
            Show(null);
        }
        
        /// <summary>
        /// Existing slots are reused by position and new ones appended past mItemIcons.Count; slots
        /// beyond the array length are hidden. A null entry gets no slot update but still counts
        /// toward index.
        /// </summary>
        private void SetReward(AttendUI.AttendRewardData[] _Datas)
        {
            for (int i = 0; i < mItemIcons.Count; i++)
            {
                mItemIcons[i].SetActive(true);
            }
            int index = 0;
            for (int i = 0; i < _Datas.Length; i++)
            {
                if (_Datas[i] != null)
                {
                    if (i + 1 > mItemIcons.Count)
                    {
                        AddRewardSlot(_Datas[i]);
                    }
                    else
                    {
                        mItemIcons[i].GetComponent<AttendRewardSlot>().InitNeedItem(_Datas[i]);
                    }
                }
                ++index;
            }

            for (int i = index; i < mItemIcons.Count; i++)
            {
                mItemIcons[i].SetActive(false);
            }

            // The grid is laid out once including inactive slots and then again with only the
            // active ones.
            mGrid.hideInactive = false;
            mGrid.Reposition();
            mGrid.hideInactive = true;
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
        /// Hides before running OkEvent, so the callback may open this popup again without it being
        /// closed.
        /// </summary>
        public void OnClickLobbyOk()
        {
            Hide();
            if (OkEvent!=null)
                OkEvent();
        }

        public void OnClickLobbyCancel()
        {
            Hide();
        }

        /// <summary>
        /// Runs OkEvent before Hide, so anything the callback shows in this popup is closed by the
        /// Hide that follows.
        /// </summary>
        public void OnClickOk()
        {
            if (OkEvent != null)
                OkEvent();

            Hide();
        }

        public void OnClickCancel()
        {
            Hide();
        }

        public override void Hide()
        {
            // Slots are destroyed on every hide, whichever Show opened the popup.
            if (IsShow)
                References.SetUIStatue();

            IsShow = false;
            ClearIcon();
            window.SetActive(false);
        }
    }
}
