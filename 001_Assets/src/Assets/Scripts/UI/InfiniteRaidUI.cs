/*
 * Opens the raid-pass screen and registers Hide as the top menu's close callback. It fills two
 * slots, one sized and priced at 50 percent of the best floor and one at 90.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
	public class InfiniteRaidUI : BaseSceneUI
	{
		public InfiniteRaidSlot mRaidFiftySlot;
		public InfiniteRaidSlot mRaidNinetySlot;
		public UILabel mTitle;

		protected override void OnShow(object _param)
		{
			LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);
			SetPanel();
		}

		void SetPanel()
		{
			mRaidFiftySlot.Init(50);
			mRaidNinetySlot.Init(90);
			mTitle.text = StringTable.Get("$$UDPass");
		}

		public void UIClose()
		{
			LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
		}

		public override void Hide()
		{
			base.Hide();
		}
	}
}
