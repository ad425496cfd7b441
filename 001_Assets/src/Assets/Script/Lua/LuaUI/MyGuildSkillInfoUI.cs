/*
 * Shows a popup for raising one guild skill to a given level and sends the upgrade request. A
 * caller passes the target level and skill index to Show, which stores them and then calls the
 * inherited Show with null. OnShow reads the guild skill table rows for that level and the level
 * below, and fills in the current and next percentages, the name and the point cost. Confirming
 * checks the guild's points against that cost and sends the request. On success the guild data is
 * updated, the popup closes and the guild screens refresh.
 */
using UnityEngine;

namespace Torvaria
{
	public class MyGuildSkillInfoUI : BaseSceneUI 
	{
        public UILabel mSkillName;
        public UILabel mSkillDesc;
        public UILabel mValue;
        public UILabel mNextValue;

        private int mSkillIndex = 0;
        private int mSkillLevel;
        private int mNeedPoint = 0;
        private float mSkillValue = 0;
       

        /// <summary>
        /// The fields must be set before Show(null), because OnShow ignores its parameter and reads
        /// mSkillLevel and mSkillIndex instead.
        /// </summary>
        public void Show(int _Level, int _Index)
        {
            mSkillLevel = _Level;
            mSkillIndex = _Index;
            Show(null);
        }

		void Start() 
		{
			SetLabel();
		}

		protected override void OnShow(object _param)
		{
			References.SetUIHide(References.UIBack.GuildSkillInfoUI, Hide);
            Fensanix.ANewGDR.AData pTableData = GameDataRepository.Inst.GetGuildSkillTableData(mSkillLevel);

            Fensanix.ANewGDR.AData pBeforeData = GameDataRepository.Inst.GetGuildSkillTableData(mSkillLevel - 1);
			
			// The column key is GuildSkillTableKey.skill, then the index, an underscore and the
			// Point key, so each skill index reads its own columns from the same row.
			mNeedPoint = pTableData.GetValueInt(GuildSkillTableKey.skill + mSkillIndex.ToString() + "_" + GuildSkillTableKey.Point);
			
			// The stored value is scaled by 100 for display, so a stored 0.05 shows as 5%.
			mSkillValue = pTableData.GetValueSingle(GuildSkillTableKey.skill + mSkillIndex.ToString() + "_" + GuildSkillTableKey.value) * 100;

            float _beforeSkillValue = 0f;

            // If there is no row for the level below, the current value stays 0%.
            if (pBeforeData != null)
            {
                _beforeSkillValue = pBeforeData.GetValueSingle(GuildSkillTableKey.skill + mSkillIndex.ToString() + "_" + GuildSkillTableKey.value) * 100;
            }

            // The target level's value goes to the next label, and the lower level's value goes to
            // the current label.
            mNextValue.text = mSkillValue + "%";
            mValue.text = _beforeSkillValue + "%";

            string _skillName = string.Empty;

            // Index 3 maps to item gain and index 2 to gold gain; any other index, including 1,
            // falls back to experience gain.
            if (mSkillIndex == 3)
            {
                _skillName = StringTable.Get("$$ItemGain");
            }
            else if (mSkillIndex == 2)
            {
                _skillName = StringTable.Get("$$GoldGain");
            }
            else
            {
                _skillName = StringTable.Get("$$ExpGain");
            }

            mSkillName.text = _skillName;
            mSkillDesc.text = StringTable.Get("$$Guild") + StringTable.Get("$$Point") + " " + mNeedPoint.ToString() + " " + StringTable.Get("$$GuildSkillPermission");


        }

        private void SetLabel()
        {
        }

		public override void Hide()		
		{
            References.SetUIStatue();
			base.Hide();		
		}
		
		public void OnClickOk()
		{
            // The cached guild points are checked before any request, so a shortfall only shows a
            // message and sends nothing.
            if (References._GamerData.myGuild.mPoint < mNeedPoint)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NoGuildPoint"));
                return;
            }

            // The server receives the index minus one, so the one-based index used for table keys
            // and slots becomes zero-based; index 3 is sent as 2.
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Guild.Admin.Skill(References._GamerData.myGuild.mNum, mSkillIndex - 1) ,
               OnResponseLevelUp);
		}
		
		public void OnClickCancel()
		{
			Hide();
		}

        void OnResponseLevelUp(Msg.ResultRequestServer _msg)
        {
            // If the response check fails, nothing is changed and the popup stays open.
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result)) return;

            // Game time is synced to the server's now value before the returned guild data is
            // applied.
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            ServerDataScheme.Guild _guild = LitJson.JsonMapper.ToObject<ServerDataScheme.Guild>(_msg.data["guilds"].ToJson());

            References._GamerData.myGuild.SetGuildSkill(_guild);

            Hide();

            // The member, info and management views refresh, and the effect plays on the upgraded
            // slot, found by the same one-based index.
            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.Refresh(2);
            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildInfoUI.RefreshSkill();
            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildMemberUI.mMyGuildSkillUI.SetEffect(mSkillIndex);
            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildInfoUI.Refersh();
            LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildInfoUI.mGuildManageUI.Refresh();

        }
	}
}
