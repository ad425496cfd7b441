/*
 * Shows the header of the combine screen: the target item's name and the combine button label,
 * tracking which item is current in mItemID. Init and ShowHeroGear open the panel and reset state,
 * and the icon clicks move between items through Refresh. mIndex records navigation depth: a top
 * icon sets it directly, and each tree icon click adds one.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;
using Torvaria;
using LitJson;
namespace Torvaria {
	public class SealCombineUI : BaseSceneUI
	{
		public SealCombineTreeUI	mSealCombineTreeUI;
		public GameObject			mTopItemIcons;
		public UILabel				mName;
		public UILabel				mCombienBtnLabel;
		public UILabel				mCombienPriceLabel;
		
		
		private int					mItemID;
		private Servant				mGuardian;
		private ServantSlot			mSlot;
		private int					mIndex;
		
		public void Start()
		{
			SetLabel();
		}
		public void Init(ServantSlot _Slot, Servant _Guardian)
		{
			Show(null);
			mIndex				= 0;
			mItemID				= 0;
			mGuardian			= _Guardian;
			mSlot				= _Slot;
			// mItemID was cleared to 0 just above, so Refresh's same-id shortcut does not skip the
			// preloaded item unless that id is itself 0.
			Refresh(_Slot.tableIDPreloaded);
			mItemID				= _Slot.tableIDPreloaded;
		}

		
		private void SetLabel()
		{
			mCombienBtnLabel.text = StringTable.Get("$$Combination");
		}
		public void Refresh( int _ItemId)
		{
			// Re-selecting the current item does nothing, which keeps the name label from being
			// rewritten.
			if ( mItemID == _ItemId)
			{
				return;
			}
			AData tbl	= GameDataRepository.Inst.GetServantSealCreationTableData(_ItemId);
			AData td	= GameDataRepository.Inst.GetItemTableData(_ItemId);
			mItemID		= _ItemId;
		

			mName.text	= StringTable.GetItemText(_ItemId, ItemTableKey.name_str, td);
		}
		public void ClickTopIcon( int _ItemId, int _Index)
		{
			// Top icons carry their own depth index, while tree clicks in ClickTreeIcon step one
			// level deeper.
			mIndex  = _Index;
			Refresh( _ItemId);
		}
		public void ClickTreeIcon( int _ItemId)
		{
			mIndex++;	
			Refresh( _ItemId);
		}

		public void ShowHeroGear( int _ItemId, bool IsHowToGet)
		{
			// Opens the panel and sets the name directly, without going through Refresh.
			Show(null);
			mIndex				= 0;
			mItemID				= 0;
			AData td		= GameDataRepository.Inst.GetItemTableData(_ItemId);
			mItemID			= _ItemId;
			mName.text = StringTable.GetItemText(_ItemId, ItemTableKey.name_str, td);


		}

		public void ShowCombineTree(int _ItemId)
		{
			mSealCombineTreeUI.Show(_ItemId);
		}
	}
}
