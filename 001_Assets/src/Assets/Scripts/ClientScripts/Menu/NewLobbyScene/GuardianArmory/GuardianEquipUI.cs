/*
 * Shows a guardian's equipment slots and keeps one slot selected, switching a side panel between
 * the normal-gear and superior-gear detail views to match the selected slot's kind. Show stores
 * the guardian, opens the window, then SetData fills the slots and selects slot 0 with the normal
 * panel. The all-level-up button picks normal gears in slot order for as long as current gold
 * covers them, then sends one max-level-up request per picked gear. Each response updates local
 * data and the UI, then sends the next request. mMaxLevelGears, mIndexGear and mMaxLevelGearCount
 * carry that chain from one response to the next.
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
	/// 가디언 장비 창
	/// </summary>	
	public class GuardianEquipUI : BaseSceneUI 
	{
		/// <summary>
		/// Normal gears fill indices 0 to servantGear.Length-1, and superior gears start at index
		/// super_gear_postion-1, so the array must reach past both ranges.
		/// </summary>
		public EquipItemSlot[]		mGears;
		public NormalEquipInfoUI	mNormalEquipInfoUI;
		public SuperiorEquipInfoUI	mSuperiorEquipInfoUI;

		public GameObject			mAllLevelUpBtn;

		public UILabel				mTitle;


		private Servant				mGuardian;
		private int					mIndex;
		private EquipItemSlot		mSelectGear			= null;
		/// <summary>
		/// Running gold total of the gears picked by GetMaxLevelGear, reset on each call.
		/// </summary>
		private int					mMaxGold			= 0;

		/// <summary>
		/// Requests still to send in the level-up chain; mIndexGear points at the next gear in
		/// mMaxLevelGears.
		/// </summary>
		private int					mMaxLevelGearCount	= 0;
		private int					mIndexGear			= 0;
		private ServantGear[]		mMaxLevelGears;
		/// <summary>
		/// Counts gears that GetMaxLevelGear found already at max level before it stopped.
		/// </summary>
		private int					mMaxLevelCount		= 0;

		public void Start()
        {
            SetLabel();
        }

        public void Show (Servant _Guaridan, int _Index)
        {
			mGuardian		= _Guaridan;
			mIndex			= _Index;
			mSelectGear		= null;
			
			// Opens the window through the base overload; OnShow does nothing with the null
			// parameter.
			Show (null);
			SetData();
        }
        
		protected override void OnShow (object _param)
		{
			
		}
		
		private void SetData()
        {	
			SetGear();
			DestoryGear();
			mSuperiorEquipInfoUI.Hide();
			// Slot 0 starts selected with the normal panel, which assumes the guardian has at
			// least one normal gear.
			mNormalEquipInfoUI.Show(mGuardian.servantGear[0], mGuardian, mGears[0]);
			mSelectGear		= mGears[0];
			mGears[0].Select();

			mAllLevelUpBtn.SetActive(true);
        }		

		private void SetLabel()
		{
			mTitle.text		= StringTable.Get("$$Equipment");
		}
	
		public void SetGear()
		{	
			for(int i=0; i<mGuardian.servantGear.Length; i++)
			{
				mGears[i].Init(mGuardian.servantGear[i], mGuardian, i);
				// SetGear leaves every slot released, so callers must select again afterwards, as
				// the level-up response does with mSelectGear.Select().
				mGears[i].Release();
			}
			for(int i=0; i<mGuardian.servantSuperGear.Length; i++)
			{
				// Superior gear i goes to slot super_gear_postion+i-1, so the first one lands at
				// super_gear_postion-1 and the rest follow it.
				mGears[ServantSlotTableKey.super_gear_postion + i-1].Init(mGuardian.servantSuperGear[i], mGuardian, ServantSlotTableKey.super_gear_postion + i-1);
				mGears[ServantSlotTableKey.super_gear_postion + i-1].Release();
			}
		}
		
		private void DestoryGear()
		{	
			for(int i=0; i<mGuardian.servantGear.Length; i++)
			{
				mGears[i].DestoryEffect();
			}
		}

		public void RefreshNoramlEquip()
		{
			for(int i=0; i<mGuardian.servantGear.Length; i++)
			{
                mGears[i].Refresh();
			}
		}
		public void RefreshSuperiorEquip()
		{
			for(int i=0; i<mGuardian.servantSuperGear.Length; i++)
			{
                mGears[ServantSlotTableKey.super_gear_postion + i-1].Refresh();
			}
		}

		/// <summary>
		/// Needs mSelectGear to be set, which SetData does. Slots are compared by position, so
		/// clicking the current slot again changes nothing. The all-level-up button is shown only
		/// while a normal gear is selected.
		/// </summary>
		public void Refresh(EquipItemSlot _Gear)
		{
			// 이미 선택된 장비를 다시 선택한 경우는 막는다.
			if(_Gear.mPostion == mSelectGear.mPostion)
				return;

			// 용사선택 창 닫기
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.ChildUIHide();

			mSelectGear.Release();
			mSelectGear = _Gear;

			if(!mSelectGear.IsSuperGear)
			{
				mSuperiorEquipInfoUI.Hide();
				mAllLevelUpBtn.SetActive(true);
				mNormalEquipInfoUI.Show(_Gear.mServantGear, mGuardian, _Gear);
			}
			else
			{
				mNormalEquipInfoUI.Hide();
				mAllLevelUpBtn.SetActive(false);
				mSuperiorEquipInfoUI.Show(_Gear.mServantSuperGear, mGuardian, _Gear);
			}
		}

		/// <summary>
		/// Redraws the detail panel for the current selection without changing it, and does nothing
		/// before the first selection.
		/// </summary>
		public void RefreshSelect()
		{
			if(mSelectGear == null)
				return;
			
			if(!mSelectGear.IsSuperGear)
			{
				mSuperiorEquipInfoUI.Hide();
				mNormalEquipInfoUI.Show(mSelectGear.mServantGear, mGuardian, mSelectGear);
			}
			else
			{
				mNormalEquipInfoUI.Hide();
				mSuperiorEquipInfoUI.Show(mSelectGear.mServantSuperGear, mGuardian, mSelectGear);
			}
		}
		public void OnClickAllLevelUp()
		{
			// If the feature is still locked, the message gives the level at which it opens, and
			// no request is sent.
			bool isOpen 			= SystemOpenTable.IsAvailable(SystemOpenTable.Type.NormalEquipLevelUp);
			int 	availableNum	= 0;
			if(!isOpen)
			{
				availableNum	= SystemOpenTable.GetAvailableLevel(SystemOpenTable.Type.NormalEquipLevelUp);
                References.Inst.sysMsgUI
                .Show(StringTable.Get("$$Team") +" "+availableNum.ToString()+" "+ StringTable.Get("$$TeamPossible"));
				return;
			}

			mMaxLevelCount = 0;
			mMaxLevelGears = GetMaxLevelGear();

			mMaxLevelGearCount = mMaxLevelGears.Length;

			// An empty list means either every gear is already at max level (the count check
			// matches) or the first gear not at max level costs more than the gold on hand.
			if(mMaxLevelGearCount <= 0)
			{
				if(mMaxLevelCount == mGuardian.servantGear.Length)
					 References.Inst.sysMsgUI.Show(StringTable.Get("$$LimitBreakStone"));
				else
					References.Inst.sysMsgUI.Show(StringTable.Get("$$LimitBreakGold"));
				return;
			}

			mIndexGear = 0;
			// Only the first request is sent here; the response handler sends the rest.
			NetworkProcessor.Inst.Request(new Net.Request.Servant.SlotMaxLevelUp(
                                                  mGuardian.tableID, mMaxLevelGears[mIndexGear].GetSlotNum())
                                                                  , OnResponseEquipMaxLevelUp);
		}
		
		private void OnResponseEquipMaxLevelUp(ResultRequestServer _msg)
        {
            if (!Response.CheckErrorMsg(_msg.error, _msg.result))
                return;

            // If an error check fails, the handler returns early, which also ends the chain.
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
			References._GamerData.SetPayment(_msg);

            Dictionary<string,Torvaria.ServerDataScheme.Servant> guardians = 
            JsonMapper.ToObject<Dictionary<string,Torvaria.ServerDataScheme.Servant>>(_msg.data["guardians"].ToJson());
            References._GamerData.guardians.SetGuardianGearLevel(guardians);

			// Gear positions are 1-based, so position-1 gives the slot index.
			mGears[mMaxLevelGears[mIndexGear].position-1].Refresh();
			mGears[mMaxLevelGears[mIndexGear].position-1].SetGearEffect();

			// The detail panel is refreshed only when the gear just levelled is the one on
			// display.
			if(mSelectGear.mServantGear.position == mMaxLevelGears[mIndexGear].position)
				mNormalEquipInfoUI.RefreshMaxLevel();

			ReferencesSound.Inst.Play(GUIACType.snd_inventory_gold);
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.Refresh();
			LobbySceneLogic.Inst.UpdatePlayerInfo();
			// Re-inits all slots from the updated data, which releases them, hence the Select call
			// below.
			SetGear();
			mIndexGear++;
			mMaxLevelGearCount--;
			mSelectGear.Select();
			
			LobbySceneLogic.Inst.UpdatePlayerInfo();

			// Sends the next request while picked gears remain. Example: with 3 gears picked,
			// requests go for indices 0, 1 and 2, and the count reaches 0 after the third
			// response.
			if(mMaxLevelGearCount > 0)
				NetworkProcessor.Inst.Request(new Net.Request.Servant.SlotMaxLevelUp(mGuardian.tableID, 
                mMaxLevelGears[mIndexGear].GetSlotNum()), OnResponseEquipMaxLevelUp);
            }
		
		/// <summary>
		/// Walks the normal gears in order, skipping and counting those at max level, and adds each
		/// cost to a running total. It stops at the first gear that would push the total past
		/// current gold. Example: gold 100 and costs 40, 50, 30 give totals 40 and 90; 120 is over,
		/// so 30 is subtracted back and two gears are returned.
		/// </summary>
		private ServantGear[] GetMaxLevelGear()
		{
			List<ServantGear> gears = new List<ServantGear>();
			mMaxGold = 0;

			for(int i = 0; i < mGuardian.servantGear.Length; ++i)
			{
				if(mGuardian.servantGear[i].IsMaxLevel())
				{
					mMaxLevelCount++;
					continue;
				}
				mMaxGold += mGuardian.servantGear[i].MaxLevelUpGold();
				if(References._GamerData.mGold.mValue < mMaxGold)
				{
					mMaxGold -= mGuardian.servantGear[i].MaxLevelUpGold();
					break;
				}
				gears.Add(mGuardian.servantGear[i]);
			}
			return gears.ToArray();
		}
		public void SetGearRefresh()
		{
			SetGear();
		}



		public override void Hide ()
		{
			base.Hide ();
		}
	}
}
