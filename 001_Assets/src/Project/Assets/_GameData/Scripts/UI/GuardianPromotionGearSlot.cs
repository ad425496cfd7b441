/*
 * Shows one promotion gear row built from a slot table record. It resolves the rarity record the
 * slot points to and writes that rarity's color name, with a "+level" suffix when the level is
 * non-zero, in the rarity's color. It then gives the slot's four item ids to the icon slots in
 * order.
 */
namespace Torvaria
{
	using static Fensanix.ANewGDR;

	public class GuardianPromotionGearSlot : UnityEngine.MonoBehaviour
	{
		private Fensanix.ABDR.TableData mSlotTd;

		public GuardianItemSlot[]	mIcons;
		public UILabel  mRarity;

		public void Init(Fensanix.ABDR.TableData _SlotTd)
		{
			mSlotTd = _SlotTd;

			int rarityId = mSlotTd.GetValueInt(ServantSlotTableKey.rarity_id);
			AData td = GameDataRepository.Inst.GetServantRarityTableData(rarityId);
			
			int rarityType = td.GetValueInt(ServantRarityTableKey.rarity_type);
			int plusValue = td.GetValueInt(ServantRarityTableKey.rarity_level);
			// No space before the suffix here: rarity_level 2 gives the color name followed by
			// "+2", and level 0 gives the bare name.
			string ResultText = ServantTable.GetRarityColorName((ServantTable.RarityType)rarityType) + ((plusValue == 0) ? string.Empty : "+" + plusValue.ToString());
			
			UnityEngine.Color RarityColor = ServantTable.GetRarityColor((ServantTable.RarityType)rarityType);
			
			mRarity.text = ResultText;
			mRarity.color = RarityColor;
			
			int[] ItemIds = new int[] {mSlotTd.GetValueInt(ServantSlotTableKey.item1_id), mSlotTd.GetValueInt(ServantSlotTableKey.item2_id)
				, mSlotTd.GetValueInt(ServantSlotTableKey.item3_id), mSlotTd.GetValueInt(ServantSlotTableKey.item4_id)};
			
			// Icon i receives the id of item column i+1, so the icon array is read against the
			// four-entry ItemIds array by position.
			for(int i = 0; i < mIcons.Length; i++)
			{
				mIcons[i].Init(ItemIds[i]);
			}
		}
	}
}
