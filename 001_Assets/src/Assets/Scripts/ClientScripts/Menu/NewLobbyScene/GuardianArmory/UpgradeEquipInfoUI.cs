/*
 * Result window shown after an equipment upgrade. Each Show overload opens the window and calls
 * the matching SetGear, which stores the gear and guardian and fills the name and item slot.
 * SetGear also sets IsSuperGear, which tells SetOption what text to build. For normal gear the
 * text shows the stat lines from before the upgrade, then the current lines in a highlight colour.
 * For superior gear it lists the gear's options.
 */
using UnityEngine;

using AData = Fensanix.ANewGDR.AData;

namespace Torvaria
{
	/// <summary>
	/// 용사의 장비 업그레이드 결과를 보여주는 창(Result)
	/// </summary>	
	public class UpgradeEquipInfoUI : BaseSceneUI 
	{
		public EquipItemSlot		mItem;
		public UIScrollView			mOptionView;
		public UILabel				mName;
		public UILabel				mPerOption;
		public UILabel				mOkBtnLabel;


		/// <summary>
		/// Set by each SetGear overload before SetOption runs, so SetOption reads the gear that was
		/// just stored.
		/// </summary>
		private bool IsSuperGear = false;
		private bool IsHeroGear;
		private ServantGear			mServantGear;
		private ServantSuperGear	mServantSuperGear;
		private Servant				mGuardian;
		


		private void Start() 
		{
			SetLabel();
        }

		private void SetGear(ServantGear _ServantGear, Servant _Guardian, string[] _PerDesc)
		{
			IsSuperGear = false;

			mServantGear	= _ServantGear;
			mGuardian		= _Guardian;
			
			int itemid = mGuardian.GetGearItemId(_ServantGear.position);
			AData itemTableData = GameDataRepository.Inst.GetItemTableData(itemid);
			string itemname = StringTable.GetItemText(itemid, ItemTableKey.name_str, itemTableData);
			
			// Shows level over max level, e.g. "name Lv 3/10".
			mName.text = itemname + " Lv " + mServantGear.level.ToString() + "/" +  mServantGear.maxLevel.ToString();

			mItem.Init(mServantGear, mGuardian);

			SetOption(_PerDesc);
		}

		private void SetGear(ServantSuperGear _ServantSuperGear, Servant _Guardian)
		{
            IsSuperGear = true;

			mServantSuperGear	= _ServantSuperGear;
			mGuardian			= _Guardian;

			int itemid				= mGuardian.GetGearItemId(_ServantSuperGear.position);
			AData itemTableData		= GameDataRepository.Inst.GetItemTableData(itemid);
			string itemname			= StringTable.GetItemText(itemid, ItemTableKey.name_str, itemTableData);
			
			mName.text				= itemname;

			mItem.Init(mServantSuperGear, mGuardian);

			// Null is passed because the superior branch of SetOption never reads the earlier
			// lines.
			SetOption(null);
		}
        public void Show(ServantGear _ServantGear, Servant _Guardian, string[] _PerDesc)
        {
            Show(null);
            SetGear(_ServantGear, _Guardian, _PerDesc);
        }
		public void Show(ServantSuperGear _ServantSuperGear, Servant _Guardian)
        {
            Show(null);
            SetGear(_ServantSuperGear, _Guardian);
        }
		/// <summary>
		/// The normal branch needs _PerDesc to be non-null.
		/// </summary>
		public void SetOption(string[] _PerDesc)
		{
			if(!IsSuperGear)
			{
				string[] Desc			= ItemTable.GetItemStatDesc(mServantGear, mGuardian, false);
				
				string nowOption		= string.Empty;
				string perOption		= string.Empty;
				// Lines are joined with CRLF and no trailing break: {"A","B"} gives "A\r\nB".
				for(int i=0;i<_PerDesc.Length; i++)
				{
					if(i < _PerDesc.Length-1)
						perOption	+= _PerDesc[i] + "\r\n";						
					else
						perOption	+= _PerDesc[i];
				}
				for(int i=0;i<Desc.Length;i++)
				{
					if(i < Desc.Length-1)
						nowOption	+= Desc[i] + "\r\n";						
					else
						nowOption	+= Desc[i];
				}
				// A blank line separates the earlier lines from the current ones, which follow an
				// NGUI colour tag.
				mPerOption.text		= perOption + "\n\n[BDFF12]" + nowOption;
			}
			else
			{
				string option = string.Empty;
				string[] Desc			= ItemTable.SetOption(mServantSuperGear.options);
				for(int i=0;i<Desc.Length;i++)
				{
					if(i < Desc.Length-1)
						option	+= Desc[i] + "\r\n";						
					else
						option	+= Desc[i];
				}
									
				mPerOption.text			= option;
			}
			// Scrolls back to the top and resizes the label's collider to fit the new text.
			mOptionView.ResetPosition();
			mPerOption.ResizeCollider();
		}
		
		protected override void OnShow (object _param)
		{
		}
		
		private void SetLabel()
		{
			mOkBtnLabel.text			= StringTable.Get("$$Confirm");
		}

		public override void Hide ()
		{
			base.Hide ();
		}


		public void OnClickOk()
		{
			Hide();
		}
	}
}
