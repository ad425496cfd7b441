/*
 * Fills the player profile panel from References._GamerData and runs the icon picker. OnShow
 * writes name, level, experience, guild and VIP progress into labels. OnClickChangeIcon builds one
 * slot for the default icon plus one per guardian, then opens the box and fills the grid through
 * SetIcon. SetSelectIcon moves the selection between slots. OnClickSelectIcon either closes the
 * box or sends an icon change request, whose response updates the gamer data, this panel and the
 * lobby.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;
using System.Collections.Generic;

namespace Torvaria
{
    public class PlayerInfoUI : BaseSceneUI
    {
        public UISprite mPlayerIcon;
        public UILabel mPlayerName;
        public UILabel mPlayerLV;
        public UILabel mPlayerExp;
        public UILabel mGuaridanMaxLv;
        public UILabel mPlayerLVBottom;
        public UILabel mPlayerID;
        public UILabel mPlayerMaxLv;

        public UISprite mGuildIcon;
        public UILabel mGuildNum;
        public UILabel mGuildName;

        public UILabel mVipLevel;
        public UILabel mVipExp;
        public UILabel mVipPer;
        public UIProgressBar mVipExpValue;


        public UILabel mChangeIconBtnLabel;
        public UILabel mTitle;
        public UILabel mIconBoxBtnLabel;

        public UnityEngine.GameObject mIconBox;
        public UIReuseGrid mIconGrid;
        public UIReuseScrollView mIconView;
        public UILabel mVipBtnLabel;
        public UILabel mVipBtnDesc;

        private MakeGuildUI.GuildIconSlotData mSelectIcon;
        private MakeGuildUI.GuildIconSlotData[] IconDatas;

        void Start()
        {
            SetLabel();
        }

        /// <summary>
        /// Rebuilds every label from the current gamer data on each show; _param is cast but the
        /// labels are read from References._GamerData.
        /// </summary>
        protected override void OnShow(object _param)
        {
            LobbySceneLogic.PlayerInfo playerInfo = _param as LobbySceneLogic.PlayerInfo;

            var uID = References._GamerData.userId;
            mPlayerName.text = uID;
            mPlayerLV.text = "Lv." + References._GamerData.teamLevel;
            mPlayerIcon.spriteName = References.GetIconName(References._GamerData.iconName);


            var data = GameDataRepository.Inst.GetTeamLevelTableData(References._GamerData.teamLevel);
            // Experience is shown against the team_exp requirement of the row for the current team
            // level, e.g. "(340/500)".
            mPlayerExp.text = "(" + References._GamerData.teamExp + "/" + data.GetValueInt(TeamLevelTableKey.team_exp) + ")";

            mGuaridanMaxLv.text = StringTable.Get("$$MenuGuardian") + " " + StringTable.Get("$$MaxCount") + " " + StringTable.Get("$$Level") + ": " + References._GamerData.teamLevel;

            uID = References._GamerData.Id;
            mPlayerID.text = string.Empty;

            mPlayerMaxLv.text = StringTable.Get("$$PlayerMaxLevel") + ": " + Define.Value.PlayerMaxLv;
            mPlayerLVBottom.text = StringTable.Get("$$PlayerLevel") + ": " + References._GamerData.teamLevel;

            // A guild number above zero means the player belongs to a guild; otherwise the icon is
            // cleared and the no-guild texts are shown.
            if (References._GamerData.myGuild.mNum > 0)
            {
                mGuildIcon.spriteName = References._GamerData.myGuild.mIconName;
                if (References._GamerData.myGuild.IsMaster)
                    mGuildNum.text = StringTable.Get("$$Master");
                else
                    mGuildNum.text = StringTable.Get("$$GuildPeople");
                mGuildName.text = References._GamerData.GetShorter(References._GamerData.myGuild.mName);
            }
            else
            {
                mGuildIcon.spriteName = string.Empty;
                mGuildName.text = StringTable.Get("$$NoGuild");
                mGuildNum.text = StringTable.Get("$$NoGuildPostion");
            }

            // A negative next count marks the top VIP level and takes the MAX branch below.
            var next_count = References._GamerData.mVip.GetNextCount();
            mVipLevel.text = "VIP." + References._GamerData.mVip.mLv;
            if(next_count >= 0)
            {
                mVipExp.text = "(" + References._GamerData.mVip.mExp + "/" + next_count + ")";
                // With next_count 0 this float division yields NaN instead of throwing, which is
                // why exp is reset to 0 just after.
                float exp = (float)References._GamerData.mVip.mExp / (float)next_count;
                if(next_count == 0)
                {
                    exp = 0f;
                }
                mVipExpValue.value = exp;
                // The cast truncates: 30 of 120 gives 0.25 and "25%", and 0.999 gives "99%", not
                // 100.
                mVipPer.text = ((int)(exp * 100)) + "%";
            }
            else
            {
                mVipExp.text = "MAX";
                mVipExpValue.value = 1.0f;
                mVipPer.text = "MAX";
            }
        }

        private void SetLabel()
        {
            mChangeIconBtnLabel.text = StringTable.Get("$$IconChange");
            mTitle.text = StringTable.Get("$$IconChange");
            mIconBoxBtnLabel.text = StringTable.Get("$$Select");

            mVipBtnLabel.text = StringTable.Get("$$GoldTab");
            mVipBtnDesc.text = StringTable.Get("$$VipDescOk");
        }

        public void SetName(string _Name)
        {
            // Shows the shortened name between colour tags, switching back to white after it.
            mPlayerName.text = "[[FFE400]" + References._GamerData.GetShorter(_Name) + "[FFFFFF]]";
        }

        public void OnClickChangeIcon()
        {
            // A fresh slot is created first so that SetSelectIcon always has an object to clear.
            // CreateIconSlotDatas replaces it when a slot matches the current icon; otherwise this
            // blank slot stays selected.
            mSelectIcon = new MakeGuildUI.GuildIconSlotData();

            IconDatas = CreateIconSlotDatas();
            mIconBox.SetActive(true);
            SetIcon();
        }

        public void OnClickSelectIcon()
        {
            // Choosing the icon already in use just closes the box without a server request.
            if (References.GetIconName(References._GamerData.iconName) == mSelectIcon.mIconName)
            {
                mIconGrid.ClearPrefab();
                
                mIconBox.SetActive(false);
                return;
            }

            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Icon.Change(mSelectIcon.mIconName), OnResponseChangeIcon);
        }

        public void OnClickVip()
        {
            LobbySceneLogic.Inst.topMenuUpperObject.OnClickShowVipInfoUI();
            LobbySceneLogic.Inst.topMenuUpperObject.mPlayerUI.Hide();
        }

        public void HideClickIconBox()
        {
            mIconGrid.ClearPrefab();
            mIconBox.SetActive(false);
        }

        /// <summary>
        /// Clears the flag on the previous selection before adopting the new one, then refreshes
        /// all cells so only the new selection shows as chosen.
        /// </summary>
        public void SetSelectIcon(MakeGuildUI.GuildIconSlotData _Data)
        {
            mSelectIcon.IsSelect = false;
            mSelectIcon = _Data;
            mIconGrid.UpdateAllCellData();
        }

        public void SetIcon()
        {
            // InitData runs only while the grid has no child objects; otherwise the existing cells
            // are reused and only the items are replaced.
            if (mIconGrid.transform.childCount == 0)
            {
                mIconGrid.InitData(null, null, string.Empty);
            }
            mIconGrid.ClearItem(true);
            foreach (MakeGuildUI.GuildIconSlotData _Data in IconDatas)
            {
                mIconGrid.AddItem(_Data, false);
            }
            mIconGrid.UpdateAllCellData();
            mIconGrid.ResetPosition();
            mIconView.ResetPosition();
        }

        /// <summary>
        /// The default "Anaki" slot always comes first, followed by one slot per guardian in list
        /// order. If several guardians share the current icon, each of their slots is marked and
        /// mSelectIcon ends on the last one.
        /// </summary>
        private MakeGuildUI.GuildIconSlotData[] CreateIconSlotDatas()
        {
            List<MakeGuildUI.GuildIconSlotData> _DataList = new List<MakeGuildUI.GuildIconSlotData>();

            MakeGuildUI.GuildIconSlotData _DefaultData = new MakeGuildUI.GuildIconSlotData();
            if (References.GetIconName(References._GamerData.iconName) == "Anaki")
            {
                _DefaultData.IsSelect = true;
                mSelectIcon = _DefaultData;
            }
            _DefaultData.mIconName = "Anaki";
            _DataList.Add(_DefaultData);

            foreach (Servant servant in References._GamerData.guardians.mGuardianList)
            {
                Fensanix.ANewGDR.AData _ServantData = servant.GetCharacterTableData();
                
                MakeGuildUI.GuildIconSlotData _Data = new MakeGuildUI.GuildIconSlotData();
                string _IconName = _ServantData.GetValue(CharacterTableKey.character_icon);
                if (References.GetIconName(References._GamerData.iconName) == _IconName)
                {
                    _Data.IsSelect = true;
                    mSelectIcon = _Data;
                }
                else
                {
                    _Data.IsSelect = false;
                }
                _Data.mIconName = _IconName;
                _DataList.Add(_Data);
            }
            return _DataList.ToArray();
        }

        void OnResponseChangeIcon(Torvaria.Msg.ResultRequestServer _msg)
        {
            // On an error the box stays open and nothing changes locally.
            if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }
            // The icon name is taken from the server response; the panel sprite and the lobby's
            // player info and icon are then refreshed from it.
            References._GamerData.SetIconName(_msg);
            mPlayerIcon.spriteName = References.GetIconName(References._GamerData.iconName);
            mIconGrid.ClearPrefab();
            mIconBox.SetActive(false);
            LobbySceneLogic.Inst.UpdatePlayerInfo();
            LobbySceneLogic.Inst.SetIcon();
        }
    }
}
