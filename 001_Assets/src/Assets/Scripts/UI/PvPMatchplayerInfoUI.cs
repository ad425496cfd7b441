/*
 * Shows an opponent's defending party. OnShow takes a PvPUI.Match, and SetDefendTeam walks its
 * party in order to fill the icons.
 */
using UnityEngine;
using Fensanix;
using LitJson;

namespace Torvaria
{
	public class PvPMatchplayerInfoUI : BaseSceneUI
	{
		public ServantSlotUI[] mServentIcons;

		PvPUI.Match mMatchPlayer;

		protected override void OnShow(object _param)
		{
			mMatchPlayer = _param as PvPUI.Match;

			SetDefendTeam();
		}

		public override void Hide()
		{
			base.Hide();
		}

		public void	SetDefendTeam()
		{
			int index = 0;

			// Icons are filled by position. A servant with tableID 0 or less hides its icon, and
			// index moves on either way so positions stay aligned. mServentIcons needs one entry
			// per party member.
			foreach(Servant servant in mMatchPlayer.mParty)
			{
				if(0 < servant.tableID)
				{
					mServentIcons[index].Init(servant, false);
				}
				else
				{
					mServentIcons[index].SetPartyActive(false);
					index++;
					continue;
				}

				index++;
			}
		}
	}
}
