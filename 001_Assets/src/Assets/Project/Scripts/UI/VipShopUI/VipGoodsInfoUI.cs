/*
 * Chooses which VIP goods panel is visible for a level and passes the toggle on to VipDescView. A
 * level of 0 or below shows only a cannot-buy message and returns before storing the view.
 * Otherwise both panels are filled, and OnClickDown switches between the simple and detailed
 * panels and calls MoveView to match.
 */
using UnityEngine;

namespace Torvaria
{
    public class VipGoodsInfoUI : MonoBehaviour
    {
        public VipSimpleGoods mVipSimpleGoods;
        public VipDetailGoods mVipDetailGoods;
        public GameObject mLevelZero;
        public UILabel mZeroLabel;

        private bool IsSimple;
        private VipDescView mView;

        public void Init(int _VipLevel, bool _IsSimple, VipDescView _View, bool _NextLevel)
        {
            if (_VipLevel <= 0)
            {
                this.mVipSimpleGoods.gameObject.SetActive(false);
                this.mVipDetailGoods.gameObject.SetActive(false);
                this.mLevelZero.gameObject.SetActive(true);
                this.mZeroLabel.text = StringTable.Get("$$DontBuyGoods");
                return;
            }
            mLevelZero.SetActive(false);
            IsSimple = _IsSimple;
            mView = _View;
            mVipSimpleGoods.Init(_VipLevel, _NextLevel);
            mVipDetailGoods.Init(_VipLevel);
            SetGoods(IsSimple);
        }

        void SetGoods(bool _IsSimple)
        {
            this.mVipSimpleGoods.gameObject.SetActive(_IsSimple);
            this.mVipDetailGoods.gameObject.SetActive(!_IsSimple);
        }

        /// <summary>
        /// Needs Init to have gone past the level-zero return, because mView is only set there.
        /// </summary>
        public void OnClickDown()
        {
            IsSimple = !IsSimple;
            SetGoods(IsSimple);
            mView.MoveView(IsSimple);
        }

        public void ClearIcon()
        {
            this.mVipSimpleGoods.ClearIcon();
            this.mVipDetailGoods.ClearIcon();
        }
    }
}
