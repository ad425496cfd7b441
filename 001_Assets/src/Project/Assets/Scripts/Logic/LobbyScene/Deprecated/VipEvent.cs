/*
 * A scene panel with no behaviour of its own: OnShow does nothing and Hide only runs BaseSceneUI's
 * hide, so showing or hiding it changes nothing beyond the base class.
 */
using System;
using UnityEngine;
using Torvaria.Net;
using Torvaria.ServerDataScheme;
using Fensanix;
using Torvaria;
using static Torvaria.AttendUI;
namespace Torvaria
{
    public class VipEvent : BaseSceneUI
    {
        #region Instance
        #endregion

        #region Const
        #endregion

        #region Enum
        #endregion

        #region Field
        public GameObject mNewObj;
        
        #endregion

        #region Property
        #endregion

        #region Constructor & Init & Final
        #endregion

        #region Unity
        private void Start()
        {
        }        
        #endregion

        #region Link
        protected override void OnShow(object _param)
        {
        }
        public override void Hide()
        {
            base.Hide();
        }
        #endregion
    }
}
