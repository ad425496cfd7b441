/*
 * Lists the crystal packages as ShopCrystalSlot objects in a grid, one per coin shop table entry.
 * A coroutine refreshes every slot's event badges once per second. Showing the panel, an info
 * response or Refresh all rebuild the list through SetPenal, which sets the labels, creates the
 * slots and starts that timer. Purchase results arrive as AddCash responses, which update player
 * and VIP state and log the crystal gain.
 */
using Fensanix;
using static Fensanix.ANewGDR;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Torvaria.Msg;
using Torvaria.Net;
using Torvaria.Net.Request;
using Torvaria.Net.Request.Cheat;

namespace Torvaria
{
	public class ShopCrystalUI : BaseSceneUI
	{
		public ShopCrystalPassword mShopCrystalPassword;

		public UIGrid mShopGrid;

		public UIScrollView mShopView;

		public GameObject mCrystalPrefab;

		public UILabel mShopDesc;

		public UILabel mShopTitle;

		public GameObject mEffect;

		public Transform mEffectTrans;

		private List<ShopCrystalSlot> mSlots = new List<ShopCrystalSlot>();

		private GameObject mEffectObject;

		private Coroutine mTimer;

		/// <summary>
		/// Gets the current Android activity from Unity's UnityPlayer class and passes it to the
		/// purchase plugin.
		/// </summary>
		private void InitPurchasePlugin(){
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidPlugin.getInstance().initActivity(jo);
		}

		public void SetLabel()
		{
			this.mShopDesc.text = StringTable.Get("$$CrystalShopDesc");
			this.mShopTitle.text = StringTable.Get("$$RewardCash") + " " + StringTable.Get("$$MenuShop");
		}

		protected override void OnShow(object _param)
		{
			LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, new TopMenuUpperObject.OnHide(this.Hide));
			this.SetPenal();
		}

		private void OnResponseInfo(ResultRequestServer _msg)
		{
			if (!Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				return;
			}
			// Event info is stored before SetPenal so the new slots read the current bonus and
			// double-event state.
			References._GamerData.mEventInfo.SetEvent(_msg);
			LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, new TopMenuUpperObject.OnHide(this.Hide));
			this.SetPenal();
		}

		public void Refresh()
		{
			// The old timer is stopped first so that a rebuild does not leave two coroutines
			// refreshing the slots.
			if (this.mTimer != null)
			{
				base.StopCoroutine(this.mTimer);
			}
			// Old slots are removed before SetPenal adds a fresh set; otherwise the grid would
			// hold both sets.
			this.RemoveChildAll();
			this.SetPenal();
		}

		private void SetPenal()
		{
			this.SetLabel();
			this.SetShop();
			// The handle is kept so that Refresh can stop this coroutine later.
			this.mTimer = base.StartCoroutine(this.onTimer());
		}

		public void AddCrystalShopSlot(AData _Td)
		{
			GameObject gameObject = Util.InstantiatePrefab(this.mCrystalPrefab, this.mShopGrid.transform);
			gameObject.SetActive(true);
			ShopCrystalSlot component = gameObject.GetComponent<ShopCrystalSlot>();
			component.Init(_Td);
			this.mSlots.Add(component);
		}

		public void SetShop()
		{
			Hashtable coinShopTableData = GameDataRepository.Inst.GetCoinShopTableData();
			AHandle coinShopTableHandle = GameDataRepository.Inst.GetCoinShopTableHandle();
			// Adds one slot per Hashtable entry, in the table's enumeration order. The grid layout
			// is applied once, after all slots exist.
			foreach (DictionaryEntry dictionaryEntry in coinShopTableData)
			{
				AData td = Inst.GetData(coinShopTableHandle, (string)dictionaryEntry.Key);
				this.AddCrystalShopSlot(td);
			}
			this.Reposition();
		}

		public void SetBtn()
		{
			for (int i = 0; i < this.mSlots.Count; i++)
			{
				this.mSlots[i].SetButton();
			}
		}

		public void SetBtnRefresh()
		{
			for (int i = 0; i < this.mSlots.Count; i++)
			{
				this.mSlots[i].SetButtonRefresh();
			}
		}

		private IEnumerator onTimer()
		{
			for (;;)
			{
				yield return new WaitForSeconds(1f);
				this.SetBtnRefresh();
			}
		}

		public override void Hide()
		{
			base.StopCoroutine(this.onTimer());
			this.mEffectObject = null;
			this.RemoveChildAll();
			LobbySceneLogic.Inst.RefreshCrystalInfo();
			base.Hide();
		}

		public void Reposition()
		{
			this.mShopGrid.Reposition();
			if (this.mShopView != null)
			{
				this.mShopView.ResetPosition();
			}
		}

		public void RemoveChildAll()
		{
			List<Transform> childList = this.mShopGrid.GetChildList();
			foreach (Transform transform in childList)
			{
				// Destroy takes effect at the end of the frame, so mSlots is cleared right away.
				// That keeps the timer from calling into slots that are being destroyed.
				UnityEngine.Object.Destroy(transform.gameObject);
			}
			this.mSlots.Clear();
			this.Reposition();
		}

		public void OnClickShowVipInfo()
		{
			LobbySceneLogic.Inst.PlayAudio(LobbyAudio.Button1);
			LobbySceneLogic.Inst.vipInfoUI.Show(null);
		}

		private void OnRequestAddCash(int _Crystal)
		{
			NetworkProcessor.Inst.Request(new AddCash(_Crystal), new NetworkProcessor.DelegateOnResponse(this.OnResponseAddCash));
		}

		private void OnResponseAddCash(ResultRequestServer _msg)
		{
			if (!Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				return;
			}
			
            // The balance read before SetPayment gives the gain logged below. This path does not
            // reset the slot badges the way ShopCrystalSlot's handler does.
            int value = References._GamerData.mCrystal.mValue;
			References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
			References._GamerData.SetPayment(_msg);
			References._GamerData.mVip.SetInfo(_msg, true);
			LobbySceneLogic.Inst.vipInfoUI.SetMyVipInfo();
			LobbySceneLogic.Inst.UpdatePlayerInfo();
			Util.CheckCondition(_msg.data["user"].Keys.Contains("jewel") == true);

            ServerDataScheme.Payment payment = JsonMapper.ToObject<ServerDataScheme.Payment>(_msg.data["user"]["jewel"].ToJson());
            Igaw.Buy("Purchase " + (payment.count - value) + " Crystal");
		}

		/// <summary>
		/// Logs the plugin message and requests an AddCash of 1100. The result goes through
		/// OnResponseAddCash above.
		/// </summary>
		public void GooglePurchaseReciever(string _msg){
			Debug.Log("GooglePurchaseReciever"+_msg);
			OnRequestAddCash(1100);
		}
	}
}
