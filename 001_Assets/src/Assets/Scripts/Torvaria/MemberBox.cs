/*
 * Lists the guild's members, except the player, in a reusable grid. On show, the grid is set up
 * once, emptied, refilled from myGuild's member collection and scrolled back to the start. Hiding
 * resets the guild info UI's IsLeave flag.
 */
using UnityEngine;
using Fensanix;
//using ActiveMap;
using Torvaria.Msg;
using Torvaria.Net;
using Torvaria.ServerDataScheme;
using Torvaria.Net.Request;
using Torvaria.Net.Request.Lobby;
using Torvaria.Net.Request.Game;
//using Ixvarex;
//using Torvaria.AI;

namespace Torvaria
{
	//멤버 리스트 상자
	public class MemberBox : BaseSceneUI 
	{
		public UIReuseGrid mGuildMemberGrid;
		public UIReuseScrollView mGuildMemberScrollView;
		public UILabel mMemberCountLabel;

		//====================================================================================
		public void Show()
		{
			Show (null);
		}
		//====================================================================================
		public void Refersh()
		{

		}
		//====================================================================================
		protected override void OnShow (object _param)
		{
			SetGuildPeople ();
			SetPanel ();
			SetLabel ();
		}
		//====================================================================================
		private void SetLabel()
		{
			mMemberCountLabel.text = StringTable.Get ("$$GuildPeople");
		}
		//====================================================================================
		private void SetPanel()
		{
		}
		//====================================================================================
		//동료 리스트 셋팅
		public void SetGuildPeople()
		{
			// InitData runs only while the grid has no child objects, so it runs once per grid.
			if(mGuildMemberGrid.transform.childCount <= 0)
				mGuildMemberGrid.InitData(null, null, string.Empty);

			// Cells from the previous show are removed before the members are added again.
			mGuildMemberGrid.ClearItem(true);

			foreach (Member _Items in References._GamerData.myGuild.GetMembers().Values)
			{
				// The player's own entry is skipped by matching mID against userId.
				if (_Items.mID == References._GamerData.userId)
					continue;
				// Each listed member object gets mType 2 before it is added to the grid.
				_Items.mType = 2;
				mGuildMemberGrid.AddItem (_Items, false);
			}
		
			// Cell data is refreshed once, after all members are added.
			mGuildMemberGrid.UpdateAllCellData();
			mGuildMemberScrollView.ResetPosition();
		}
		//====================================================================================
		public override void Hide ()
		{
			// The IsLeave flag is reset before the base hide runs.
			LobbySceneLogic.Inst.guildUpperObject.mMyGuildInfoUI.mGuildInfoUI.IsLeave = false;
			base.Hide ();
		}
	}
}
