/*
 * Random shop event panel. Every frame it shows the gold shop and crystal shop timers from
 * _GamerData and enables the button when either shop can be used for free: crystal time has run
 * out, or gold time has run out with free uses left. SetNew reuses the same check without touching
 * the UI. The button closes the top menu and opens the gacha shop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Torvaria
{
	public class RandomShopEvent : BaseSceneUI
	{
		public UISprite mBtnSrptie;
		public UILabel mBtnLabel;
		public Collider mBtnCol;
		public UILabel mDesc;
		public UILabel mGachaLabel;
		public UILabel mGoldRemianTimeLabel;
		public UILabel mGoldTimeLabel;
		public UILabel mCashRemianTimeLabel;
		public UILabel mCashTimeLabel;
		public GameObject mEffect;
		public Transform mEffectTrans;
		GameObject mEffectObject = null;
		
		void Start()
		{
			SetLabel();
		}
		
		void SetLabel()
		{
			mDesc.text = StringTable.Get("$$RandomShopDesc");
			mGachaLabel.text = StringTable.Get("$$RandomShopDesc2");
			mBtnLabel.text = StringTable.Get("$$RandomShopBtn");
			
			mGoldRemianTimeLabel.text = StringTable.Get("$$GoldShopReminTime") + ":";			
			
			mCashRemianTimeLabel.text = StringTable.Get("$$CashShopRaminTime") + ":";
		}
		
		protected override void OnShow (object _param)
		{
			// 값이 안들어오는 이슈가 있어서 한 번 확인
			OnSetTimeEvent(References._GamerData.shopGoldTime, References._GamerData.shopGoldCount, References._GamerData.shopCashTime, References._GamerData.shopCashCount, true);
		}
		
		public override void Hide ()
		{
			if(mEffectObject != null)
			{
				GameObject.Destroy(mEffectObject);
			}
			mEffectObject = null;
			base.Hide ();
		}
		
		void OnEnable()
		{
			StartCoroutine("onTimer");
		}
		
		void OnDisable()
		{
			StopCoroutine("onTimer");
		}
		
		IEnumerator onTimer()
		{
			while (true)
			{
				yield return null;
				OnSetTimeEvent(References._GamerData.shopGoldTime, References._GamerData.shopGoldCount, References._GamerData.shopCashTime, References._GamerData.shopCashCount, true);
			}
		}
		
		public bool SetNew()
		{
			bool _IsNew = OnSetTimeEvent(References._GamerData.shopGoldTime, References._GamerData.shopGoldCount, References._GamerData.shopCashTime, References._GamerData.shopCashCount, false);
			return _IsNew;
		}
		
		/// <summary>
		/// Times are in seconds and counts are remaining free uses out of 5. The return value is
		/// true exactly when the button would be enabled.
		/// </summary>
		public bool OnSetTimeEvent(int nGoldTime, int nGoldCount, int nCrystalTime, int nCrystalCount, bool _IsBtn)
		{
			// 골드 타임 갱신
			if (nGoldCount == 0 || nGoldTime <= 0)
			{
				if (nGoldCount > 0)
				{
					mGoldTimeLabel.text = StringTable.Get("$$FreeShopTimeUp");
				}
				else
				{
					mGoldTimeLabel.text = "0/5";
				}
			}
			else
			{
				if (nGoldCount != 0)//파는 시간
				{
					//분으로바꿈
					int _sHour = (int)((nGoldTime) / 60 / 60);
					int _ssTime = (int)((nGoldTime) - (_sHour * 60 * 60));
					int _ssMinute = (int)(_ssTime / 60);
					_ssTime = (int)(_ssTime - (_ssMinute * 60));
					int _ssSecond = (int)(_ssTime);
					mGoldTimeLabel.text = _sHour.ToString() + ":" + _ssMinute.ToString() + ":" + _ssSecond.ToString() + " (" + nGoldCount.ToString() +"/5)";
				}
			}
			//Crystal 타임 갱신
			
			if (nCrystalCount > 0)
			{
				mCashTimeLabel.text = StringTable.Get("$$FreeShopTimeUp");
			}
			else
			{
				//분으로바꿈
				int _uHour = (int)((nCrystalTime) / 60 / 60);
				int _uTime = (int)((nCrystalTime) - (_uHour * 60 * 60));
				int _uMinute = (int)(_uTime / 60);
				_uTime = (int)(_uTime - (_uMinute * 60));
				int _uSecond = (int)(_uTime);
				mCashTimeLabel.text = _uHour.ToString() + ":" + _uMinute.ToString() + ":" + _uSecond.ToString();
			}
			
			
			bool _IsNew = false;
			
			if(_IsBtn)
			{
				// The button is greyed first and re-enabled below only when the condition holds,
				// so each frame ends in the right state.
				SetEable(false);
			}
			// Example: crystal time 0 enables the button. Gold time 0 with count 0 does not.
			if(nCrystalTime <= 0 || (nGoldTime <= 0 && nGoldCount > 0))
			{
				if(_IsBtn)
				{
					if(mEffectObject == null)
					{
						mEffectObject = GameObject.Instantiate(mEffect, mEffectTrans.position, new Quaternion()) as GameObject;
					}
					SetEable(true);
				}
				_IsNew = true;
			}
			return _IsNew;
		}
		
		void SetEable(bool _IsEnable)
		{
			mBtnCol.enabled = _IsEnable;
			
			if(_IsEnable)
			{
				mBtnSrptie.color = Color.white;
				mBtnLabel.color = Color.white;
			}
			else
			{
				mBtnSrptie.color = Color.gray;
				mBtnLabel.color = Color.gray;
			}
		}
		
		public void OnClickShowShop()
		{
			LobbySceneLogic.Inst.topMenuUpperObject.HideUI ();
			LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.Show (ShopMainUI.ShopType.eShopType_Gacha);
		}
	}
}
