/*
 * Lists weekly VIP packages with the same card row, tab strip, sliding and scroll limits as
 * VipOnceEvent. OnShow reads the VIP levels, fills each VipPackage through SetWeekItem, which
 * reads row 100 plus the level, and spawns Week-type cards. mVipInfoLv is the shared 1-based
 * position: tabs snap the grid, while arrows and swipes step it and Update animates the slide.
 * Hide destroys the cards and tabs so the next OnShow rebuilds them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Torvaria.ServerDataScheme;
using Fensanix;

namespace Torvaria
{
    public class VipWeekEvent : BaseSceneUI
    {
        #region Enum
        #endregion

        #region Field
        public UIGrid mPackageGrid;
        public GameObject mPackageObj;

        public GameObject mTab;
        public UIGrid mTabGrid;
        public UIScrollView mTabScroll;

        /// <summary>
        /// The highlighted 1-based tab; a click on the same tab is ignored.
        /// </summary>
        int mIndex;
        /// <summary>
        /// The tab strip panel's x may range from mMaxScroll, the leftmost, to mMinScroll, its
        /// reset position.
        /// </summary>
        float mMaxScroll;
        float mMinScroll;
        private List<UITabSlot> mTabs = new List<UITabSlot>();

        /// <summary>
        /// The 1-based card in view, from 1 to mMaxVipInfoLv.
        /// </summary>
        private int mVipInfoLv;
        private int mMaxVipInfoLv;

        private float mTabWidth = 121f;
        private float mOriTabWidth = 124;

        /// <summary>
        /// While IsMove is true, Update slides the grid at mMoveSpeed units per second toward
        /// mMovePos.
        /// </summary>
        private float mMoveSpeed;
        private float mMovePos;
        private bool IsMove;
        #endregion

        #region Unity
        private void Update()
        {
            if (IsMove)
            {
                Vector3 Pos = mPackageGrid.transform.localPosition;
                Pos.x += (mMoveSpeed * Time.deltaTime);
                // The direction of the slide decides which comparison detects passing the target;
                // the grid is then set exactly on it and the slide ends.
                if (mMoveSpeed < 0.0f)
                {
                    if (Pos.x <= mMovePos)
                    {
                        Pos.x = mMovePos;
                        IsMove = false;
                    }
                }
                else
                {
                    if (Pos.x >= mMovePos)
                    {
                        Pos.x = mMovePos;
                        IsMove = false;
                    }

                }
                mPackageGrid.transform.localPosition = Pos;
            }
        }
        #endregion

        #region Link    
        public void MovePackage(int _VipLv)
        {
            mVipInfoLv = _VipLv;
            Vector3 Pos = mPackageGrid.transform.localPosition;
            // Card n is at -cellWidth*(n-1); a 500-unit cell and level 4 give -1500, with no
            // animation.
            Pos.x = -mPackageGrid.cellWidth * (mVipInfoLv - 1);
            mPackageGrid.transform.localPosition = Pos;
            mMovePos = Pos.x;
        }
        public void MovePackage(bool _IsRight)
        {
            if (_IsRight)
            {
                if (mVipInfoLv >= mMaxVipInfoLv)
                {
                    mVipInfoLv = mMaxVipInfoLv;
                    return;
                }
                mVipInfoLv += 1;

                // The step is added to the previous target, so quick repeated clicks stack one
                // cell each.
                mMovePos -= mPackageGrid.cellWidth;
                mMoveSpeed = -5000f;
            }
            else
            {
                if (mVipInfoLv <= 1)
                {
                    mVipInfoLv = 1;
                    return;
                }
                mVipInfoLv -= 1;

                mMovePos += mPackageGrid.cellWidth;
                mMoveSpeed = 5000f;
            }
            IsMove = true;
        }
        public void OnClickRightVip()
        {
            // The early return keeps the tab strip still at the last card.
            if (mVipInfoLv >= mMaxVipInfoLv)
            {
                mVipInfoLv = mMaxVipInfoLv;
                return;
            }
            MovePackage(true);
            mTabScroll.MoveRelative(new UnityEngine.Vector3(-mTabWidth, 0, 0));
            // Overscroll past mMaxScroll is undone by moving back the exact difference.
            if (mMaxScroll >= mTabScroll.panel.transform.localPosition.x)
            {
                float _fSlotPosX = mMaxScroll - mTabScroll.panel.transform.localPosition.x;
                mTabScroll.MoveRelative(new UnityEngine.Vector3(_fSlotPosX, 0, 0));
            }
            SetTabActive(mVipInfoLv);

        }

        public void OnClickLeftVip()
        {
            if (mVipInfoLv <= 1)
            {
                mVipInfoLv = 1;
                return;
            }
            MovePackage(false);
            // A left step is clamped so the panel never goes right of mMinScroll.
            mTabScroll.MoveRelative(new UnityEngine.Vector3(mTabWidth, 0, 0));
            if (mMinScroll <= mTabScroll.panel.transform.localPosition.x)
            {
                float _fSlotPosX = mTabScroll.panel.transform.localPosition.x - mMinScroll;
                mTabScroll.MoveRelative(new UnityEngine.Vector3(-_fSlotPosX, 0, 0));
            }
            SetTabActive(mVipInfoLv);
        }

        private void AddPackage(VipOnceEvent.VipPackage _Package)
        {
            GameObject package = Util.InstantiatePrefab(mPackageObj, mPackageGrid.transform);
            package.GetComponent<VipPackageSlot>().Init(_Package, VipPackageSlot.VipPackageType.Week);
            package.SetActive(true);
        }

        private void AddTab(int _Index, string _TabLabel, UITabSlot.Click _ClickEvent)
        {
            GameObject obj = Util.InstantiatePrefab(mTab, mTabGrid.transform);
            obj.SetActive(true);
            obj.GetComponent<UITabSlot>().Init(_Index, _TabLabel, _ClickEvent, false);
            mTabs.Add(obj.GetComponent<UITabSlot>());
        }

        public void Show()
        {
            Show(null);
        }
        protected override void OnShow(object _param)
        {
            // Opening the panel clears the weekly new-content flag.
            References._GamerData.mNewData.IsVipWeek = false;

            ANewGDR.AHandle _VipTbl = GameDataRepository.Inst.GetVipTableHandle();
            Hashtable _VipTblEntries = GameDataRepository.Inst.GetVipTableData();
            mMaxVipInfoLv = VipTableKey.max_lv;
            mVipInfoLv = 1;
            int _TabCount = 1;
            mIndex = 1;
            Vector3 Pos = mPackageGrid.transform.localPosition;
            Pos.x = 0;
            mPackageGrid.transform.localPosition = Pos;
            mMovePos = Pos.x;
            List<int> _Levels = new List<int>();
            foreach (DictionaryEntry entry in _VipTblEntries)
            {
                ANewGDR.AData _VipTblRow = ANewGDR.Inst.GetData(_VipTbl, (string)entry.Key);
                // Ranks outside 1 to max_lv are dropped, and sorting gives ascending cards and
                // tabs.
                int Lv = _VipTblRow.GetValueInt(VipTableKey.rank_id);
                if (Lv > VipTableKey.max_lv)
                {
                    continue;
                }
                if (Lv <= 0)
                {
                    continue;
                }

                _Levels.Add(Lv);
            }
            _Levels.Sort();
            foreach (int _Lv in _Levels)
            {
                // The one-time package class is reused; SetWeekItem reads the weekly row, for
                // example row 105 for level 5.
                VipOnceEvent.VipPackage package = new VipOnceEvent.VipPackage();
                package.SetWeekItem(_Lv);
                AddPackage(package);
                string strTemp = "Vip" + _TabCount.ToString();
                AddTab(_TabCount, strTemp, new UITabSlot.Click(SetAnoterVipInfoTab));
                _TabCount++;
            }
            mPackageGrid.Reposition();
            mTabGrid.Reposition();
            // Both grids are laid out before the scroll view is reset and the limits are measured.
            mTabScroll.ResetPosition();

            int Count = mTabs.Count / 8;
            int Mod = mTabs.Count % 8;

            // For 8 or more tabs, the strip may move left by (tabs - 8) tab widths plus 0.7 of
            // one; 16 tabs give 968 + 84.7 = 1052.7 units.
            mMaxScroll = mTabScroll.panel.transform.localPosition.x - (Mod * mTabWidth) - ((8 * (Count - 1)) * mTabWidth) - (mTabWidth * 0.7f);
            mMinScroll = mTabScroll.panel.transform.localPosition.x;
            SetTabActive(mVipInfoLv);
            if (mVipInfoLv >= 8)
            {
                mTabScroll.MoveRelative(new UnityEngine.Vector3(-(mVipInfoLv * mTabWidth), 0, 0));
            }


            if (mMaxScroll >= mTabScroll.panel.transform.localPosition.x)
            {
                float _fSlotPosX = mMaxScroll - mTabScroll.panel.transform.localPosition.x;
                mTabScroll.MoveRelative(new UnityEngine.Vector3(_fSlotPosX, 0, 0));
            }
        }

        /// <summary>
        /// The tab callback snaps the grid to the clicked 1-based tab without a slide.
        /// </summary>
        public void SetAnoterVipInfoTab(int _Index)
        {
            if (mIndex == _Index)
                return;
            mIndex = _Index;
            SetTabActive(_Index);
            MovePackage(mIndex);
        }

        public void SetTabActive(int _Index)
        {
            mIndex = _Index;

            for (int i = 0; i < mTabs.Count; i++)
            {
                // The 1-based index maps to list slot _Index - 1.
                if (i == _Index - 1)
                {
                    mTabs[i].SetToggleObj(true);
                }
                else
                {
                    mTabs[i].SetToggleObj(false);
                }
            }
        }

        public void ClearIcon()
        {
            foreach (Transform n in mPackageGrid.transform)
            {
                // Cards are found as grid children; Unity destroys them at the end of the frame.
                GameObject.Destroy(n.gameObject);
            }
            foreach (UITabSlot m in mTabs)
            {
                GameObject.Destroy(m.gameObject);
            }
            mTabs.Clear();
        }

        public override void Hide()
        {
            // Clearing on hide keeps a reopened panel from showing duplicate cards and tabs.
            ClearIcon();
            base.Hide();
        }
        #endregion
    }
}
