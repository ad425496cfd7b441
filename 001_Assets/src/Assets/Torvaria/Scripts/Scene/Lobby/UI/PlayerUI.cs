/*
 * Hosts the tabbed player panel (information, settings, account, other) and the coupon and support
 * popups. OnShow takes a PlayerUIType, re-initialises the four tabs, hides all four sub-panels and
 * shows the one that matches, with its title. A tab click re-enters Show with the tab index, so
 * tab order must match the enum values.
 */
using System;
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    public class PlayerUI : BaseSceneUI
    {
        public enum PlayerUIType
        {
            Info,
            Setting,
            Auth,
            Etc,
        }

        public PlayerInfoUI mPlayerInfoUI;
        public GameSettingUI mGameSettingUI;
        public AccountInfoUI mAccountInfoUI;
        public EtcInfoUI mEtcInfoUI;
        public UITabSlot[] mTabs;

        public UILabel mTitle;

        public GameObject mCouponUI;
        public GameObject mSupportUI;

        public UILabel mCouponBtnLabel;
        public UILabel mCommunityBtnLabel;
        public UILabel mSupportBtnLabel;

        public InputBox mCouponInput;

        public UILabel mCouponDesc;

        private PlayerUIType mType;
        private Int32 mTabIndex;

        void Start()
        {
            SetLable();
        }

        public void SetLable()
        {
            mCouponBtnLabel.text = StringTable.Get("$$CouponInput");
            mCommunityBtnLabel.text = StringTable.Get("$$Community");
            mSupportBtnLabel.text = StringTable.Get("$$Support");
        }

        /// <summary>
        /// Registers Hide as the back handler for this panel, then resets the coupon input and tabs
        /// on every show.
        /// </summary>
        protected override void OnShow(object _param)
        {
            References.SetUIHide(References.UIBack.PlayerInfoUI, Hide);

            mCouponInput.SetInput(string.Empty, OnRequestCoupon);
            mCouponInput.SetLabel(StringTable.Get("$$Coupon_Sumnail"), StringTable.Get("$$Confirm"));

            // mTabs needs at least four entries; tab index i corresponds to PlayerUIType value i.
            mTabs[0].Init(0, StringTable.Get("$$Information"), OnClickTab, false);
            mTabs[1].Init(1, StringTable.Get("$$MenuSetting"), OnClickTab, false);
            mTabs[2].Init(2, StringTable.Get("$$Account"), OnClickTab, false);
            mTabs[3].Init(3, StringTable.Get("$$Etc"), OnClickTab, false);

            // _param may be a boxed PlayerUIType or, from OnClickTab, a boxed Int32; unboxing an
            // int to an enum with the same underlying type is allowed.
            mType = (PlayerUIType)_param;

            mTabIndex = (int)mType;

            SetTabActive(mTabIndex);

            // All sub-panels are hidden first so switching tabs leaves only the chosen one
            // visible; a value outside 0–3 leaves all four hidden and no tab highlighted.
            mPlayerInfoUI.Hide();
            mGameSettingUI.Hide();
            mAccountInfoUI.Hide();
            mEtcInfoUI.Hide();
            
            if ((Int32)mType == 0)
            {
                mTitle.text = StringTable.Get("$$Information");
                mPlayerInfoUI.Show(LobbySceneLogic.Inst.playerInfo);
            }
            else if (mType == PlayerUIType.Setting)
            {
                mTitle.text = StringTable.Get("$$MenuSetting");
                mGameSettingUI.Show(null);
            }
            else if (mType == PlayerUIType.Auth)
            {
                mTitle.text = StringTable.Get("$$Account");
                mAccountInfoUI.Show(null);
            }
            else if(mType == PlayerUIType.Etc)
            {
                mTitle.text = StringTable.Get("$$Etc");
                mEtcInfoUI.Show(null);
            }
        }

        public void SetTabActive(Int32 _Index)
        {
            for(var i=0; i<mTabs.Length;i++)
            {
                if(i == _Index)
                {
                    mTabs[i].SetToggleObj(true);
                }
                else
                {
                    mTabs[i].SetToggleObj(false);
                }
            }
        }

        public void OnClickTab(Int32 _Index)
        {
            // Clicking the active tab does nothing, which avoids replaying the sound and
            // rebuilding the panel.
            if(mTabIndex == _Index)
            {
                return;
            }
            mTabIndex = _Index;
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.UITab);
            SetTabActive(_Index);
            // Show(_Index) re-runs OnShow, so the tabs and coupon input are re-initialised on
            // every tab change.
            Show(_Index);
        }

        public override void Hide()
        {
            // References.SetUIStatue is called before the base hide on every close, including
            // closes through the back handler set in OnShow.
            References.SetUIStatue();
            base.Hide();
        }

        public void ShowCouponUI()
        {
            mCouponUI.SetActive(true);
        }

        public void HideCouponUI()
        {
            // Clearing the input here means a successful coupon, which calls this method, leaves
            // an empty field.
            mCouponInput.mInput.value = string.Empty;
            mCouponUI.SetActive(false);
        }

        public void OnRequestCoupon()
        {
            string value = mCouponInput.mInput.value;
            foreach (char c in value)
            {
                // These ranges are the Unicode Hangul syllables and Hangul compatibility jamo. Any
                // such character is rejected locally with the not-found message, and no request is
                // sent.
                if ((0xAC00 <= c && c <= 0xD7A3) || (0x3131 <= c && c <= 0x318E))
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$ERR_FAILED_NOT_FOUND_COUPON"));
                    return;
                }
            }
            // Inputs of 15 characters or fewer are sent as CouponWord requests and longer ones as
            // Coupon requests; for example, "ABCD1234" (8 characters) goes to CouponWord, and an
            // empty input does too.
            if (value.Length <= 15)
            {
                NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Event.CouponWord(mCouponInput.mInput.value), OnResponseCoupon);
            }
            else
            {
                NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Event.Coupon(mCouponInput.mInput.value), OnResponseCoupon);
            }
        }

        void OnResponseCoupon(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                // Only these three result codes get a specific message here, and the popup stays
                // open on every failure.
                if (_msg.result == Define.ServerResult.ERR_FAILED_NOT_FOUND_COUPON)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$ERR_FAILED_NOT_FOUND_COUPON"));
                }
                else if (_msg.result == Define.ServerResult.ERR_FAILED_COUPON_ALREADY_REWARD)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$ERR_FAILED_COUPON_ALREADY_REWARD"));
                }
                else if (_msg.result == Define.ServerResult.ERR_FAILED_COUPON_TIME_OUT)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$ERR_FAILED_COUPON_TIME_OUT"));
                }
                return;
            }
            // A successful reward arrives by mail: the mail list is replaced from the response,
            // the mail marker is updated, and the coupon popup is closed and cleared.
            References.Inst.sysMsgUI.Show(StringTable.Get("$$MailReward"));
            References._GamerData.SetMails(_msg);
            LobbySceneLogic.Inst.ShowNotyifyMail();
            HideCouponUI();
        }

        // 카페 접속
        public void OnClickCommunity()
        {
            // Application.OpenURL hands the address to the platform, which opens it outside the
            // game.
            Application.OpenURL(@"http://community.example/cafe");
        }

		// 고객센터 클릭
		public void OnClickSupport()
		{
			mSupportUI.SetActive(true);
		}
			
		public void HideSupport()
		{
			mSupportUI.SetActive(false);
		}		
    }
}
