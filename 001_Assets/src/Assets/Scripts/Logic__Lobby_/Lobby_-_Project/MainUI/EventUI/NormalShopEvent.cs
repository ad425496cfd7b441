/*
 * Normal shop event panel. Every frame while active, it shows the remaining shop refresh time from
 * shopRandomTime and makes sure the effect exists. The button closes the top menu and opens the
 * shop in normal mode.
 */
using UnityEngine;
using System.Collections;

namespace Torvaria
{
	public class NormalShopEvent : BaseSceneUI
	{
		public GameObject mNewObj;
		public UISprite mBtnSrptie;
		public UILabel mBtnLabel;
		public Collider mBtnCol;
		public UILabel mDesc;
		public UILabel mDesc2;
		public UILabel mRemianTimeLabel;
		public UILabel mTimeLabel;
		public GameObject mEffect;
		public Transform mEffectTrans;
		/// <summary>
		/// Destroyed only in Hide; otherwise OnSetTimeEvent keeps it alive.
		/// </summary>
		GameObject mEffectObject = null;
		
		void Start()
		{
			SetLabel();
		}

		void SetLabel()
		{
			mBtnLabel.text = StringTable.Get("$$PastEnter");
			mDesc.text = StringTable.Get("$$NormalShopDesc");
			mDesc2.text = StringTable.Get("$$NormalShopIcon");
			mRemianTimeLabel.text = StringTable.Get("$$ShopRefreshText") + " : ";
		}
		
		protected override void OnShow (object _param)
		{
			// 값이 안들어오는 이슈가 있어서 한 번 확인
			OnSetTimeEvent(References._GamerData.shopRandomTime);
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
				// Reads shopRandomTime fresh each frame, so the label tracks changes made
				// elsewhere.
				OnSetTimeEvent(References._GamerData.shopRandomTime);
			}
		}
		
		/// <summary>
		/// Formats the seconds through References.GetTime and spawns the effect only when none
		/// exists. Because onTimer calls this every frame, the effect reappears right after Hide if
		/// the object is still active.
		/// </summary>
		public void OnSetTimeEvent(int _Time)
		{
			mTimeLabel.text = References.GetTime(_Time);
			if(mEffectObject == null)
			{
				mEffectObject = Fensanix.Util.InstantiatePrefab(mEffect, mEffectTrans);
			}
		}

		public void OnClickShowShop()
		{
			LobbySceneLogic.Inst.topMenuUpperObject.HideUI ();
			LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.Show (ShopMainUI.ShopType.eShopType_Normal);
		}
	}
}
