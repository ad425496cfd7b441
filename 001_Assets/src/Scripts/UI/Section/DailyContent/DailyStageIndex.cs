/*
 * One entry card used by the daily and bonus screens. SetInfo fills the icon, name and description
 * from a contents table row. The lock, complete and no-enter setters switch the lock overlay,
 * buttons, collider, grayscale icon and label text. BonusEventUI and DailyStageUI call
 * SetLockInfo, which leaves the button collider disabled; SetComplete and SetNoEnter then set the
 * card's enter state. A row whose open_status is not 1 is shown as coming soon and treated as
 * locked.
 */
using UnityEngine;
using Torvaria;

namespace Torvaria
{
    public class DailyStageIndex : MonoBehaviour
    {
        /// <summary>
        /// Day index of this card. DailyStageUI.SetButton reads it to find the contents row of the
        /// card centred in the carousel.
        /// </summary>
        public int mDaily;
        public GameObject mBlack;
        public UIReuseSprite mIcon;
        public GameObject mLock;
        public GameObject mLockBtn;
        public GameObject mBtn;
        public Collider mBtnCollider;
        public UILabel mBtnLabel;
        public UILabel mLockLevel;
        public UILabel mName;
        public UILabel mDesc;
        public GameObject mOpenTimeObj;
        public UILabel mOpenTime;
        public GameObject mLockLabelObj;
        public GameObject mCommingSoonObj;

        private int mLockLv;
        /// <summary>
        /// Lock state that SetContent stores for SetLock. It is true when the level is too low or
        /// the content is not open.
        /// </summary>
        private bool IsLvLock = false;
        
        public void SetInfo(int _Id, Fensanix.ANewGDR.AData _Td)
        {
            mIcon.spriteName = _Td.GetValue(ContentsTableKey.stage_image);
            
            mName.text = StringTable.GetContentText(_Id, ContentsTableKey.group_name_str, _Td);
            mDesc.text = StringTable.GetContentText(_Id, ContentsTableKey.group_desc_str, _Td);
        }
        
        public void SetInfo(int _Id)
        {
            SetInfo(_Id, GameDataRepository.Inst.GetContentsInfoTableData(_Id));
        }
        
        public void SetLockInfo(bool _LvLock, int _Lv,  Fensanix.ANewGDR.AData _Td)
        {
            SetContent(_LvLock, _Lv, _Td);
        }

        /// <summary>
        /// Shows the lock overlay and level number only when IsLvLock is set, and hides the
        /// open-time text and button. It disables the collider in every case, so the card stays
        /// untappable until SetComplete(false) turns it back on.
        /// </summary>
        public void SetLock()
        {
            if (mOpenTimeObj != null)
                mOpenTimeObj.SetActive(false);

            mLock.SetActive(IsLvLock);

            SetLockBtn(IsLvLock);

            if (mBtn != null)
            {
                mBtn.SetActive(false);
                mBtnLabel.text = string.Empty;
            }

            if (IsLvLock)
            {
                mLockLevel.text = mLockLv.ToString();
            }
            else
            {
                mLockLevel.text = string.Empty;
            }                
            
            mBtnCollider.enabled       = false;
        }

        /// <summary>
        /// Null-checks mOpenTimeObj, so this overload suits cards that have no open-time object.
        /// </summary>
        public void SetComplete(bool _IsComplete)
        {
            mLock.SetActive(false);            
            if (mOpenTimeObj != null)
                mOpenTimeObj.SetActive(false);
            SetLockBtn(_IsComplete);
            mBtnCollider.enabled = !_IsComplete;
            mIcon.GrayScale(_IsComplete);

            if (_IsComplete)
                mBtnLabel.text = "[FF0000]" + StringTable.Get("$$EnterComplete");
            else
                mBtnLabel.text = StringTable.Get("$$Enter");
        }

        /// <summary>
        /// Unlike the one-argument overload, this one uses mOpenTimeObj without a null check, so
        /// the card must have it assigned. A completed card also shows the open time for
        /// _OpenIndex.
        /// </summary>
        public void SetComplete(bool _IsComplete, int _OpenIndex)
        {
            mLock.SetActive(false);
            mOpenTimeObj.SetActive(false);
            SetLockBtn(_IsComplete);
            mBtnCollider.enabled = !_IsComplete;
            mIcon.GrayScale(_IsComplete);

            if (_IsComplete)
            {
                mBtnLabel.text = "[FF0000]" + StringTable.Get("$$EnterComplete");
                mOpenTimeObj.SetActive(true);
                SetOpenTime(_OpenIndex);
            }
            else
            {
                mBtnLabel.text = StringTable.Get("$$Enter");
            }
        }

        public void SetNoEnter()
        {
            mLock.SetActive(false);
            mBtnCollider.enabled = false;
            SetLockBtn(true);
            mIcon.GrayScale(true);

            if (mOpenTimeObj != null)
                mOpenTimeObj.SetActive(false);

            mBtnLabel.text = "[FF0000]" + StringTable.Get("$$NonEnter");
        }

        /// <summary>
        /// Always shows the open-time text, so mOpenTimeObj and mOpenTime must be assigned.
        /// </summary>
        public void SetNoEnter(int _OpenIndex)
        {
            mLock.SetActive(false);
            mBtnCollider.enabled = false;
            SetLockBtn(true);
            mIcon.GrayScale(true);
            mOpenTimeObj.SetActive(true);
            SetOpenTime(_OpenIndex);
            mBtnLabel.text = "[FF0000]" + StringTable.Get("$$NonEnter");
        }

        private void SetOpenTime(int _OpenIndex)
        {
            // The string key is built from the index: _OpenIndex 2 looks up
            // "$$BonusContentsOpen2".
            mOpenTime.text = StringTable.Get("$$BonusContentsOpen" + _OpenIndex.ToString());
        }

        private void SetContent(bool _LvLock, int _Lv, Fensanix.ANewGDR.AData _Td)
        {
            // Only an open_status of exactly 1 counts as open. Any other value greys the icon,
            // shows the coming-soon object and forces the lock.
            bool _IsActive = _Td.GetValueInt(ContentsTableKey.open_status) == 1 ? true : false;

            mIcon.GrayScale(!_IsActive);
            mLockLabelObj.SetActive(_IsActive);
            mCommingSoonObj.SetActive(!_IsActive);

            IsLvLock = _LvLock;

            if (!_IsActive)
                IsLvLock = true;

            mLockLv = _Lv;

            // SetLock clears mBtnLabel when mBtn exists, so the label text has to be set after it.
            SetLock();            

            if (_IsActive)
                mBtnLabel.text = StringTable.Get("$$Challenge");
            else
                mBtnLabel.text = StringTable.Get("$$ComingSoon2");
        }

        public void SetLockBtn(bool _IsActive)
        {
            if (mLockBtn != null)
                mLockBtn.SetActive(_IsActive);
        }

        public void SetEnter()
        {
            mLock.SetActive(false);            
        }

    }
}
