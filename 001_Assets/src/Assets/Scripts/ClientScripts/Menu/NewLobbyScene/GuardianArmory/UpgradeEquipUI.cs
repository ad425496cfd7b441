/*
 * Grade-up window for a single gear. It shows the required materials as an icon grid and sizes the
 * box and button to the number of rows. On confirm it checks the unlock level, material counts and
 * gold, asks yes or no, then sends the grade-up request for the gear's kind. The response updates
 * local data, shows UpgradeEquipInfoUI, and either closes at max grade or redraws for the next
 * grade. mItems and mItemCount keep icon objects between redraws, and Hide destroys them and
 * resets both.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Torvaria.Net;
using Torvaria.Msg;

//using EDirection = TorvariaLib.EDirection;
//using Logger = TorvariaLib.Logger;

namespace Torvaria
{
	/// <summary>
	/// 용사의 장비 업그레이드 UI
	/// </summary>	
	public class UpgradeEquipUI : BaseSceneUI 
	{
		public UpgradeEquipInfoUI	mUpgradeEquipInfoUI;
		
		public UISprite				mBox;
		public UIGrid				mItemGrid;
		public GameObject 			mItem;

		public GameObject			mBtn;

		public UILabel				mUpGradeLabel;

		private bool IsSuperGear 								= false;
		/// <summary>
		/// Matters only for superior gear: it selects the leader-equipment unlock type and the
		/// HeroSlotGredeUp request.
		/// </summary>
		private bool IsHeroGaer									= false;
		private ServantGear 		mServantGear	 					;
		private ServantSuperGear	mServantSuperGear 					;
		private Servant 			mGuardian							;
		/// <summary>
		/// Stat lines taken before the upgrade, handed to the result window as the earlier values;
		/// filled only for normal gear.
		/// </summary>
		private string[] 			mPerDesc							;
		private GearMaterial[]		mGearMaterials						;
		private int					mUpgradeGold;
		/// <summary>
		/// Must stay equal to mItems.Count; SetGear and Hide change both together.
		/// </summary>
		private int					mItemCount;
		/// <summary>
		/// Layout values: box height and button y for one row of icons, plus the extra height and
		/// button shift per added row.
		/// </summary>
		private int OriSize = 250;
		private float BtnOriPosition = -188;
		private int UpSize = 109;
		private float BtnPlusPosition = -102;
		

		public bool IsShow = false;
		
		private List<HeroItemSlot>	mItems = new List<HeroItemSlot>();


		private void Start() 
		{
			SetLabel();
        }
		
		private void ClearIcon()
		{
			foreach(Transform child in mItemGrid.transform)
			{
				Destroy(child.gameObject);
			}
		}
		
		/// <summary>
		/// The caller increments mItemCount after each call so the count matches mItems.
		/// </summary>
		private void AddIcon(GearMaterial _Material)
		{
			GameObject obj				= Fensanix.Util.InstantiatePrefab(mItem, mItemGrid.transform);
			HeroItemSlot item			= obj.GetComponent<HeroItemSlot>();
            
			item.SetMaterialData(_Material);
			obj.SetActive(true);
			mItems.Add(item);
        }

		/// <summary>
		/// Resets box and button to the one-row layout, drops extra icons from the end, reuses the
		/// rest with new data, then adds any that are missing.
		/// </summary>
		private void SetGear(ServantGear _ServantGear, Servant _Guardian)
		{
			mBox.height = OriSize;
			Vector3 position = mBtn.transform.localPosition;
			position.y = BtnOriPosition;
			mBtn.transform.localPosition = position;
			IsSuperGear 						= false;

			mServantGear	 					= _ServantGear;
			mGuardian		 					= _Guardian;
			mPerDesc							= ItemTable.GetItemStatDesc(mServantGear, mGuardian, false);
			mUpgradeGold						= mServantGear.GradeUpGold();
			mGearMaterials						= mServantGear.GetGradeUpItemId();
			while(mItemCount > mGearMaterials.Length)
			{
				--mItemCount;
				// Destroy waits until later in the frame, so the icon is detached first to keep
				// Reposition from laying it out.
				mItems[mItemCount].transform.parent = null;
				Destroy(mItems[mItemCount].gameObject);
				mItems.RemoveAt(mItemCount);
			}

			int row = 0;

			for(int i=0;i<mItemCount;i++)
            {
				mItems[i].SetMaterialData(mGearMaterials[i]);
				// A row is added at i = 3, 6, ..., counting rows beyond the first. Example: 5
				// materials give row 1, box height 250+109 = 359 and button y -188-102 = -290.
				if(i!=0 && i%3 == 0)
					++row;
            }
			for(int i=mItemCount;i<mGearMaterials.Length;i++)
			{
				AddIcon(mGearMaterials[i]);
				++mItemCount;
				if(i!=0 && i%3 == 0)
					++row;
			}
			mBox.height = mBox.height + UpSize*row;
			position = mBtn.transform.localPosition;
			position.y += BtnPlusPosition * (row);
			mBtn.transform.localPosition = position;
            mItemGrid.Reposition();
		}

		/// <summary>
		/// Same layout as the normal overload, but no earlier stat lines are captured.
		/// </summary>
		private void SetGear(ServantSuperGear _ServantSuperGear, Servant _Guardian)
		{
			mBox.height = OriSize;
			Vector3 position = mBtn.transform.localPosition;
			position.y = BtnOriPosition;
			mBtn.transform.localPosition = position;

			IsSuperGear = true;

			mServantSuperGear 					= _ServantSuperGear;
			mGuardian		 					= _Guardian;
			mUpgradeGold						= _ServantSuperGear.GradeUpGold();
			mGearMaterials						= mServantSuperGear.GetGradeUpItemId();
			while(mItemCount > mGearMaterials.Length)
			{
				--mItemCount;
				mItems[mItemCount].transform.parent = null;
				Destroy(mItems[mItemCount].gameObject);
				mItems.RemoveAt(mItemCount);
			}
			
			int row = 0;

			for(int i=0;i<mItemCount;i++)
            {
				mItems[i].SetMaterialData(mGearMaterials[i]);
				if(i!=0 && i%3 == 0)
				++row;
            }
			for(int i=mItemCount;i<mGearMaterials.Length;i++)
			{
				AddIcon(mGearMaterials[i]);
				++mItemCount;
				if(i!=0 && i%3 == 0)
				++row;
			}
			mBox.height = mBox.height + UpSize*row;
			position = mBtn.transform.localPosition;
			position.y += BtnPlusPosition * row;
			mBtn.transform.localPosition = position;
            mItemGrid.Reposition();
        }

		/// <summary>
		/// Redraws with the stored gear of whichever kind was last set.
		/// </summary>
		public void SetGear()
		{
			if(IsSuperGear)
				SetGear(mServantSuperGear, mGuardian);
			else
				SetGear(mServantGear, mGuardian);
		}

        public void Show(ServantGear _ServantGear, Servant _Guardian)
        {
            Show(null);
            SetGear(_ServantGear, _Guardian);
        }

		public void Show(ServantSuperGear _ServantSuperGear, Servant _Guardian, bool _IsHeroGear)
        {
            Show(null);
			// Set before SetGear; the normal-gear Show leaves it unchanged, which does no harm
			// because IsSuperGear is false there.
			IsHeroGaer = _IsHeroGear;
			
            SetGear(_ServantSuperGear, _Guardian);
        }

		protected override void OnShow (object _param)
		{
			IsShow = true;
		}
		
		private void SetLabel()
		{
			mUpGradeLabel.text = StringTable.Get("$$GearGradeUp");
		}

		public override void Hide ()
		{
			// Icons are destroyed and the count and list cleared, so the next SetGear creates all
			// icons fresh.
			ClearIcon();
			IsShow = false;
			mItemCount = 0;
			mItems.Clear();
			base.Hide ();
		}

		/// <summary>
		/// No-op handler for the No button.
		/// </summary>
		private void Cancel(params object[] _params)
            {
            }

		public void OnClickGradeUp()
		{
			GearGradeUp();			
		}

		/// <summary>
		/// Checks run in order: unlock level, then each material, then gold. The first that fails
		/// shows a message and stops, so no dialog opens. Superior hero gear uses
		/// LeaderEquipGradeUp, other superior gear HighEquipGradeUp, and normal gear
		/// NormalEquipGradeUp.
		/// </summary>
		public void GearGradeUp()
		{
			bool isOpen 			= true;
			int 	availableNum	= 0;
			if(IsSuperGear)
			{
                if(IsHeroGaer)
				{
					isOpen 			= SystemOpenTable.IsAvailable(SystemOpenTable.Type.LeaderEquipGradeUp);
					availableNum 	= SystemOpenTable.GetAvailableLevel(SystemOpenTable.Type.LeaderEquipGradeUp);
				}
				else
				{
					isOpen			= SystemOpenTable.IsAvailable(SystemOpenTable.Type.HighEquipGradeUp);
					availableNum 	= SystemOpenTable.GetAvailableLevel(SystemOpenTable.Type.HighEquipGradeUp);
				}
			}
            else
			{
				isOpen			= SystemOpenTable.IsAvailable(SystemOpenTable.Type.NormalEquipGradeUp);
				availableNum 	= SystemOpenTable.GetAvailableLevel(SystemOpenTable.Type.NormalEquipGradeUp);
			}

			if(!isOpen)
			{
                References.Inst.sysMsgUI
                .Show(StringTable.Get("$$Team") +" "+availableNum.ToString()+" "+ StringTable.Get("$$TeamPossible"));
				return;
			}
			
			for(int i=0;i<mGearMaterials.Length;i++)
			{
				int count =
					References._GamerData.Inven.GetItemCount(mGearMaterials[i].mTableId);
				
				if(count < mGearMaterials[i].mCount)
				{	
					References.Inst.sysMsgUI.Show (StringTable.Get ("$$NoMaterial"));
					return;
				}
			}

			// Compares against tempGold, which GuardianInfoUI sets from current gold.
			if(!LobbySceneLogic.Inst.CheckGold(References._GamerData.tempGold, mUpgradeGold))
				return;

			// Both callbacks are registered before the dialog is shown, so either answer has a
			// handler.
			References.Inst.sysMsgUI.SetFuncYes(new Fensanix.Util.BaseDelegateParams(YesGradeUp));
			References.Inst.sysMsgUI.SetFuncNo(new Fensanix.Util.BaseDelegateParams(Cancel));
			References.Inst.sysMsgUI.Show (StringTable.Get ("$$SetGearGradeUp"), false);
		}

		/// <summary>
		/// Normal gear sends SlotGredeUp with its slot; superior gear sends HeroSlotGredeUp or
		/// SlotGredeUp by IsHeroGaer. Both superior paths share one response handler.
		/// </summary>
		public void YesGradeUp(params object[] _params)
		{
			if(!IsSuperGear)
			{	
				NetworkProcessor.Inst.Request(new Net.Request.Servant.SlotGredeUp(
				                              	mGuardian.tableID, mServantGear.GetSlotNum())
				,OnResponseEquipGradeUp);
			}
			else
			{
				if(IsHeroGaer)
				{
					NetworkProcessor.Inst.Request(new Net.Request.Servant.HeroSlotGredeUp(
				                              	mGuardian.tableID, mServantSuperGear.GetSlotNum())
				,OnResponseEquipSuperGradeUp);
				}
				else
				{
					NetworkProcessor.Inst.Request(new Net.Request.Servant.SlotGredeUp(
				                              	mGuardian.tableID, mServantSuperGear.GetSlotNum())
				,OnResponseEquipSuperGradeUp);
				}
			}
		}
		
		/// <summary>
		/// After an error the handler returns and the window stays as it was. Otherwise it applies
		/// server time, payment, new gear grades and item changes, in that order, before any UI is
		/// updated.
		/// </summary>
		private void OnResponseEquipGradeUp(ResultRequestServer _msg)
        {
            if (!Response.CheckErrorMsg(_msg.error, _msg.result))
                return;

            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
			References._GamerData.SetPayment(_msg);

            Dictionary<string,Torvaria.ServerDataScheme.Servant> guardians = 
            JsonMapper.ToObject<Dictionary<string,Torvaria.ServerDataScheme.Servant>>(_msg.data["guardians"].ToJson());
            References._GamerData.guardians.SetGuardianGearGrade(guardians);
			
			Dictionary<string,Torvaria.ServerDataScheme.NItem> items = 
            JsonMapper.ToObject<Dictionary<string,Torvaria.ServerDataScheme.NItem>>(_msg.data["items"].ToJson());
			References._GamerData.Inven.AddItem(items);
			
			mUpgradeEquipInfoUI.Show(mServantGear, mGuardian, mPerDesc);
			// At or above max_grade the window closes; below it, the materials for the next grade
			// are shown.
			if(mServantGear.grade >= GradeUpItemTableKey.max_grade)
				Hide();
			else
				SetGear();

			// Grade 1 plays the Gacha sound, and every other grade plays the victory sound.
			if(mServantGear.grade == 1)
				ReferencesSound.Inst.Play(GUIACType.Gacha);
			else
				ReferencesSound.Inst.Play(GUIACType.snd_Victory);

			LobbySceneLogic.Inst.UpdatePlayerInfo();
        }
		/// <summary>
		/// Same steps as the normal handler, but the result window gets the superior gear and no
		/// earlier stat lines.
		/// </summary>
		private void OnResponseEquipSuperGradeUp(ResultRequestServer _msg)
        {
            if (!Response.CheckErrorMsg(_msg.error, _msg.result))
                return;

            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
			References._GamerData.SetPayment(_msg);

            Dictionary<string,Torvaria.ServerDataScheme.Servant> guardians = 
            JsonMapper.ToObject<Dictionary<string,Torvaria.ServerDataScheme.Servant>>(_msg.data["guardians"].ToJson());
            References._GamerData.guardians.SetGuardianGearGrade(guardians);
			
			Dictionary<string,Torvaria.ServerDataScheme.NItem> items = 
            JsonMapper.ToObject<Dictionary<string,Torvaria.ServerDataScheme.NItem>>(_msg.data["items"].ToJson());
			References._GamerData.Inven.AddItem(items);
			
			mUpgradeEquipInfoUI.Show(mServantSuperGear, mGuardian);
			if(mServantSuperGear.grade >= GradeUpItemTableKey.max_grade)
				Hide();
			else
				SetGear();

			if(mServantSuperGear.grade == 1)
				ReferencesSound.Inst.Play(GUIACType.Gacha);
			else
				ReferencesSound.Inst.Play(GUIACType.snd_Victory);

			LobbySceneLogic.Inst.UpdatePlayerInfo();
        }

		
	}
}
