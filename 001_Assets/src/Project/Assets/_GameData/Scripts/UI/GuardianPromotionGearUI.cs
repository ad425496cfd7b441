/*
 * Drives the rarity promotion screen for one guardian. OnShow resolves the guardian from a servant
 * table id, rebuilds the gear slots and picks the first empty slot, whose seal info is shown; once
 * every slot is equipped, the rarity button appears instead. mSelectEquips is the shared selection
 * that SetSlot, both Refresh overloads, RefreshItem and SetEffect read or move. An upgrade click
 * checks that all slots are filled, raises the mBack blocker and sends a server request. On
 * success, UpGradeRarity saves the pre-upgrade power and rarity, applies the server data, plays
 * effects, rebuilds the view and opens GuardianRarityUpUI with the saved values after a delay.
 */
namespace Torvaria
{
	using U = Torvaria.Utility;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using Torvaria.Msg;
	using static Fensanix.ANewGDR;

	public class GuardianPromotionGearUI : BaseSceneUI 
	{
		public GuardianRarityUpUI mGuardianRarityUpUI;
		public GuardianEvolutionInfoUI mGuardianEvolutionInfoUI;
		public GuardianItemSlot[] mEquips;
		public GameObject mRarityBtn;
		public UILabel mRarityBtnLabel;
		public UILabel mTitleLabel;
		public SealInfoUI mSealInfoUI;
		public GameObject mBack;

		public PartyGuardianSlot	mGuardianIcon;
		public UILabel	mName;
	    public UILabel mPower;
	    public UILabel mPowerLabel;
	    public UILabel mInfoUILabel;

		private int				mServantId;
		private Servant			mGuardian;
		private GuardianItemSlot	mSelectEquips;

		private List<GuardianPromotionGearSlot> mSlots;
		private int				mPerPower;
		private int				mPerRarityId;

		private void Awake()
		{
			mSlots = new List<GuardianPromotionGearSlot> ();
			SetLabel();
		}

		protected override void OnShow(object _param)
		{
			// _param must be a boxed int servant table id; any other type makes this cast throw.
			mServantId = (int)_param;
			mGuardianEvolutionInfoUI.Hide ();

			mGuardian = References._GamerData.guardians.GetGuardianByTableID(mServantId);

			// mBack is the input blocker raised during an upgrade request, so each show starts
			// with it lowered.
			mBack.SetActive(false);

			SetSlot(mGuardian);
			SetGuardian(mGuardian);
		}

		/// <summary>
		/// The icon and rarity come from _Guardian, but the name reads the mGuardian field, so
		/// callers pass mGuardian.
		/// </summary>
		public void SetGuardian(Servant _Guardian)
		{
			AData CharaterTd = mGuardian.GetCharacterTableData();

			mGuardianIcon.Init(_Guardian);
			mName.text = StringTable.GetCharacterText(mGuardian.tableID, CharacterTableKey.character_name, CharaterTd);

			AData Raritytd = _Guardian.GetServantRarityTableData();
			
			int rarityType = Raritytd.GetValueInt(ServantRarityTableKey.rarity_type);
			Color RarityColor = ServantTable.GetRarityColor((ServantTable.RarityType)rarityType);
			int plusValue = Raritytd.GetValueInt(ServantRarityTableKey.rarity_level);
			string RarityText = ServantTable.GetRarityColorName((ServantTable.RarityType)rarityType);
			// Unlike the slot rows, a space precedes the suffix: level 3 gives the name followed
			// by " +3".
			RarityText += (plusValue > 0) ? " +" + plusValue.ToString() : string.Empty;
			mPower.color = RarityColor;
			mPower.text = RarityText;

			mPowerLabel.text = StringTable.Get("$$GuardianPower");
			mInfoUILabel.text = StringTable.Get("$$RarerityInfo");
		}

		/// <summary>
		/// These values are overwritten again by UpGradeRarity before the result popup reads them.
		/// </summary>
		public void SetPerGuardian(int _Power, int _RarityId)
		{
			mPerPower = _Power;
			mPerRarityId = _RarityId;
		}

		public void SetSlot(Servant _Gardian)
		{
			// SetEquip releases every slot first, so after this loop at most one slot is selected.
			SetEquip (_Gardian);

			mSelectEquips = null;
			// The lowest-index unequipped slot becomes the selection; later empty slots are
			// ignored.
			for(int i = 0; i < mEquips.Length; i++)
			{
				if(!mEquips[i].mSlot.IsEquiped())
				{
					mEquips[i].Select();
					mSelectEquips = mEquips[i];
					mSealInfoUI.Init(mSelectEquips.mSlot, _Gardian);
					mRarityBtn.SetActive(false);
					break;
				}
			}

			// Null here means every slot is equipped, so the promotion button replaces the seal
			// info.
			if(mSelectEquips == null)
			{
				mRarityBtn.SetActive(true);
				mSealInfoUI.Hide();
			}
		}

		private void SetLabel()
		{
			mRarityBtnLabel.text =StringTable.Get("$$Evolution");
			mTitleLabel.text =StringTable.Get("$$Evolution");
		}

		public void Refresh(GuardianItemSlot _Slot)
		{
			if(mSelectEquips != null)
			{
				// Tapping the slot that is already selected (same preloaded table id) changes
				// nothing, so its seal info is not rebuilt.
				if(_Slot.mSlot.tableIDPreloaded == mSelectEquips.mSlot.tableIDPreloaded)
				{
					return;
				}
			}

			if(mSelectEquips != null)
			{
				mSelectEquips.Release();
			}

			// Child UIs of the guardian select screen are closed before the seal info switches to
			// the new slot.
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.ChildUIHide();

			mSelectEquips = _Slot;
			mSealInfoUI.Init(mSelectEquips.mSlot, mGuardian);
		}

		public void RefreshItem()
		{
			if(mSelectEquips == null)
			{
				return;
			}

			mSealInfoUI.Init(mSelectEquips.mSlot, mGuardian);
		}

		/// <summary>
		/// Expects mSelectEquips to be set whenever an empty slot exists. If the selected slot has
		/// just become equipped, the selection moves to the first empty slot; otherwise the same
		/// slot is selected again. With no empty slot left, the selection is cleared and the rarity
		/// button shown.
		/// </summary>
		public void Refresh()
		{
			SetEquip (mGuardian);

			for(int i = 0; i < mEquips.Length; i++)
			{
				if(!mEquips[i].mSlot.IsEquiped())
				{
					if(mSelectEquips.mSlot.IsEquiped())
					{
						mSelectEquips = mEquips[i];
						mSelectEquips.Select();
						mSealInfoUI.Init(mSelectEquips.mSlot, mGuardian);
					}
					else
					{
						mSelectEquips.Select();
						mSealInfoUI.Init(mSelectEquips.mSlot, mGuardian);
					}

					mRarityBtn.SetActive(false);
					return;
				}
			}

			mSelectEquips.Release();
			mSelectEquips = null;
			mSealInfoUI.Hide();
			mRarityBtn.SetActive(true);
		}

		public void SetEffect()
		{
			mSelectEquips.SetSlotEffect();
		}

		public void OnClickUpgradeRarity()
		{
			// The request is sent only when every servant slot is equipped; otherwise a system
			// message is shown and nothing else changes.
			if (!mGuardian.IsEquipAllServantSlot())
			{
				string sysMsg = StringTable.Get("GetAllServantSlot");
				References.Inst.sysMsgUI.Show(sysMsg);
				
				return;
			}

			mBack.SetActive(true);
			var request = new Net.Request.Servant.Rarity(mGuardian.tableID);
			NetworkProcessor.Inst.Request(request, OnResponseUpgradeRarity);
		}

		private void OnResponseUpgradeRarity(ResultRequestServer _msg)
		{
			// On failure the blocker is lowered here, because no popup will follow to lower it.
			var IsSusscess = Net.Response.CheckErrorMsg(_msg.error, _msg.result);

			if (IsSusscess == false) 
			{
				mBack.SetActive(false);
				return;
			}

			UpGradeRarity(_msg);
			
			ReferencesSound.Inst.Play(GUIACType.snd_pocket_success);
		}

		public void UpGradeRarity(ResultRequestServer _msg)
		{
			Servant perGuardian = new Servant(mGuardian);

			References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
			// Power and rarity are read before SetGuardianRare applies the server data, so they
			// hold the pre-upgrade values the popup compares against.
			mPerPower = mGuardian.GetPower();
			mPerRarityId = mGuardian.rarityId;

			Dictionary<string, ServerDataScheme.Servant> unitdata = LitJson.JsonMapper.ToObject<Dictionary<string, ServerDataScheme.Servant>>(_msg.data["guardians"].ToJson());
            References._GamerData.guardians.SetGuardianRare(unitdata);

			GuardianItemSlot [] equipIcon = mEquips;
			Transform particleLast = mGuardianIcon.mGrayIcon.transform;
			// One upgrade effect is spawned per equip slot, with the slot index passed along.
			for(int i = 0; i < equipIcon.Length; i++)
			{
				LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mEffectUI.CreateUpgradeEffect(equipIcon[i].transform, mGuardian, i);
			}

			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mEffectUI.SetRarityParticleEffect(particleLast);

			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.Refresh();

			SetSlot(mGuardian);
			SetGuardian(mGuardian);

			AData data = mGuardian.GetServantRarityTableData();
			int plusValue = data.GetValueInt(ServantRarityTableKey.rarity_level);
			// RefreshTime waits 0.5 s, then starts ShowGuardinaRarityUpUI, which waits another 0.5
			// s, so the popup opens about one second later.
			StartCoroutine (RefreshTime(0.5f));
			// With rarity_level 0 the blocker stays up until GuardianRarityUpUI.Hide lowers it.
			if(plusValue > 0)
			{
				mBack.SetActive(false);
			}

			mGuardian.IsUpdata = true;
			LobbySceneLogic.Inst.UpdatePlayerInfo ();
		}

		private IEnumerator RefreshTime(float _Time)
		{
			yield return new WaitForSeconds (_Time);
			StartCoroutine (ShowGuardinaRarityUpUI(_Time));
		}

		private IEnumerator ShowGuardinaRarityUpUI(float _Time)
		{
			yield return new WaitForSeconds (_Time);
			mGuardianRarityUpUI.Show (mGuardian, mPerPower, mPerRarityId);
		}

		public override void Hide ()
		{
			mGuardianEvolutionInfoUI.Hide ();
			base.Hide ();
		}

		public void SetEquip(Servant _Guardian)
		{
			for(int i = 0; i < mEquips.Length; i++)
			{
				// Slot i is bound to servantSlot[i] and then released, clearing any selection
				// highlight.
				mEquips[i].Init(_Guardian.servantSlot[i], _Guardian, _Guardian.level);
				mEquips[i].Release();
			}
		}

		/// <summary>
		/// Re-binds one slot without releasing it, so its selection state is kept.
		/// </summary>
		public void SetEquip(Servant _Guardian, int _Index)
		{
			mEquips[_Index].Init(_Guardian.servantSlot[_Index], _Guardian, _Guardian.level);
		}

		public void OnClickShowGuardianEvolutionInfoUI()
		{
			mGuardianEvolutionInfoUI.Show (mGuardian.tableID);
		}
	}
}
