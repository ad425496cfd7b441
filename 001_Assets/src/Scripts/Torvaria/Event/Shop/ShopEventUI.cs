/*
 * Lists the items won by a draw as slots in a UIGrid, styled for gold or crystal, and lets the
 * player draw again. Callers add slots with SetStartEventOne or SetStartEventTen, which set
 * ReTrySlotCnt, and then call ShowSetType, whose price label is multiplied by that count.
 * OneMoreTime checks the total cost, removes the slots and sends the matching request; disabling
 * the panel also removes them.
 */
using UnityEngine;
using static Fensanix.Util;
using System.Collections.Generic;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	public class ShopEventUI : MonoBehaviour
	{
		#region public member Control
		public UISprite _LightImg;
		public UISprite _TypeImg;
		public UISprite _TypeOpenImg;
		
		public UISprite _TypeBtnImg;
		public UILabel _TypeBtnLabel;
		
		public UIGrid _ItemSlotList;
		public GameObject _ItemSlotPref = null;
		#endregion
		
		
		#region private member variable
		/// <summary>
		/// -1 until ShowSetType runs; OneMoreTime treats 1 and 2 as gold and any other value, this
		/// default included, as crystal.
		/// </summary>
		private int nPageType = -1;
		/// <summary>
		/// Number of slots in the last result; it scales the shown and checked price and selects
		/// the ten-draw request at 10 or more.
		/// </summary>
		private int ReTrySlotCnt = 1;

		/// <summary>
		/// Per-draw prices stored by ShowSetType; OneMoreTime multiplies them by ReTrySlotCnt.
		/// </summary>
		private int oneGoldChance = 10000;
		private int oneCrystalChance = 288;

		private readonly string strGoldSpriteName = "chest01";
		private readonly string strGoldOpenSpriteName = "chest01_open";
		private readonly string strGoldBtnSpriteName = "icon_gold";
		
		private readonly string strCrystalSpriteName = "chest02";
		private readonly string strCrystalOpenSpriteName = "chest02_open";
		private readonly string strCrystalBtnSpriteName = "icon_crystal";

		#endregion
		
		
		/// <summary>
		/// Restarts every alpha, position and scale tween each time the panel is shown.
		/// </summary>
		public void OnEnable()
		{
			ResetAni();
		}

		/// <summary>
		/// Destroys the result slots when the panel hides so the next result starts with an empty
		/// grid.
		/// </summary>
		public void OnDisable()
		{
			List<Transform> Childs = _ItemSlotList.GetChildList();
			foreach(Transform Child in Childs)
			{
				Destroy(Child.gameObject);
			}
		}

		public void ResetAni()
		{
			TweenAlpha[] Btns = this.gameObject.GetComponentsInChildren<TweenAlpha>();
			
			foreach (TweenAlpha Btn in Btns)
			{
				Btn.ResetToBeginning();
				Btn.PlayForward();
			}
			
			TweenPosition[] Btns2 = this.gameObject.GetComponentsInChildren<TweenPosition>();
			
			foreach (TweenPosition Btn2 in Btns2)
			{
				Btn2.ResetToBeginning();
				Btn2.PlayForward();
			}
			
			TweenScale[] Btns3 = this.gameObject.GetComponentsInChildren<TweenScale>();
			
			foreach (TweenScale Btn3 in Btns3)
			{
				Btn3.ResetToBeginning();
				Btn3.PlayForward();
			}
		}
		
		public void SetStartEventOne(int ItemIndex, int Count)
		{
			// The slot is parented under the grid with the grid's local scale, and repositionNow
			// makes the grid lay out its children again.
			GameObject newSlot = Instantiate(_ItemSlotPref) as GameObject;
			newSlot.transform.parent = _ItemSlotList.gameObject.transform;
			newSlot.transform.localScale = _ItemSlotList.gameObject.transform.localScale;
			
			ShopItemSlot newSlotT = newSlot.GetComponent<ShopItemSlot>();
			newSlotT.InitData(ItemIndex, Count,  false);
			ReTrySlotCnt = 1;
			
			_ItemSlotList.repositionNow = true;
		}
		
		/// <summary>
		/// The arrays are read pairwise, so Count must be at least as long as ItemIndexs;
		/// ReTrySlotCnt becomes the slot count.
		/// </summary>
		public void SetStartEventTen(int[] ItemIndexs, int[] Count)
		{
			for(int i=0; i<ItemIndexs.Length; i++)
			{
				GameObject newSlot = Instantiate(_ItemSlotPref) as GameObject;
				newSlot.transform.parent = _ItemSlotList.gameObject.transform;
				newSlot.transform.localScale = _ItemSlotList.gameObject.transform.localScale;
				
				ShopItemSlot newSlotT = newSlot.GetComponent<ShopItemSlot>();
				newSlotT.InitData(ItemIndexs[i], Count[i],  false);
			}
			ReTrySlotCnt = ItemIndexs.Length;
			
			_ItemSlotList.repositionNow = true;
		}
		
		/// <summary>
		/// Call after SetStartEvent*: the label shows Price times ReTrySlotCnt, e.g. 288 with ten
		/// slots shows 2880, while only the per-draw Price is stored. Light colors are 0–255
		/// components divided by 255, with alpha 73/255 in both styles.
		/// </summary>
		public void ShowSetType(int nType, int Price)
		{
			if(nType==1 || nType == 2)
			{
				_LightImg.color = new Color(255/255f, 204/255f, 38/255f, 73/255f);	
				_TypeImg.spriteName = strGoldSpriteName;
				_TypeOpenImg.spriteName = strGoldOpenSpriteName;
				_TypeBtnImg.spriteName = strGoldBtnSpriteName;
				
				_TypeBtnLabel.text = (Price*(ReTrySlotCnt)).ToString();
				oneGoldChance = Price;
			}
			else
			{
				_LightImg.color = new Color(255/255f, 137/255f, 221/255f, 73/255f);	
				_TypeImg.spriteName = strCrystalSpriteName;
				_TypeOpenImg.spriteName = strCrystalOpenSpriteName;
				_TypeBtnImg.spriteName = strCrystalBtnSpriteName;
				
				_TypeBtnLabel.text = (Price*(ReTrySlotCnt)).ToString();
				oneCrystalChance = Price;
			}
			
			nPageType = nType;
			this.gameObject.SetActive(true);
		}
		
		public void OneMoreTime()
		{
			Debug.Log("onemoretime");
			if(LobbySceneLogic.Inst.shopUpperObject.mShopMainUI == null)
				return;
			
			if(nPageType == 1 || nPageType == 2)
			{
				if (false == LobbySceneLogic.Inst.CheckGoldNoUI(oneGoldChance*(ReTrySlotCnt)))
					return;
			}
			else
			{
				if (false == LobbySceneLogic.Inst.CheckCrystal(oneCrystalChance*(ReTrySlotCnt)))
					return;
			}
			
			// Slots are removed only after the cost check passes, so a failed check leaves the
			// result visible.
			List<Transform> Childs = _ItemSlotList.GetChildList();
			foreach(Transform Child in Childs)
			{
				Destroy(Child.gameObject);
			}
			
			if(nPageType == 1 || nPageType == 2)
			{
				if(ReTrySlotCnt >= 10)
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
				if(ReTrySlotCnt >= 10)
				{
					NetworkProcessor.Inst.Request(new Net.Request.Box.JewelTen(), LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.mShopGachaUI.OnGachaCrystalResponse);
				}
				else
				{
					NetworkProcessor.Inst.Request(new Net.Request.Box.JewelOne(), LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.mShopGachaUI.OnGachaCrystalResponse);
				}
			}
			
		}
		
		public void Ok()
		{
			this.gameObject.SetActive(false);
		}
	}
}
