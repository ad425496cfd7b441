/*
 * Fills a reusable grid with ranking entries for normal or superior PvP. Each Show overload opens
 * the screen, rebuilds the grid items and resets the scroll position. Hide clears the grid prefabs
 * before hiding.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Fensanix;
using LitJson;

namespace Torvaria
{
	public class PvPRankingUI : BaseSceneUI
	{
		public UIReuseGrid mRankGrid;

		public void Show(List<PvPUI.Match> _Match)
		{
			List<PvPUI.Match> MatchPlayers = _Match;
			base.Show(null);

			SetRankingSlot(MatchPlayers.ToArray());
			mRankGrid.ResetPosition();
		}

		public void Show(List<SuperiorPvPUI.Match> _Match)
		{
			List<SuperiorPvPUI.Match> MatchPlayers = _Match;
			base.Show(null);

			SetRankingSlot(MatchPlayers.ToArray());
			mRankGrid.ResetPosition();
		}

		protected override void OnShow(object _param)
		{
		}

		public override void Hide()
		{
			mRankGrid.ClearPrefab();
			base.Hide();
		}

		void SetRankingSlot(PvPUI.Match[] _MatchPlayers)
		{
			// InitData runs only while the grid has no child objects. ClearItem then drops the old
			// entries, the new ones are added, and all cells are updated together at the end.
			if(mRankGrid.transform.childCount == 0)
				mRankGrid.InitData(null, null, string.Empty);

			mRankGrid.ClearItem(true);

			for(int i=0; i<_MatchPlayers.Length; i++)
			{
				mRankGrid.AddItem(_MatchPlayers[i], false);
			}

			mRankGrid.UpdateAllCellData();
		}

		void SetRankingSlot(SuperiorPvPUI.Match[] _MatchPlayers)
		{
			// These are the same steps as the PvPUI overload, applied to superior PvP entries.
			if(mRankGrid.transform.childCount == 0)
				mRankGrid.InitData(null, null, string.Empty);
			
			mRankGrid.ClearItem(true);
			
			for(int i=0; i<_MatchPlayers.Length; i++)
			{
				mRankGrid.AddItem(_MatchPlayers[i], false);
			}
			
			mRankGrid.UpdateAllCellData();
		}
	}
}
