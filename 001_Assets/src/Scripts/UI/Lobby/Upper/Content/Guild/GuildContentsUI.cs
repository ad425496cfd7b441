/*
 * Guild contents menu that shows world boss, guild dungeon and territory war entries and opens the
 * world boss and guild dungeon windows. OnShow sets the back action on the top menu and
 * initialises the three panels. The three response handlers follow the same pattern: stop on an
 * error result, parse the guilds map from the response into the player's guild data, and show this
 * menu. Two of them also show a sub-window afterwards.
 */
using UnityEngine;
using Torvaria.Net.Request;
using Torvaria.Net.Request.Guild.Admin.Menu;

namespace Torvaria
{
    public class GuildContentUI : BaseSceneUI
    {
        public PvPSelectUI mWorldBossPanel;
        public PvPSelectUI mGuildDungeonPanel;
        public PvPSelectUI mTerritoryWarPanel;

        public WorldBossUI mWorldBossUI;
        public GuildDungeonUI mGuildDungeonUI;

        public void Show()
        {
            Show(null);
        }

        void DeleteUI()
        {
            mWorldBossUI.Hide();
            mGuildDungeonUI.Hide();
        }
        void OnResponseGuildInfo(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
                return;
            // The guilds map is keyed by string and replaces the player's guild data through
            // SetGuild.
            var gdatas = LitJson.JsonMapper.ToObject<System.Collections.Generic.Dictionary<string, Torvaria.ServerDataScheme.Guild>>(_msg.data["guilds"].ToJson());
            References._GamerData.myGuild.SetGuild(gdatas);
            Show(null);
        }

        public void ShowGuildDungeon()
        {
            Show(null);
            // Opens this menu first, then the stage selector for guild stages with 3 as its second
            // argument.
            LobbySceneLogic.Inst.worldUpperObject.mStageSelectUI.Show(StageSelectUI.StageType.Guild, 3);
        }

        public void HideGuildContents()
        {
            Hide();
        }
        void OnResponseShowGuildInfo(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
                return;
            var gdatas = LitJson.JsonMapper.ToObject<System.Collections.Generic.Dictionary<string, Torvaria.ServerDataScheme.Guild>>(_msg.data["guilds"].ToJson());
            References._GamerData.myGuild.SetGuild(gdatas);
            Show(null);
            mGuildDungeonUI.OnShow();
        }

        public void ShowWorldBoss()
        {
            Show(null);
            mWorldBossUI.OnShow();
        }

        void OnResponseShowWorldBoss(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
                return;
            var gdatas = LitJson.JsonMapper.ToObject<System.Collections.Generic.Dictionary<string, Torvaria.ServerDataScheme.Guild>>(_msg.data["guilds"].ToJson());
            References._GamerData.myGuild.SetGuild(gdatas);
            Show(null);
            mWorldBossUI.OnShow();
        }



        protected override void OnShow(object _param)
        {
            // The back action is the Hide of the content holder's guild menu reference, not of
            // this instance.
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, LobbySceneLogic.Inst.contentUpperObject.mGuildContentUI.Hide);
            mWorldBossPanel.Init(PartyType.WorldBoss);
            mGuildDungeonPanel.Init(PartyType.GuildDungeon);
            mTerritoryWarPanel.Init(PartyType.TerritoryWar);
        }

        public override void Hide()
        {
            // Sub-windows are hidden before this window so that none stays open behind it.
            DeleteUI();
            base.Hide();
        }
    }
}
