/*
 * Weekly daily-stage carousel with one DailyStageIndex per day, read from contents rows
 * ContentsInfoTableKey.daily + i. Show fills every card and finds today's card by calling
 * CompareDaily on each row's open_date. It then sets the shared enter button from whether
 * LobbyClock.StageEnter is positive and centres the carousel on that card. After that, each
 * centring calls SetButton through the onCenter event to recompute the button for the card in
 * front. mDay holds the day the enter button acts on: OnClickDaliyEvent opens the level screen for
 * it, and Hide centres back on it.
 */
using UnityEngine;
using Torvaria;
using Torvaria.Msg;
using Torvaria.Net;
using Fensanix;
using LitJson;

namespace Torvaria
{
    public class DailyStageUI : BaseSceneUI
    {
        public DailyStageIndex[] mDailyEvents;
        public UIReuseCenterOnChild mCenter;
        public UILabel mBtnLabel;
        public GameObject mBtn;
        private int mDay;
        private int[] mLv;

        private void Start()
        {
            // Subscribed once in Start so every centring of the carousel updates the button for
            // the centred card.
            mCenter.onCenter += SetButton;
        }

        public void OnShow(object _param)
        {
            Show();
        }

        #region Callback

        private void OnResponseSetContents(ResultRequestServer _msg)
        {
            if (!Response.CheckErrorMsg(_msg.error, _msg.result))
                return;

            JsonData uf = _msg.data["user"];

            References._GamerData.SetContents(uf["contents"]);

            Show();
        }

        #endregion

        #region Public

        /// <summary>
        /// false shows the button with the enter label; true hides the button and shows the red
        /// completed label.
        /// </summary>
        public void SetComplete(bool _IsComplete)
        {
            mBtn.SetActive(!_IsComplete);            

            if (_IsComplete)
                mBtnLabel.text = "[FF0000]" + StringTable.Get("$$EnterComplete");
            else
                mBtnLabel.text = StringTable.Get("$$Enter");
        }

        public void SetNoEnter()
        {
            mBtn.SetActive(false);
            mBtnLabel.text = "[FF0000]" + StringTable.Get("$$NonEnter");
        }

        public void Show()
        {
            mLv = new int[mDailyEvents.Length];

            // A positive value means stage entry is open now; zero or less means it is not.
            int _StageEnter = LobbyClock.StageEnter();            

            bool _IsEnter = _StageEnter > 0 ? true : false;          

            // -1 means no card has matched today yet, so only the first matching card in array
            // order becomes the focus.
            int _DayIndex = -1;
            bool _IsComplete = false;
            bool _ShowComplete = true;

            for (int i = 0; i < mDailyEvents.Length; ++i)
            {                
                Fensanix.ANewGDR.AData _cContentsInfoTableData = GameDataRepository.Inst.GetContentsInfoTableData(ContentsInfoTableKey.daily + i);

                mDailyEvents[i].mDesc.text = StringTable.GetContentText(ContentsInfoTableKey.daily + i, ContentsTableKey.group_desc_str, _cContentsInfoTableData);

                mLv[i] = _cContentsInfoTableData.GetValueInt(ContentsTableKey.open_level + "_1");

                mDailyEvents[i].mIcon.spriteName = _cContentsInfoTableData.GetValue(ContentsTableKey.stage_image);
                string _OpenDay = _cContentsInfoTableData.GetValue(ContentsTableKey.open_date);

                bool _IsActive = false;                
                bool _IsLvLock = false;

                if (References._GamerData.teamLevel < mLv[i])
                    _IsLvLock = true;

                mDailyEvents[i].SetLockInfo(_IsLvLock, mLv[i], _cContentsInfoTableData);

                if (_IsEnter)
                {
                    if (References._GamerData.CompareDaily(_OpenDay))
                    {
                        if (_DayIndex < 0) { _DayIndex = i; _IsComplete = true; _ShowComplete = false; }   // today's, in its window: its enter button
                    }
                    else
                    {
                        mDailyEvents[i].mIcon.GrayScale(true);
                        _IsActive = false;
                    }
                }
                else
                {
                    // When entry is closed, today's card still becomes the focus, but the button
                    // gets the not-enterable state.
                    if (References._GamerData.CompareDaily(_OpenDay) && _DayIndex < 0)
                    {
                        _DayIndex = i;
                        _IsComplete = false;
                    }
                    mDailyEvents[i].mIcon.GrayScale(true);
                    _IsActive = false;
                }
                                
                // A level lock greys the icon whatever the day checks above decided.
                if (References._GamerData.teamLevel < mLv[i])
                {                    
                    mDailyEvents[i].mIcon.GrayScale(true);
                    _IsActive = false;
                }
            }

            SetLabel();                     

            // No card matched today, so the focus falls back to the first card and the button is
            // hidden with no label.
            if (_DayIndex == -1)
            {
                _DayIndex = 0;
                mBtn.SetActive(false);
                mBtnLabel.text = string.Empty;
            }
            else if (_IsComplete)
            {                
                // This branch is reached only when _ShowComplete was set to false, so the button
                // appears with the enter label.
                SetComplete(_ShowComplete);
            }
            else
            {
                SetNoEnter();
            }

            window.SetActive(true);

            mDay = _DayIndex;

            mCenter.Recenter(mDailyEvents[_DayIndex].transform);
        }

        public void SetLabel()
        {
            // Seven fixed labels, index 0 Sunday through 6 Saturday. mDailyEvents needs at least
            // seven entries, and card i is read from row daily + i.
            mDailyEvents[0].mName.text = StringTable.Get("$$SunStage");
            mDailyEvents[1].mName.text = StringTable.Get("$$MonStage");
            mDailyEvents[2].mName.text = StringTable.Get("$$TueStage");
            mDailyEvents[3].mName.text = StringTable.Get("$$WedStage");
            mDailyEvents[4].mName.text = StringTable.Get("$$ThurStage");
            mDailyEvents[5].mName.text = StringTable.Get("$$FriStage");
            mDailyEvents[6].mName.text = StringTable.Get("$$SatStage");
        }

        public override void Hide()
        {
            // Repositions the grid and centres on mDay before hiding, so the carousel shows the
            // active day when it opens again.
            mCenter.gameObject.GetComponent<UIGrid>().Reposition();
            mCenter.CenterOn(mDailyEvents[mDay].transform);

            base.Hide();
        }

        public void OnClickDaliyEvent()
        {
            // mDay changes only in Show and when SetButton finds an enterable card. It can
            // therefore differ from the centred card when that card is not enterable.
            if (References._GamerData.teamLevel < mLv[mDay])
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$Team") + " " + mLv[mDay].ToString() + " " + StringTable.Get("$$TeamPossible"));
                return;
            }

            LobbySceneLogic.Inst.contentUpperObject.mBonusEventLevelUI.Show(ContentsInfoTableKey.daily + mDay);
        }

        public void SetButton(GameObject centeredObject)
        {
            int _Day = centeredObject.GetComponent<DailyStageIndex>().mDaily;
            Fensanix.ANewGDR.AData _cContentsInfoTableData = GameDataRepository.Inst.GetContentsInfoTableData(ContentsInfoTableKey.daily + _Day);

            string _OpenDay = _cContentsInfoTableData.GetValue(ContentsTableKey.open_date);

            int _StageEnter = LobbyClock.StageEnter();

            bool _IsEnter = _StageEnter > 0 ? true : false;

            // The centred card gets the enter button only when entry is open and its open_date
            // matches today; only then does mDay follow it.
            if (_IsEnter)
            {
                if (References._GamerData.CompareDaily(_OpenDay))
                {
                    mDay = _Day;
                    SetComplete(false);
                }
                else
                {
                    mBtn.SetActive(false);
                    SetNoEnter();
                }
            }
            else
            {
                mBtn.SetActive(false);
                SetNoEnter();
            }

            // In debug builds with LobbyRefresh's IsEveryDay set, any centred day becomes
            // enterable, overriding the checks above.
            if (Debug.isDebugBuild && LobbyRefresh.Inst.IsEveryDay)
            {
                mDay = _Day;
                SetComplete(false);
            }

            // The level lock is checked last, so it hides the button even after the debug
            // override.
            if (References._GamerData.teamLevel < mLv[_Day])
            {
                mBtn.SetActive(false);
                mBtnLabel.text = string.Empty;
            }
        }

        #endregion
    }
}
