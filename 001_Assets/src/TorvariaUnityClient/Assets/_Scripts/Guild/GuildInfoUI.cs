/// <summary>
/// GuildInfoUI.cs
/// 
/// Info of Guild.
/// Info of Sub Menu.
/// </summary>

using UnityEngine;
using System;

namespace Torvaria
{
    /// <summary>
    /// Common Guild Info
    /// </summary>
    public class GuildInfoUI : BaseSceneUI
    {
        /*
         * components
         */
        public GuildManageUI mGuildManageUI;     // Guild Manage UI
        /// <summary>
        /// Root of the info view. OnClickGuildManagement turns it off while mGuildManageUI is open
        /// and back on when that panel closes.
        /// </summary>
        public GameObject mGuildInfo;
        public UISprite mIcon;                    // Guild Icon
        public UILabel mName;                     // Guild Name
        public UILabel mMaster;                   // Guild Master
        public UILabel mLevel;                    // Guild Level
        public UILabel mPoint;                    // Guild Point
        public UILabel mGuildDesc;                // Guild Desc
        public UILabel mPointLabel;
        /// <summary>
        /// Toggle-style button whose Boolean callback, OnClickGuildManagement, swaps between the
        /// info view and the management view. SetGuild shows it only when the local player is the
        /// guild master.
        /// </summary>
        public UIButtonLabel mMasterMenuBtn;
        /// <summary>
        /// Must hold at least five labels, because SetLabel writes indices 0 through 4.
        /// </summary>
        public UILabel[] mBtnLabels;
        /// <summary>
        /// First toggle of the tab group. Hide turns it on so that the panel reopens at the first
        /// tab.
        /// </summary>
        public UIToggle mFristTab;
        /*
         * const values
         */
        public enum GuildInfoToggle
        { 
            /// <summary>
            /// The numbering starts at 1 so that the enum matches the integer index passed to
            /// OnClickToggle: Intro is 1 and Effect is 2.
            /// </summary>
            Intro = 1,
            Effect
        }

        /*
         * static values
         */

        /*
         * values
         */
        private int mTabIndex = (int)GuildInfoToggle.Intro;
        /// <summary>
        /// Set back to false each time SetPanel runs.
        /// </summary>
        public bool IsLeave = false;

        /// <summary>
        /// Start
        /// </summary>
        void Start()
        {           
            // Fixed captions are written once, at startup. OnShow writes the manage button's
            // caption again through Init.
            SetLabel();
        }

        #region Member Method

        /// <summary>
        /// Show
        /// </summary>
        public void Show()
        {
            // Passes a null parameter, which OnShow does not read.
            Show(null);
        }

        public void Refersh()
        {
            // Redraws the guild fields without touching mTabIndex, so the description keeps
            // showing whichever tab, Intro or Effect, was last chosen.
            SetGuild();
        }

        public void RefreshApprove()
        {
            // Unlike Refersh, this moves the index back to Intro before redrawing. GuildMemberUI
            // calls it after the server confirms an approve-setting change.
            mTabIndex = (int)GuildInfoToggle.Intro;
            SetPanel();
        }

        /// <summary>
        /// OnShow
        /// </summary>
        protected override void OnShow(object _param)
        {
            // Opening always starts on the info view with Intro text: the tab index is reset and
            // the management panel is hidden before drawing.
            mTabIndex = (int)GuildInfoToggle.Intro;
            mGuildManageUI.Hide();
            mGuildInfo.SetActive(true);
            // Registers OnClickGuildManagement as the button's callback each time the panel opens.
            mMasterMenuBtn.Init(StringTable.Get("$$Guild") + StringTable.Get("$$Manage"), OnClickGuildManagement);
            SetPanel();
        }

        /// <summary>
        /// Set Panel
        /// </summary>
        private void SetPanel()
        {
            IsLeave = false;
            SetGuild();         
        }

        private void SetGuild()
        {
            // Every value is read from References._GamerData.myGuild. Names go through GetShorter,
            // and the level and point are turned into text by string concatenation and ToString.
            mName.text = StringTable.Get("$$Guild") + StringTable.Get("$$Name") + ": " + References._GamerData.GetShorter(References._GamerData.myGuild.mName);
            mIcon.spriteName = References._GamerData.myGuild.mIconName;
            mMaster.text = StringTable.Get("$$Master") + ": " + References._GamerData.GetShorter(References._GamerData.myGuild.mMaster);
            mLevel.text = StringTable.Get("$$Guild") + StringTable.Get("$$Level") + ": " + References._GamerData.myGuild.mLevel;
            mPointLabel.text = StringTable.Get("$$Guild") + StringTable.Get("$$Point") + ":";
            mPoint.text = References._GamerData.myGuild.mPoint.ToString();
            // Casts the stored int back to the enum. An index other than 1 or 2 leaves the
            // description text unchanged.
            RefreshDesc((GuildInfoToggle)mTabIndex);
            // Only the guild master sees the management button.
            mMasterMenuBtn.SetActive(References._GamerData.myGuild.IsMaster);
        }

        /// <summary>
        /// Writes the notice into the same label the tabs use; the next RefreshDesc call overwrites
        /// it with intro or effect text.
        /// </summary>
        public void SetDesc()
        {
            mGuildDesc.text = References._GamerData.myGuild.mNotice;
        }

        private void SetLabel()
        {
            mMasterMenuBtn.SetLabel(StringTable.Get("$$Guild") + StringTable.Get("$$Manage"));
            mBtnLabels[0].text = StringTable.Get("$$DescWritting");
            mBtnLabels[1].text = StringTable.Get("$$Guild") + StringTable.Get("$$MenuShop");
            mBtnLabels[2].text = StringTable.Get("$$MenuChatting");
            mBtnLabels[3].text = StringTable.Get("$$Guild") + StringTable.Get("$$Effect");
            mBtnLabels[4].text = StringTable.Get("$$GuildDungeonTitle");
        }

        #region Guild Member Event

        /// <summary>
        /// Set Guild Memeber List
        /// </summary>
        public void SetGuildMember()
        {
            mGuildManageUI.Hide();
            Show();
        }
        #endregion Guild Member Event

        /// <summary>
        /// OnClickToggle
        /// </summary>
        /// <param name="_Index"></param>
        public void OnClickToggle(int _Index)
        {
            // Clicking the tab that is already active returns early, so the text is not rewritten.
            if (mTabIndex == _Index) return;
            mTabIndex = _Index;
            // Uses the same branching as the private RefreshDesc. An index other than 1 or 2 is
            // still stored, but the text is left as it was.
            if (_Index == (int)GuildInfoToggle.Intro)
            {
                mGuildDesc.text = References._GamerData.myGuild.mIntro;
            }
            else if (_Index == (int)GuildInfoToggle.Effect)
            {
                mGuildDesc.text = References._GamerData.myGuild.GetEffect();
            }
        }

        /// <summary>
        /// Rebuilds the description for the current tab.
        /// </summary>
        public void RefreshDesc()
        {
            RefreshDesc((GuildInfoToggle)mTabIndex);
        }

        public void RefreshSkill()
        {
            RefreshDesc((GuildInfoToggle)mTabIndex);
            // Writes the caption and the number together into mPoint. SetGuild instead puts the
            // caption in mPointLabel and only the number in mPoint.
            mPoint.text = StringTable.Get("$$Guild") + StringTable.Get("$$Point") + ": " + References._GamerData.myGuild.mPoint.ToString();
        }

        private void RefreshDesc(GuildInfoToggle _Toggle)
        {
            if (_Toggle == GuildInfoToggle.Intro)
            {
                mGuildDesc.text = References._GamerData.myGuild.mIntro;
            }
            else if (_Toggle == GuildInfoToggle.Effect)
            {
                mGuildDesc.text = References._GamerData.myGuild.GetEffect();
            }
        }

        /// <summary>
        /// OnClickShowMenuChetting
        /// </summary>
        public void OnClickShowMenuChetting()
        {
            // Opens the chat UI already set to the guild channel, through the ReferencesUIRoot
            // component on the UI root.
            References.Inst.uiRoot.GetComponent<ReferencesUIRoot>().chatUI.Show(ChatUI.ChatToggle.Guild);
        }

        /// <summary>
        /// When true, shows the management panel and hides the info view. When false, reverses that
        /// and calls SetGuild, so changes made while managing (for example a level-up) appear on
        /// return.
        /// </summary>
        public void OnClickGuildManagement(Boolean _IsClick)
        {
            if (_IsClick)
            {
                mGuildManageUI.Show(null);
                mGuildInfo.SetActive(false);
            }
            else
            {
                mGuildManageUI.Hide();
                mGuildInfo.SetActive(true);
                SetGuild();
            }
            
        }

        public void OnClickGuildShop()
        {
            // Opens the point shop in its guild mode.
            LobbySceneLogic.Inst.shopUpperObject.mPointShopUI.Show(ShopRandomUI.ShopType.Guild);
        }

        public void OnClickDelegation()
        {
            // Switches the member list to tab 1 in Delegation mode.
            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.RefershList(1, GuildMemberSlot.MemberSlotType.Delegation);
        }

        /// <summary>
        /// 길드 던전 입장 Enterance
        /// </summary>
        public void OnClickGuildDungeonUI()
        {
            // Entry point to the guild dungeon UI.
            LobbySceneLogic.Inst.bottomMenuUpperObject.ShowGuildUI();
        }

        #endregion Member Method

        #region Override Method

        /// <summary>
        /// Hide
        /// </summary>
        public override void Hide()
        {
            // Turns the first tab on, turns off whatever toggle the group reports as active, and
            // resets mTabIndex to Intro, so the next open starts from Intro.
            mFristTab.value = true;
            if (UIToggle.GetActiveToggle(mFristTab.group) != null)
                UIToggle.GetActiveToggle(mFristTab.group).value = false;

            mTabIndex = (int)GuildInfoToggle.Intro;
            base.Hide();
        }

        #endregion Override Method
    }
}
