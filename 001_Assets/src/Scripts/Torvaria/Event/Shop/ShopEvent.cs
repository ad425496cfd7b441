/*
 * Plays the reveal shown after a shop gacha draw and offers a repeat draw. ShowOne or ShowTen set
 * up the price button for a page type and spawn a box effect. The page types are 1 and 3 for
 * single gold or crystal, 2 and 4 for ten gold or crystal, and 5 for a single ticket, the same
 * values as ShopGachaSlot.eGachaType. Each then activates the object and starts a coroutine that
 * waits and reveals the result. A soul card hands off to a servant card display, and in a ten-draw
 * the reveal pauses there until StartShowTenCard resumes it. When a reveal ends, the tweens
 * replay, eventOnCheckChance fires, and Hide or Close later destroy the tracked effects.
 */
using UnityEngine;
using Fensanix; using static Fensanix.Util;
using System.Collections;
using System.Collections.Generic;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	public class ShopEvent : MonoBehaviour
	{
		#region public variable
		/// <summary>
		/// Optional callback raised after a non-soul-card reveal finishes and the tweens restart;
		/// it may be null.
		/// </summary>
		public BaseDelegate eventOnCheckChance; 
		#endregion 
		
		#region public member Control
		public ShopEffectUI mShopEffectUI = null;
		public GameObject mShopBoxEffect = null;
		public GameObject mCrystalBoxEffect = null;

		public ShopSevantCard mShopSevantCard = null;
		public GameObject mCardEffect = null;

		public GameObject mTicketBtn = null;
		public GameObject mPriceBtn = null;
		
		public UISprite mTypeBtnImg = null;
		public UILabel mTypeBtnLabel = null;
		public UILabel mCountBtnLabel = null;

		public UILabel mConfimBtnLabel = null;
		
		#endregion 
		
		
		#region private member variable
		/// <summary>
		/// Cost checked by OneMoreTime; ShowOne stores the single price here and ShowTen stores the
		/// full ten-draw total, so no multiplication is needed later.
		/// </summary>
		private int oneGoldChance = 10000;
		private int oneCrystalChance = 288;

		private readonly string strGoldBtnSpriteName = "IconGold";
		private readonly string strCrystalBtnSpriteName= "IconCryolite";
		
		/// <summary>
		/// Set by ShowOne/ShowTen; OneMoreTime treats 1 and 2 as gold and every other value as
		/// crystal.
		/// </summary>
		private int mPageType = 0;
		/// <summary>
		/// 1 after ShowOne and 10 after ShowTen; OneMoreTime sends a ten-draw request when it is 10
		/// or more.
		/// </summary>
		private int mReTrySlotCnt = 0;
		/// <summary>
		/// Ten-draw slots not yet animated: it starts at the item count and each TenCardAniActive
		/// lowers it by one, which lets ShowTenCard find where to resume.
		/// </summary>
		private int mAniRemain = 0;
		
		private GameObject mShopBox = null;
		private GameObject mGachCard = null;
		/// <summary>
		/// Kept so StartShowTenCard can resume the current ten-draw without being passed the items
		/// again.
		/// </summary>
		private ShopGachaUI.GachaItem[] mGachaItems = null;
		private bool IsTuto = false;

	    /// <summary>
	    /// Objects that Close destroys; ShowOne, ShowTen and the reveal coroutines add to them.
	    /// </summary>
	    List<GameObject> mDestoryBox = new List<GameObject>();
		List<GameObject> mDestoryCard = new List<GameObject>();  
		#endregion
	
		
		 
		
		/// <summary>
		/// Registers Hide as the top menu's close callback and hides its back button; Hide turns
		/// the button back on.
		/// </summary>
		void OnEnable(){
			LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);
			LobbySceneLogic.Inst.topMenuUpperObject.SetActiveBackBtn(false);
			
			References.SetUIHide(References.UIBack.ShopEvent, null);
		}
		
		public void ShowOne( ShopGachaUI.GachaItem Item,  int _Price, int _Type, bool _IsTuto )
		{	
			// Both buttons go off first so only the one for _Type is shown; type 5 shows the
			// ticket button and leaves the price label as it was.
			mTicketBtn.SetActive(false);
			mPriceBtn.SetActive(false);
			
			if(_Type==1)
			{
				mTypeBtnImg.spriteName = strGoldBtnSpriteName;
				mTypeBtnLabel.text = _Price.ToString();
				oneGoldChance = _Price;
				
				mShopBox = Util.InstantiatePrefab(mCrystalBoxEffect, this.transform);
				mDestoryBox.Add(mShopBox);
				
				mPriceBtn.SetActive(true);
			}
			else if(_Type == 3)
			{
				mTypeBtnImg.spriteName = strCrystalBtnSpriteName;
				mTypeBtnLabel.text = _Price.ToString();
				oneCrystalChance = _Price;
				
				mShopBox = Util.InstantiatePrefab(mShopBoxEffect, this.transform);
				mDestoryBox.Add(mShopBox);
				
				mPriceBtn.SetActive(true);
			}
			else if(_Type == 5)
			{
				mTicketBtn.SetActive(true);
				
				mTypeBtnImg.spriteName = strCrystalBtnSpriteName;
				
				mShopBox = Util.InstantiatePrefab(mShopBoxEffect, this.transform);
				mDestoryBox.Add(mShopBox);
			}
			
			mCountBtnLabel.text = StringTable.Get("$$OcenCount");
			mConfimBtnLabel.text = StringTable.Get("$$Confirm");
			mReTrySlotCnt = 1;
			// Falls back to the shop upper object's effect UI when none is assigned; both reveal
			// coroutines dereference it.
			if(mShopEffectUI == null)
				mShopEffectUI = LobbySceneLogic.Inst.shopUpperObject.mShopEffectUI;
			
			mPageType = _Type;
			// Activation must precede StartCoroutine, since Unity cannot start a coroutine on an
			// inactive object.
			this.gameObject.SetActive(true);

			IsTuto = _IsTuto;
			
			StartCoroutine(ShowOneCard(Item));
		}

		/// <summary>
		/// Waits one second, then reveals. A soul card spawns mCardEffect and shows a servant card
		/// (this object's own in the tutorial, otherwise the shop's shared one) without raising
		/// eventOnCheckChance; any other item restarts tweens, creates the single-result effect and
		/// raises the callback.
		/// </summary>
		IEnumerator ShowOneCard(ShopGachaUI.GachaItem Item)
		{
			yield return new WaitForSeconds(1f);
			
			AData td = GameDataRepository.Inst.GetItemTableData(Item.nTableID);
			
			if(Item.nType == ItemTable.ItemType.SoulCard)
			{
				Util.InstantiatePrefab(mCardEffect, this.transform);
				if(IsTuto)
				{
					mShopSevantCard.SetType(0, Item.nCount, null, ShopGachaSlot.GachCountType.One);
					mShopSevantCard.Show( Item.nTableID );
				}
				else
				{
					LobbySceneLogic.Inst.shopUpperObject.mShopServantCard.SetType(0, Item.nCount, null, ShopGachaSlot.GachCountType.One);
					LobbySceneLogic.Inst.shopUpperObject.mShopServantCard.Show( Item.nTableID );
				}
			}
			else
			{	
				ResetAni();
				
				mGachCard = mShopEffectUI.CreateGachOneEffect(Item.nTableID, Item.nCount);
				mDestoryCard.Add(mGachCard);
				if(eventOnCheckChance != null)
				{
					eventOnCheckChance() ;
				}
				
			}
		}
		/// <summary>
		/// Tutorial variant with no delay that calls TutoShow; an item that is not a soul card
		/// produces nothing.
		/// </summary>
		public void ShowTutoOneCard(ShopGachaUI.GachaItem Item)
		{
			AData td = GameDataRepository.Inst.GetItemTableData(Item.nTableID);
			
			if(Item.nType == ItemTable.ItemType.SoulCard)
			{
				Util.InstantiatePrefab(mCardEffect, this.transform);
				mShopSevantCard.SetType(0, Item.nCount, null, ShopGachaSlot.GachCountType.One);
				mShopSevantCard.TutoShow( Item.nTableID );
			
			}
		}
		
		
		
		/// <summary>
		/// The label and stored cost are the per-draw _Price times the item count, e.g. 288 with
		/// ten items gives 2880. The price button is always shown here, and types other than 2 and
		/// 4 spawn no box.
		/// </summary>
		public void ShowTen(ShopGachaUI.GachaItem[] GachItems, int _Price, int _Type, bool _IsTuto)
		{
			mTicketBtn.SetActive(false);
			mPriceBtn.SetActive(true);
			
			if(_Type==2)
			{
				mTypeBtnImg.spriteName = strGoldBtnSpriteName;
				mTypeBtnLabel.text = (_Price * GachItems.Length).ToString();
				oneGoldChance = (_Price * GachItems.Length);
				
				mShopBox = Util.InstantiatePrefab(mCrystalBoxEffect, this.transform);
				mDestoryBox.Add(mShopBox);
			}
			else if(_Type == 4)
			{
				mTypeBtnImg.spriteName = strCrystalBtnSpriteName;
				mTypeBtnLabel.text = (_Price * GachItems.Length).ToString();
				oneCrystalChance = (_Price * GachItems.Length);
				
				mShopBox = Util.InstantiatePrefab(mShopBoxEffect, this.transform);
				mDestoryBox.Add(mShopBox);
			}

			mCountBtnLabel.text = StringTable.Get("$$TenCount");
			mConfimBtnLabel.text = StringTable.Get("$$Confirm");
			mPageType = _Type;
			mReTrySlotCnt = 10;
			IsTuto = _IsTuto;

			if(mShopEffectUI == null)
				mShopEffectUI = LobbySceneLogic.Inst.shopUpperObject.mShopEffectUI;
			this.gameObject.SetActive(true);
			
			// Must be set before the coroutine starts, because ShowTenCard reads them for its loop
			// bounds.
			mGachaItems = GachItems;
			mAniRemain = GachItems.Length;
			StartCoroutine(ShowTenCard(GachItems, false));
		}
		
		public void StartShowTenCard( bool _IsCard )
		{
			StartCoroutine(ShowTenCard(mGachaItems, _IsCard));
		}
		
		/// <summary>
		/// With _IsCard false this is the first pass: it waits one second and builds the ten-result
		/// effect into mGachCard. With _IsCard true it resumes and reuses mGachCard. Slots animate
		/// in order; a soul card ends the pass by starting ShowServantCard, and
		/// StartShowTenCard(true) later continues from that slot.
		/// </summary>
		IEnumerator ShowTenCard(ShopGachaUI.GachaItem[] _GachItems, bool _IsCard )
		{
			bool IsCard = _IsCard;
			if(_IsCard==false)
			{
				if(_GachItems[0].nType == ItemTable.ItemType.SoulCard)
				{
					yield return new WaitForSeconds(1f);
				}
				else
				{
					yield return new WaitForSeconds(1f);
				}
				int[] TableIDs = new int[_GachItems.Length] ;
				int[] Counts= new int[_GachItems.Length] ;
				for(int i = 0; i < _GachItems.Length ; i++)
				{
					TableIDs[i]  = _GachItems[i].nTableID  ;
					Counts[i]  = _GachItems[i].nCount ;
				}
				
				mGachCard = mShopEffectUI.CreateGachTenEffect(_GachItems);
				mDestoryCard.Add(mGachCard);
			}
			
			 
			ServantUpgadeEffectUI EffectUI = mGachCard.GetComponent<ServantUpgadeEffectUI>();
			GameObject Go = null;
			
			// Resume index from slots already animated: ten items start mAniRemain at 10, so the
			// first pass starts at 0. If slots 0–2 animate before a soul card at 3, mAniRemain is
			// 7 and the resume starts at |7 - 10| = 3.
			int StartNum = Mathf.Abs(mAniRemain - 10);
			for(int i = StartNum ; i < mGachaItems.Length ; i++)
			{
				if(!IsCard && (_GachItems[i].nType == ItemTable.ItemType.SoulCard) )
				{
					StartCoroutine( ShowServantCard( _GachItems[i].nTableID, i, _GachItems[i].nCount, ShopGachaSlot.GachCountType.Ten ) );
					yield break;
				}
				
				Go = EffectUI.mGachTenAnis[i];
				// IsCard skips the soul-card check only for the first slot of a resumed pass,
				// whose servant card was just shown; later soul cards stop the loop again.
				IsCard = false;
				// Waiting on each slot's coroutine makes the slots appear one by one, about 0.1
				// seconds apart.
				yield return StartCoroutine( TenCardAniActive(Go, i, EffectUI));
			}
			ResetAni();
			
				if(eventOnCheckChance != null)
				{
					eventOnCheckChance() ;
				}
		}
		
		
		/// <summary>
		/// Waits 0.1 seconds, activates the slot and starts its SetCollier with the card effect and
		/// coin sound, using 0.3 for slots 0–4 and 0.25 from slot 5. A null slot returns before
		/// mAniRemain is lowered.
		/// </summary>
		IEnumerator TenCardAniActive(GameObject _Go, int _Num, ServantUpgadeEffectUI _EffectUI)
		{
			yield return new WaitForSeconds(0.1f);
			if(_Go == null)
				yield break;
			
			_Go.SetActive(true);
			
			ShopItemSlot Gach = _EffectUI.mGachTen[_Num];
			
			if(_Num < 5)
			{
				StartCoroutine( Gach.SetCollier(0.3f, _EffectUI.mGachCardEffect, ReferencesSound.Inst.Get( GUIACType.CoinGet ) ) );
			}
			else
			{
				StartCoroutine( Gach.SetCollier(0.25f, _EffectUI.mGachCardEffect, ReferencesSound.Inst.Get( GUIACType.CoinGet ) ) );
			}
			
			mAniRemain --;
		}
		
		/// <summary>
		/// Slot 0 waits 0.1 seconds and later slots 0.5. Outside the tutorial the item description
		/// UI is hidden before the shared servant card is shown.
		/// </summary>
		IEnumerator ShowServantCard(int _TableID, int _Num, int _StoneCount, ShopGachaSlot.GachCountType _Type)
		{
			if(_Num!=0)
				yield return new WaitForSeconds(0.5f);
			else
				yield return new WaitForSeconds(0.1f);
			
			Util.InstantiatePrefab(mCardEffect, this.transform);

			if(IsTuto)
			{
				mShopSevantCard.SetType(_Num, _StoneCount, null, _Type);
				mShopSevantCard.Show(_TableID);
			}
			else
			{
				References2D.Inst.refInGameUI.itemDescUI.Hide();
				LobbySceneLogic.Inst.shopUpperObject.mShopServantCard.SetType(_Num, _StoneCount, null, _Type);
				LobbySceneLogic.Inst.shopUpperObject.mShopServantCard.Show(_TableID);
			}
			
		}

		
		/// <summary>
		/// Write-only access that replaces the effect object a resumed ShowTenCard takes its slot
		/// animations from.
		/// </summary>
		public   GameObject GachCard {	set {	mGachCard = value;}}

		
		/// <summary>
		/// Stops pending reveal coroutines, destroys the first entry of each tracked list, clears
		/// both lists, then disables and rewinds every TweenAlpha so ResetAni can replay them.
		/// </summary>
		public void Close()  
		{  
			StopAllCoroutines();
			if (mDestoryBox.Count > 0)
			{
				Destroy(mDestoryBox[0]);
			}

			if (mDestoryCard.Count > 0)
			{
				Destroy(mDestoryCard[0]);
			} 
			mDestoryBox.Clear();
			mDestoryCard.Clear();

			TweenAlpha[] Btns = this.gameObject.GetComponentsInChildren<TweenAlpha>();
			foreach (TweenAlpha Btn in Btns)
			{
				Btn.enabled = false;
				Btn.ResetToBeginning();
			}
		}
		
		/// <summary>
		/// Restores the back button and UI state, closes, then deactivates the object.
		/// </summary>
		public void Hide()
		{  
			LobbySceneLogic.Inst.topMenuUpperObject.SetActiveBackBtn(true);
			References.SetUIStatue();

			Close() ;
			this.gameObject.SetActive(false); 
		}
		
		public void OnClickOk()
		{
			LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
		}
		
		/// <summary>
		/// Repeats the last draw: it returns early if the shop main UI is gone or the currency
		/// check fails, then sends the one- or ten-draw gold or crystal request with the gacha UI's
		/// response handler.
		/// </summary>
		public void OneMoreTime()
		{
            if(LobbySceneLogic.Inst.shopUpperObject.mShopMainUI == null)
                return;
            
			if(mPageType == 1 || mPageType == 2)
			{
				if (false == LobbySceneLogic.Inst.CheckGoldNoUI(oneGoldChance))
					return;
			}
			else
			{
				if (false == LobbySceneLogic.Inst.CheckCrystal(oneCrystalChance))
					return;
			}
			
			if(mPageType == 1 || mPageType == 2)
			{
				if(mReTrySlotCnt >= 10)
				{
					NetworkProcessor.Inst.Request(new Net.Request.Box.GoldTen(), LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.mShopGachaUI.OnGachaGoldResponse);
				}
				else
				{
                    NetworkProcessor.Inst.Request(new Net.Request.Box.GoldOne(), LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.mShopGachaUI.OnGachaGoldResponse);
				}
			}
			else
			{
				if(mReTrySlotCnt >= 10)
				{
					NetworkProcessor.Inst.Request(new Net.Request.Box.JewelTen(), LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.mShopGachaUI.OnGachaCrystalResponse);
				}
				else
				{
					NetworkProcessor.Inst.Request(new Net.Request.Box.JewelOne(), LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.mShopGachaUI.OnGachaCrystalResponse);
				}
			}
			
		}


		/// <summary>
		/// Enables, rewinds and plays forward every TweenAlpha under this object, undoing the state
		/// Close leaves.
		/// </summary>
		public void ResetAni()
		{
			TweenAlpha[] Btns = this.gameObject.GetComponentsInChildren<TweenAlpha>();
			foreach (TweenAlpha Btn in Btns)
			{
				Btn.enabled = true;
				Btn.ResetToBeginning();
				Btn.PlayForward();
			}
		}
	}
}
