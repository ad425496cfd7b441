/*
 * Lock notice for a party type. Show(PartyType) opens the window only when mContentInfo.Init
 * reports there is content to show, and returns that result. Showing registers Hide as the
 * LevelLock back action, and hiding restores the UI state before closing.
 */
using UnityEngine;
using Fensanix;
using Torvaria;

namespace Torvaria
{
    public class ContentLevelLockUI : BaseSceneUI
    {
        public PvPSelectUI mContentInfo;

        public bool Show(PartyType _PartyType)
        {
            bool _IsShow = mContentInfo.Init(_PartyType);

            if (_IsShow)
                Show(null);

            return _IsShow;
        }

        protected override void OnShow(object _param)
        {
            References.SetUIHide(References.UIBack.LevelLock, Hide);
        }

        #region UI Event

        public override void Hide()
        {
            References.SetUIStatue();
            base.Hide();
        }

        #endregion
    }
}
