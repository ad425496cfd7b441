/*
 * Shows one crystal package from the coin shop table. Init fills the labels, purchase code and
 * star animation delays from a table row, and SetButton switches the double-event and
 * bonus-crystal badges on or off from the current event state. ShopCrystalUI creates these slots
 * and calls SetButtonRefresh on each of them every second, so the badges follow the event timers
 * without the list being rebuilt. OnResponseAddCash handles a finished AddCash request: it updates
 * player, VIP and shop state and reports the crystal gain.
 */
using Fensanix;
using static Fensanix.ANewGDR;
using LitJson;
using System;
using UnityEngine;
using Torvaria.Msg;
using Torvaria.Net;
using Torvaria.Net.Request;
using Torvaria.Net.Request.Cheat;

namespace Torvaria
{
	public class ShopCrystalSlot : MonoBehaviour
	{
		public UISprite mCrystalIcon;

		public UILabel mPay;

		public UILabel mCrystal;

		public UILabel mBonusCrystal;

		public UILabel mBonusCrystalPer;

		public UILabel mBonusCrystalDesc;

		public UILabel mVipPoint;

		public UILabel mDoubleEventDesc;

		public GameObject mBounsCrystal;

		public GameObject mDoubleEvent;

		public Transform mCrsytalTrans;

		public TweenScale[] mStarScaleAnim;

		public TweenAlpha[] mStarAlphaAnim;

		private int mCrystalCount;

		private int mId;

		public string purchaseCode;

		public string purchaseName;

		public int purchasePrice;

		private void Start()
		{
			// Only Google Play builds register a purchase callback here. The OneStore branch does
			// nothing, and other build types fall through.
			if (Define._BuildType == Define.BuildType.OneStore)
			{
			}
			else if (Define._BuildType == Define.BuildType.GooglePlay)
			{
				AndroidPlugin.getInstance().InitPurchaseCallback("GooglePurchaseManager", "PurchaseComplete", string.Empty);
			}
		}

		public void Init(AData _Td)
		{
			this.mCrystalIcon.spriteName = _Td.GetValue(CoinShopTableKey.prefab);
			this.mCrystalIcon.MakePixelPerfect();
			this.mPay.text = _Td.GetValueInt(CoinShopTableKey.real_cash) + StringTable.Get("$$MoneyUnit");
			this.mCrystalCount = _Td.GetValueInt(CoinShopTableKey.cash_coin);
			this.mId = _Td.GetValueInt(CoinShopTableKey.id);
			this.mCrystal.text = this.mCrystalCount + " " + StringTable.Get("$$RewardCash");
			this.mVipPoint.text = this.mCrystalCount + " " + StringTable.Get("$$Vip_Point_Up");
			this.mDoubleEventDesc.text = StringTable.Get("$$Double_Event_Msg");
			// mId is assigned before this call because SetButton reads this.mId for the
			// first-purchase check and the bonus lookup.
			this.SetButton(this.mId);
			int valueInt = _Td.GetValueInt(CoinShopTableKey.id);
			this.purchaseName = _Td.GetValue(CoinShopTableKey.google);
			this.purchasePrice = _Td.GetValueInt(CoinShopTableKey.real_cash);
			// Ids 1 to 5 map to a purchase code. Any other id leaves purchaseCode at its previous
			// value.
			switch (valueInt)
			{
			case 1:
				this.purchaseCode = PurchaseCode.getInstance().crystal_500;
				break;
			case 2:
				this.purchaseCode = PurchaseCode.getInstance().crystal_1100;
				break;
			case 3:
				this.purchaseCode = PurchaseCode.getInstance().crystal_3300;
				break;
			case 4:
				this.purchaseCode = PurchaseCode.getInstance().crystal_7200;
				break;
			case 5:
				this.purchaseCode = PurchaseCode.getInstance().crystal_12000;
				break;
			}
			// Each star gets its own random start delay between 0 and 2 seconds. The alpha array
			// is indexed by the scale array's length, so it needs at least as many entries.
			for (int i = 0; i < this.mStarScaleAnim.Length; i++)
			{
				this.mStarScaleAnim[i].delay = UnityEngine.Random.Range(0f, 2f);
				this.mStarAlphaAnim[i].delay = UnityEngine.Random.Range(0f, 2f);
			}
		}

		public void OnClickBuy()
		{
			References.Inst.sysMsgUI.Show("상품 구매가 불가능 합니다.\n자세한 내용은 공식커뮤니티를 확인해주세요.",new Util.BaseDelegateParams(this.CantBuy),null);
		}
		public void CantBuy(params object [] _params){
			Debug.Log("구매불가");
		}

		public void OnRequestAddCash()
		{
			NetworkProcessor.Inst.Request(new AddCash(this.mCrystalCount), new NetworkProcessor.DelegateOnResponse(this.OnResponseAddCash));
		}

		private void OnResponseAddCash(ResultRequestServer _msg)
		{
			if (!global::Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				return;
			}

            // The crystal balance is read before SetPayment applies the response, so the logged
            // amount is the difference. For example, 500 before and a jewel count of 1600 gives
            // "Purchase 1100 Crystal".
            int value = References._GamerData.mCrystal.mValue;
			References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
			References._GamerData.SetPayment(_msg);
			References._GamerData.mVip.SetInfo(_msg, true);
			LobbySceneLogic.Inst.vipInfoUI.SetMyVipInfo();
			LobbySceneLogic.Inst.UpdatePlayerInfo();
			// Hides the double-event badge on every slot in the shop list after a cash purchase.
			LobbySceneLogic.Inst.shopUpperObject.mShopCrystalUI.SetBtn();
			Util.CheckCondition(_msg.data["user"].Keys.Contains("jewel") == true);

            ServerDataScheme.Payment payment = JsonMapper.ToObject<ServerDataScheme.Payment>(_msg.data["user"]["jewel"].ToJson());
            Igaw.Buy("Purchase " + (payment.count - value) + " Crystal");
		}

		public void SetButton(int _Id)
		{
			if (this.mDoubleEvent == null)
			{
				return;
			}
			System.Xml.XmlNode eventNode = References.Inst.eventXmls.GetEventNode(EventXmls.FileName.crystal_double_event);
			NoticeInfo times = EventXmls.GetTimes(eventNode);
			int num = times.RemainTime(References._GamerData.GetDateTime());
			// The double-event badge needs more than one second left on the event and a first
			// purchase of this package. With 1 second or less remaining it is hidden.
			if (num <= 1)
			{
				this.mDoubleEvent.SetActive(false);
			}
			else
			{
				this.mDoubleEvent.SetActive(References._GamerData.mCrystal.IsFrist(this.mId));
			}
			if (this.mBounsCrystal == null)
			{
				return;
			}
			this.mBounsCrystal.SetActive(false);
			if (References._GamerData.mEventInfo.mCrystalParchasePercentInfo.IsOpen((int)References._GamerData.nowTime))
			{
				// Bonus amounts are indexed by package id minus one, so id 1 reads entry 0.
				int num2 = References._GamerData.mEventInfo.mCrystalParchasePercentInfo.mBonusCrystals[this.mId - 1];
				if (num2 > 0)
				{
					this.mBounsCrystal.SetActive(true);
					this.mBonusCrystal.text = string.Concat(new object[]
					{
						"+",
						num2,
						" ",
						StringTable.Get("$$CrystalEventAmount")
					});
					this.mBonusCrystalDesc.text = string.Empty;
					// The percentage is the bonus divided by the base crystal count, truncated to
					// an integer. For example, a bonus of 55 on 1100 crystals gives 5%.
					float num3 = (float)num2 / (float)this.mCrystalCount * 100f;
					this.mBonusCrystalPer.text = StringTable.Get("$$CrystalEventPerc1") + " " + ((int)num3).ToString() + "% " + StringTable.Get("$$CrystalEventPerc2");
				}
			}
		}

		/// <summary>
		/// Hides the double-event badge whatever the event state is. The next timer tick through
		/// SetButtonRefresh can show it again.
		/// </summary>
		public void SetButton()
		{
			this.mDoubleEvent.SetActive(false);
		}

		public void SetButtonRefresh()
		{
			this.SetButton(this.mId);
		}
	}
}
