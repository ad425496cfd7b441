/*
 * Shows one potion type in the guardian level-up panel and feeds its experience to the level-up
 * UI, either one potion per short tap or one per frame while held. Init reads the potion's
 * experience value and owned count from the item table and inventory. OnPressExpUp and
 * OnReleseExpUp set and clear a press flag that Update and the release handler act on. Each potion
 * that AddPotion accepts is counted, lowers the remaining-count label, spawns an effect under the
 * icon and plays a sound. DestoryEffect removes the spawned effects.
 */
using UnityEngine;
using System.Collections.Generic;
using Fensanix;
using Torvaria;
using Torvaria.Msg;
using Torvaria.Net;

namespace Torvaria
{
	public class PotionSlot : MonoBehaviour
	{
		//===============
		// Variable
		//===============
		public UISprite mIcon;
		public UISprite mSelect;
		public UILabel mCount;
		public UILabel mExp;
		public UILabel mExpLabel;
		public Collider mCollider;
		public GameObject mPotionEffect;
		/// <summary>
		/// Effect instances spawned under the icon, one per accepted potion. Init creates the list
		/// and DestoryEffect sets it to null, so Init must run again before another effect can be
		/// added.
		/// </summary>
		List<GameObject> mPotionEffectObjs;
		
		private Servant mGuardian;
		
		private int mPotionId = 0;
		private int mPotionCount = 0;
		private int mPotionExp = 0;
		private int mIndex = 0;
		/// <summary>
		/// Potions accepted by AddPotion since Init. The label shows mPotionCount minus this value:
		/// 5 owned and 2 used gives "x3".
		/// </summary>
		private int mTotalCount = 0;
		
		private bool IsPress = false;
		/// <summary>
		/// Seconds the slot has been held. It grows only while potions remain and is reset to zero
		/// on release.
		/// </summary>
		private float mPressTime;
		
		
		//===============
		// Update
		//===============
		void Update(){
			if(IsPress){
				// Once every owned potion is used, Update returns here, so the hold timer stops as
				// well.
				if (!StopExp())
					return;
				
				mPressTime += Time.deltaTime;
				// Holds of 0.5 seconds or less add nothing here. After that, one potion is offered
				// every frame until release, until the count runs out, or until AddPotion refuses.
				if (mPressTime <= 0.5f)
					return;
				
				if (LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianInfoUI.mGuardianLevelUpUI.AddPotion(mPotionId, mPotionExp))
				{
					mTotalCount++;
					mCount.text =  "x" + (mPotionCount - mTotalCount).ToString();
					SetPotionEffect();
					ReferencesSound.Inst.Play(GUIACType.snd_use_potion);
					
					
					Debug.Log( References._GamerData.Inven.IsClickUse );
				}
			}
		}
		
		
		//===============
		// Init
		//===============
		public void Init(Servant _Guardian, int _Index, int _ItemId)
		{
			// Resets the used count so a re-initialised slot starts again from the full inventory
			// count.
			mTotalCount = 0;
			mPotionEffectObjs = new List<GameObject>();
			
			mIndex = _Index;
			mGuardian = _Guardian;
			// The potion id is the base item id offset by the slot index: base 100 at index 2
			// reads item 102.
			mPotionId = _ItemId + _Index;
			
			ANewGDR.AData _ItemData = GameDataRepository.Inst.GetItemTableData(mPotionId);
			mPotionExp = _ItemData.GetValueInt(ItemTableKey.exp);
			
			mPotionCount = References._GamerData.Inven.GetItemCount(mPotionId);
			
			mCount.text =  "x" + mPotionCount.ToString();
			
			// With none owned, the collider is turned off and the icon is grayed; with one or
			// more, the icon is shown white.
			mCollider.enabled = mPotionCount > 0;
			if (mPotionCount > 0)
				mIcon.color = Color.white;
			else
				mIcon.color = Color.gray;
			
			mIcon.spriteName = _ItemData.GetValue(ItemTableKey.icon);
			
			mExp.text = mPotionExp.ToString();
		}
		
		private bool StopExp()
		{
			// Returns true while at least one owned potion is still unused, and false once the
			// used count reaches the owned count.
			if (mPotionCount <= mTotalCount)
				return false;
			
			return true;
		}
		
		public void OnPressExpUp()
		{
			IsPress = true;
		}
		
		
		
		public void SetPotionEffect()
		{
			GameObject lo_GameObj = Util.InstantiatePrefab(mPotionEffect, mIcon.transform);
			References.ChangeLayersRecursively(lo_GameObj.transform, "UIFX");
			
			mPotionEffectObjs.Add( lo_GameObj );
		}
		
		public void DestoryEffect()
		{
			if (mPotionEffectObjs != null)
			{
				for ( int i = 0; i < mPotionEffectObjs.Count; ++i)
				{
					if (mPotionEffectObjs[i] != null)
						GameObject.Destroy(mPotionEffectObjs[i]);
				}
				
				mPotionEffectObjs.Clear();
				mPotionEffectObjs = null;
			}
		}
		
		public void OnReleseExpUp()
		{
			IsPress = false;
			// The hold time is captured before the reset so that a short tap can be told apart
			// from a hold.
			float lo_PressTime = mPressTime;
			mPressTime = 0.0f;
			
			// Only a press shorter than 0.5 seconds adds a single potion here. A longer hold has
			// already added potions in Update, so its release adds nothing more.
			if (lo_PressTime < 0.5f)
			{
				if (!StopExp())
					return;
				
				if (LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianInfoUI.mGuardianLevelUpUI.AddPotion(mPotionId, mPotionExp))
				{
					mTotalCount++;
					mCount.text =  "x" + (mPotionCount - mTotalCount).ToString();
					SetPotionEffect();
					ReferencesSound.Inst.Play(GUIACType.snd_use_potion);
				}
			}
		}
	}
}
