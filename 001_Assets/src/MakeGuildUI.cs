/*
 * Runs the guild-creation screen. OnShow fills the labels, builds the icon slot list from the
 * guild icon table with its first entry preselected, and seeds both inputs with string-table text.
 * OnClickMakeGuild checks team level, that a name exists, the word filter and gold, then opens a
 * yes/no dialog. Its yes handler, YesMakeGuild, filters both texts again and sends a Guild.Create
 * request. The icon picker shares mSelectGuildIcon with the grid cells, and opening the picker
 * saves the current choice in mPerSelectGuildIcon so it can be restored on cancel. A successful
 * reply stores the new guild number and opens the guild screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fensanix;
using Torvaria.Msg;
using Torvaria.Net.Request;
using static Torvaria.Net.Response;
using Torvaria.Net;

using Debug = UnityEngine.Debug;

namespace Torvaria
{
    public class MakeGuildUI : BaseSceneUI
    {
        // Guild Icon
        public GameObject mGuildIconBox;
        public UIReuseGrid mGuildIconGrid;
        public UIReuseScrollView mGuildIconView;

        public UISprite mGuildIcon;
        public UIInput mGuildNameInput;
        public UIInput mGuildDescInput;

        public UILabel mMakeGold;
        
        // UILabel
        public UILabel mTitle;
        public UILabel mGuildIconSelectBtnLabel;
        public UILabel mGuildDescLabel;
        public UILabel mGuildMakeBtnLabel;
        public UILabel mGuildMakeExplain;
        public UILabel mGuildIconBoxBntLabel;
        public UILabel mGuildIconBoxLabel;


        /// <summary>
        /// The chosen icon. CreateIconSlotDatas points it at the first slot object and
        /// SetSelectGuildIcon swaps in the clicked slot, so it refers to an entry of IconDatas, not
        /// a separate copy.
        /// </summary>
        private GuildIconSlotData mSelectGuildIcon;
        /// <summary>
        /// The choice that was active when the picker opened; HideClickGuildIconBox puts it back.
        /// </summary>
        private GuildIconSlotData mPerSelectGuildIcon;

        /// <summary>
        /// One entry per row of the guild icon table, built in OnShow and set to null in Hide.
        /// SetGuildIcon iterates it, so OnShow must run before the picker opens.
        /// </summary>
        private GuildIconSlotData[] IconDatas;

        public class GuildIconSlotData
        {
            public string mIconName;
            /// <summary>
            /// Read by the slot cells to draw the check mark. SetSelectGuildIcon clears it on the
            /// old choice.
            /// </summary>
            public bool IsSelect;
        }

        public void Refersh()
        {
        }

        protected override void OnShow(object _param)
        {
            // Shows the upper top menu and hands it Hide, which it can call to close this screen.
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);
            SetLabel();

            // A fresh placeholder keeps the field non-null. If the icon table has no rows it stays
            // here with a null icon name; otherwise CreateIconSlotDatas replaces it with the first
            // slot.
            mSelectGuildIcon = new GuildIconSlotData();
            IconDatas = CreateIconSlotDatas();

            // The inputs start filled with string-table text, so the empty-name check in
            // OnClickMakeGuild only fires if the player clears the field.
            mGuildNameInput.value = StringTable.Get("$$Name");
            mGuildDescInput.value = StringTable.Get("$$GuildInform");

            // A fixed figure that matches the CheckGold(100000) amount used in OnClickMakeGuild;
            // it is not read from the cost table.
            mMakeGold.text = "100000";
        }

        void SetLabel()
        {
            mTitle.text = StringTable.Get("$$Guild") + " " + StringTable.Get("$$GuildMake");
            mGuildIconSelectBtnLabel.text = StringTable.Get("$$Guild") + StringTable.Get("$$Mark") + StringTable.Get("$$Select");
            mGuildDescLabel.text = StringTable.Get("$$DescWritting");
            mGuildMakeExplain.text = string.Empty;
            mGuildMakeBtnLabel.text = StringTable.Get("$$GuildMake");
            mGuildIconBoxLabel.text = StringTable.Get("$$Guild") + StringTable.Get("$$Mark");
            mGuildIconBoxBntLabel.text = StringTable.Get("$$Select");
        }

        public override void Hide()
        {
            // Dropping the slot data makes the next OnShow build a fresh list and a fresh default
            // selection.
            IconDatas = null;
            base.Hide();
        }


        public void UIHide()
        {
            LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
        }

        public void OnClickMakeGuild()
        {
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.Button1);

            // 길드 생성 비용 얻기
            int nNeedMoney = (int)GameDataRepository.Inst.GetCostTableData(CostTable.ID.guild_make).GetValueSingle(CostTableKey.value);

            // In debug builds with LobbyRefresh.Inst.NoLevel set, the requirement drops to 0, so
            // every team level passes the next check.
            if (Debug.isDebugBuild && LobbyRefresh.Inst.NoLevel == true)
                nNeedMoney = 0;

            // 팀레벨이 낮으면
            if (References._GamerData.teamLevel < nNeedMoney)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$Team") + " " + (nNeedMoney + 5).ToString()
                    + " " + StringTable.Get("$$TeamPossible"), true);
                return;
            }

            // 입력한 길드 이름이 없으면 메세지 보여주고 나가라.
            if (string.IsNullOrEmpty(mGuildNameInput.value))
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NoGuildName"), true);
                return;
            }

            // The name is checked here with NonWordsNoMsg and again with NonWords in YesMakeGuild,
            // once before and once after the confirmation dialog.
            if (References.Inst.NonWordsNoMsg(mGuildNameInput.value) == false)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NonWords"));
                return;
            }

            // 길드 생성 비용 체크
            // 지노리 부족하면 false
            if (LobbySceneLogic.Inst.CheckGold(100000) == false)
                return;

            // 확인 창
            References.Inst.sysMsgUI.SetFuncYes(YesMakeGuild);
            // Both handlers are set on the shared system message box before Show, so answering the
            // dialog calls YesMakeGuild or the empty Cancle.
            References.Inst.sysMsgUI.SetFuncNo(Cancle);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildMakeConfirmation"), false);
        }


        void YesMakeGuild(params object[] _params)
        {
            string guildName = mGuildNameInput.value;
            string guildDesc = mGuildDescInput.value;

            // The name and the description go through the same filter. If either fails, the method
            // returns without sending a request.
            if (References.Inst.NonWords(guildName) == false)
                return;
            if (References.Inst.NonWords(guildDesc) == false)
                return;

            guildName = References.KoreantoUTF8(guildName);
            guildDesc = References.KoreantoUTF8(guildDesc);

            // Sends the filtered name, an empty second argument, the selected icon name and the
            // description. The reply is handled by OnResponseMakeGuild.
            NetworkProcessor.Inst.Request(new Net.Request.Guild.Create(guildName, string.Empty, mSelectGuildIcon.mIconName, guildDesc), OnResponseMakeGuild);
        }

        void Cancle(params object[] _params)
        {

        }

        public void OnClickGuildIConBoxShow()
        {
            mGuildIconBox.SetActive(true);
            // Remembers the current choice so HideClickGuildIconBox can roll back if the box is
            // closed without confirming.
            mPerSelectGuildIcon = mSelectGuildIcon;
            SetGuildIcon();
        }

        public void OnClickSelectGuildIcon()
        {
            // Confirming copies the chosen sprite name to the preview and empties the grid.
            // SetGuildIcon refills it the next time the box opens.
            mGuildIcon.spriteName = mSelectGuildIcon.mIconName;
            mGuildIconGrid.ClearPrefab();
            mGuildIconBox.SetActive(false);
        }

        public void HideClickGuildIconBox()
        {
            // Restores the choice saved when the box was opened.
            mSelectGuildIcon = mPerSelectGuildIcon;
            mPerSelectGuildIcon = mSelectGuildIcon;
            mGuildIconGrid.ClearPrefab();
            mGuildIconBox.SetActive(false);
        }

        public void SetSelectGuildIcon(GuildIconSlotData _Data)
        {
            // Only the old choice's flag is cleared here. UpdateAllCellData then redraws every
            // cell from its data object.
            mSelectGuildIcon.IsSelect = false;
            mSelectGuildIcon = _Data;
            mGuildIconGrid.UpdateAllCellData();
        }

        public void SetGuildIcon()
        {
            // The grid is initialised only the first time, while it has no child objects yet.
            if (mGuildIconGrid.transform.childCount == 0)
            {
                mGuildIconGrid.InitData(null, null, string.Empty);
            }

            // Items are cleared and re-added from IconDatas on each open, so repeated opens do not
            // pile up duplicate entries.
            mGuildIconGrid.ClearItem();

            foreach (var iter in IconDatas)
            {
                mGuildIconGrid.AddItem(iter,false);
            }
            mGuildIconGrid.UpdateAllCellData();
            mGuildIconGrid.ResetPosition();
            mGuildIconView.ResetPosition();
        }



        /// <summary>
        /// Walks the guild icon table in Hashtable enumeration order, so which row becomes the
        /// default depends on that order and not on the key values. The first row gets IsSelect
        /// true, sets the preview sprite and becomes mSelectGuildIcon. Each later row starts
        /// unselected. An empty table returns an empty array and leaves the selection untouched.
        /// </summary>
        GuildIconSlotData[] CreateIconSlotDatas()
        {
            List<GuildIconSlotData> datas = new List<GuildIconSlotData>();
            ANewGDR.AHandle rewardTdHandle = GameDataRepository.Inst.GetGuildIconTableHandle();
            Hashtable rewardTdTable = GameDataRepository.Inst.GetGuildIconTableData();
            int Count = 0;

            foreach (DictionaryEntry obj in rewardTdTable)
            {
                ANewGDR.AData rewardTd = ANewGDR.Inst.GetData(rewardTdHandle, (string)obj.Key);

                GuildIconSlotData data = new GuildIconSlotData();
                // 처음일 경우에는 체크 표시.
                if (Count == 0)
                {
                    data.IsSelect = true;

                    mGuildIcon.spriteName = rewardTd.GetValue(GuildIconTableKey.guild_mark);
                    mSelectGuildIcon = data;
                }
                else
                {
                    data.IsSelect = false;
                }
                data.mIconName = rewardTd.GetValue(GuildIconTableKey.guild_mark);
                datas.Add(data);

                ++Count;
            }

            return datas.ToArray();
        }

        void OkJoin(params object[] _params)
        {
            LobbySceneLogic.Inst.topMenuUpperObject.ShowGuildUI();
        }

        private void OnResponseMakeGuild(ResultRequestServer _msg)
        {
            // On failure, only three result codes get a message. For ERR_FAILED_GUILD_ALREADY_JOIN
            // the dialog's callback, OkJoin, opens the guild screen anyway.
            if (Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
            {
                if (_msg.result == Define.ServerResult.ERR_FAILED_NICK_EXIST)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildIdWrong"));
                }

                if (_msg.result == Define.ServerResult.ERR_FAILED_GUILD_ALREADY_JOIN)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildApply_AllreadyJoin"), OkJoin);
                }

                if (_msg.result == Define.ServerResult.ERR_FAILED_GUILD_WAIT_COOLTIME)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildCanNotJoin"));
                }

                return;
            }

            // 현재 시간 체크
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            // Reads the new guild number from the reply's user object and hands it to the guild
            // data before the guild screen is shown, so that screen sees the new guild.
            int nGuildNo = int.Parse(_msg.data["user"]["guild_no"].ToString());

            References._GamerData.myGuild.LoginSetGuild(nGuildNo);

            References._GamerData.SetPayment(_msg);

            LobbySceneLogic.Inst.topMenuUpperObject.ShowGuildUI();


            LobbySceneLogic.Inst.UpdatePlayerInfo();
        }
    }
}
