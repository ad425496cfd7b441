/*
 * Lists one cell per rarity for a single servant, using the row returned by
 * GetServantSlotTableData for each rarity. All cells are then refreshed and the scroll position is
 * reset.
 */
using UnityEngine;
using Fensanix;

using static Fensanix.ABDR;

namespace Torvaria
{
	public class ServantPromotionGearListUI : BaseSceneUI 
	{
		public UIReuseGrid creatureSlot;
		
		private int servantId;
		
		protected override void OnShow(object _param) 
		{
			if(creatureSlot.transform.childCount == 0)
			{	creatureSlot.InitData(null, null, string.Empty); }

			servantId = (int)_param;

			
			creatureSlot.ClearItem(true);

			// Rarity is 1-based, so when rarityIdMax is 3 the rows for rarities 1, 2 and 3 are
			// added.
			for(int i = 0; i < ServantTable.rarityIdMax; i++)
			{
				ANewGDR.AData data = GameDataRepository.Inst.GetServantSlotTableData(servantId, i + 1);
				
				creatureSlot.AddItem(data, false);
			}
			
			creatureSlot.UpdateAllCellData();
			creatureSlot.ResetPosition();
		}

		/// <summary>
		/// Rebuilds the list for the stored servant ID.
		/// </summary>
		public void Refresh()
		{	Show(servantId); }
		
		private void Close()
		{
			creatureSlot.ClearPrefab();
			Hide();
		}
	}
}
