/*
 * Lists the guilds returned by a server search in a reusable grid. Show and RefreshList send the
 * same Search request with the player's own guild number and a fixed count. The response rebuilds
 * mGuildList from the guilds map and shows the panel, and OnShow fills the grid from that list.
 * The grid therefore relies on a search response having built mGuildList first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static Fensanix.Util;

//using QgsInfo;
using Torvaria.Net;

namespace Torvaria
{
    public class FindGuildUI : BaseSceneUI
    {
        public UIReuseGrid mGuildGrid;
        public UIInput mFindInput;
        public UILabel mRefreshBtnLabel;

        /// <summary>
        /// Guilds from the last search, keyed by guild number; replaced as a whole on each
        /// response.
        /// </summary>
        Dictionary<int, Guild> mGuildList;

        public void Show()
        {
            SetLabel();

            NetworkProcessor.Inst.Request( new Torvaria.Net.Request.Guild.Search(References._GamerData.myGuild.mNum, Define.Value.SearchCount), OnResponseGuildInfo );

        }

        public void Refersh()
        {
        }

        protected override void OnShow(object _param)
        {
            mFindInput.value = StringTable.Get("$$FindGuild");
            SetLabel();

           

            SetGuild();
        }

        void SetLabel()
        {
            mRefreshBtnLabel.text = StringTable.Get("$$RefreshObject");
        }

        void OnResponseGuildInfo(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                if (_msg.result == Define.ServerResult.ERR_FAILED_GUILD_WAIT_COOLTIME)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildCanNotJoin"));
                }
                
                return;
            }
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            
            Dictionary<string, string> mServerGuildList = new Dictionary<string, string>();
            // Found by a substring search of the serialized data; with no match, the empty map
            // leaves the list empty.
            if (_msg.data.ToJson().Contains("guilds"))
            {
                mServerGuildList = LitJson.JsonMapper.ToObject<Dictionary<string, string>>(_msg.data["guilds"].ToJson());
            }
            SetGuilds(ref mGuildList, mServerGuildList);

            // Called after mGuildList is rebuilt, so the panel that is shown reads the new list.
            Show(null);
        }

        public void SetGuild()
        {
            // The grid gets InitData only while it has no child cells, that is, on first use.
            if (mGuildGrid.transform.childCount == 0)
            {
                mGuildGrid.InitData(null, null, string.Empty);
            }
            mGuildGrid.ClearItem(true);

            foreach (Guild mGuild in mGuildList.Values)
            {
                mGuildGrid.AddItem(mGuild, false);
            }
            mGuildGrid.UpdateAllCellData();

        }

        /// <summary>
        /// Because _Guilds is passed by ref from mGuildList, assigning it replaces the field, so
        /// the Add below fills the new dictionary. Empty entries and entries without guild_no are
        /// skipped, and a repeated guild number makes Dictionary.Add throw.
        /// </summary>
        void SetGuilds(ref Dictionary<int, Guild> _Guilds, Dictionary<string, string> _ServerGuilds)
        {
            _Guilds = new Dictionary<int, Guild>();

            foreach (string GuildInfo in _ServerGuilds.Values)
            {
                if (string.IsNullOrEmpty(GuildInfo) == true)
                    continue;
                if (GuildInfo.Contains("guild_no") == false)
                    continue;

                Guild mGuild = new Guild(GuildInfo);
                
                    mGuildList.Add(mGuild.mNum, mGuild);
            }
        }

        public void RefreshList()
        {
            //request guilds
            NetworkProcessor.Inst.Request( new Torvaria.Net.Request.Guild.Search(References._GamerData.myGuild.mNum, Define.Value.SearchCount), OnResponseGuildInfo );

        }

        public override void Hide()
        {
            base.Hide();
        }
}
}
