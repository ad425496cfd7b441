/*
 * Runs the chest draw panel. It builds four ShopGachaSlot entries, counts down the gold and
 * crystal free-draw timers once per second, and broadcasts them through GachaEvent. Server
 * responses reset those timers from the user's gbox and jbox fields, as end time minus the
 * server's now. Draw responses turn the dice list into GachaItem entries, update inventory,
 * guardians and payment, and pass the results to the shop event effect. After a crystal draw while
 * a chance offer is still open, the chance flag lets CheckChanceShop open the chance shop once.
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

namespace Torvaria
{
	public class ShopGachaUI : MonoBehaviour
	{
		/// <summary>
		/// One drawn result: the item table id, the amount to show, and the item type read from the
		/// item table.
		/// </summary>
		public struct GachaItem
		{
			public int nTableID;
			public int nCount;
			public ItemTable.ItemType nType;

			public GachaItem(int tableid, int count,ItemTable.ItemType type)
			{
				this.nTableID = tableid;
				this.nCount = count;
				this.nType = type;
			}
		}

		public enum GachaItemType
		{
			Item,
			SoulStone,
			Card
		}

		/// <summary>
		/// The arguments are the remaining seconds and free count for the gold chest, then the same
		/// two values for the crystal chest.
		/// </summary>
		public delegate void GachaTimer(int nGoldTime, int nGoldCount, int nCrystalTime, int nCrystalCount);

		public GameObject mNewObj;

		public UITable mTable;

		public UIScrollView mScrollView;

		public GameObject mGachaPrefab;

		public int buyCount;

		public ChanceShopUI chanceShopUI;

		public int mGoldRemainTime;

		public int mGoldCount;

		int mCrystalRemainTime;

		private int mCrystalCount;

		/// <summary>
		/// Default prices. SetData and TutoSetData replace both from the cost table, and they are
		/// passed to the result effect as the price.
		/// </summary>
		private int oneGoldChance = 10000;

		private int oneCrystalChance = 288;

		/// <summary>
		/// Holds the server's jbox b_count. It is passed to new slots and pushed to slot 3 after a
		/// crystal draw.
		/// </summary>
		private int bonusCount;

		/// <summary>
		/// Slot numbers 1 to 4 are stored at indexes 0 to 3.
		/// </summary>
		private ArrayList shopSlotEntries = new ArrayList();

		public event ShopGachaUI.GachaTimer GachaEvent;

		GameObject mWindow;

		/// <summary>
		/// Set after a crystal draw while the chance offer still has time left, and consumed once
		/// by CheckChanceShop.
		/// </summary>
		bool chance = false;

		public void SetData(GameObject _Window)
		{
			this.chance = false;
			// Passes CheckChanceShop to the shop event effect so that the effect can trigger the
			// chance shop check.
			LobbySceneLogic.Inst.shopUpperObject.mShopEventEffect.eventOnCheckChance = new Util.BaseDelegate(this.CheckChanceShop);
			this.oneCrystalChance = GameDataRepository.Inst.GetCostTableData(CostTable.ID.random_cash_1).GetValueInt(CostTableKey.cash);
			this.oneGoldChance = GameDataRepository.Inst.GetCostTableData(CostTable.ID.random_gold_1).GetValueInt(CostTableKey.gold);
			this.mWindow = _Window;
			this.mScrollView.gameObject.SetActive(true);
			this.SetTime();
		}

		public void TutoSetData(GameObject _Window)
		{
			this.mWindow = _Window;
			this.oneCrystalChance = GameDataRepository.Inst.GetCostTableData(CostTable.ID.random_cash_1).GetValueInt(CostTableKey.cash);
			this.oneGoldChance = GameDataRepository.Inst.GetCostTableData(CostTable.ID.random_gold_1).GetValueInt(CostTableKey.gold);
			// The timer is stopped and started by name. StopCoroutine with a string only stops
			// coroutines started with that same string, so every start in this class uses the
			// name.
			base.StopCoroutine("onGachaTimer");
			// Fixed tutorial values. Negative remaining times keep counting down (-10 becomes -11,
			// then -12) and never hit 0, so they never set IsTimeOut.
			this.mGoldRemainTime = -10;
			this.mGoldCount = 5;
			this.mCrystalRemainTime = -100;
			mCrystalCount = 1;
			if (this.mWindow != null)
			{
				this.mWindow.SetActive(true);
			}
			// Slots are rebuilt unless a countdown has timed out, but an empty table is always
			// filled.
			if (!IsTimeOut || this.mTable.GetChildList().Count == 0)
				this.SetPenal ();
			base.StartCoroutine("onGachaTimer");
		}

		public void SetCrystalTime(int _Time, int _Count)
		{
			this.mCrystalRemainTime = _Time;
			this.mCrystalCount = _Count;
		}

		private void SetPenal()
		{
			this.shopSlotEntries.Clear();
			// Adds slots 1 to 4 with item id 0. Existing children are not removed here; Refresh
			// removes them first.
			for (int i = 1; i < 5; i++)
			{
				this.shopSlotEntries.Add(this.AddGachaShopSlot(0, i, true, this.bonusCount));
			}
			this.Reposition();
		}

		private void UpdateShopSlotEntries()
		{
			for (int i = 1; i < 5; i++)
			{
				if (i <= this.shopSlotEntries.Count)
				{
					// Only slot 3 takes the bonus count. The Count check skips slots that were
					// never created.
					if (i == 3)
					{
						(this.shopSlotEntries[i - 1] as ShopGachaSlot).UpdateBonusCount(this.bonusCount);
					}
				}
			}
		}

		public void Refresh()
		{
			this.RemoveChildAll();
			this.SetPenal();
		}

		/// <summary>
		/// Set when either countdown reaches exactly 0. SetTime and OnGachaResponse then skip
		/// rebuilding the slots once and reset the flag.
		/// </summary>
		bool IsTimeOut = false;
		private IEnumerator onGachaTimer()
		{
			for (;;)
			{
				yield return new WaitForSeconds(1f);
				this.mGoldRemainTime--;
				mCrystalRemainTime--;
				// The check is for exact equality, so a timer that starts at 5 sets the flag on
				// the fifth tick, while one already below 0 never does.
				if(mGoldRemainTime == 0 || mCrystalRemainTime == 0){
					IsTimeOut = true;
				}
				this.InvokeGaChaEvent();
			}
		}

		public ShopGachaSlot AddGachaShopSlot(int _ItemID, int _SlotNum, bool bSold, int _bonusCount)
		{
			GameObject gameObject = Util.InstantiatePrefab(this.mGachaPrefab, this.mTable.transform);
			gameObject.SetActive(true);
			ShopGachaSlot component = gameObject.GetComponent<ShopGachaSlot>();
			component.AddData(_ItemID, _SlotNum, bSold, _bonusCount);
			return component;
		}

		public void SetTimeFreeShop()
		{
			int shopGoldCount = References._GamerData.shopGoldCount;
			int shopGoldTime = References._GamerData.shopGoldTime;
			int shopCashCount = References._GamerData.shopCashCount;
			int shopCashTme = References._GamerData.shopCashTime;
			// The new marker is shown when a gold draw is free and its timer has run out, or when
			// any crystal draw is free; otherwise it is hidden. For example, a gold count of 2
			// with 30 seconds left and a crystal count of 0 hides it.
			if (shopGoldCount <= 0 && shopCashCount <= 0)
			{
				this.mNewObj.SetActive(false);
			}
			else if((shopGoldCount > 0 && shopGoldTime <= 0) || shopCashCount > 0)
			{
				this.mNewObj.SetActive(true);
			}
			else
			{
				this.mNewObj.SetActive(false);
			}
		}

		public void OnGachaResponse(ResultRequestServer _msg)
		{
			if (!Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				return;
			}
			References._GamerData.nowTime = double.Parse(_msg.data["now"].ToString());
			// The timer is paused while the countdowns are replaced and restarted at the end, so
			// the next tick counts from the server values.
			base.StopCoroutine("onGachaTimer");
			JsonData jsonData = _msg.data["user"];
			int num = int.Parse(jsonData["gbox"]["count"].ToJson());
			int num2 = int.Parse(jsonData["gbox"]["n_time"].ToJson());
			int num3 = int.Parse(_msg.data["now"].ToJson());
			int num4 = int.Parse(jsonData["jbox"]["free"]["count"].ToJson());
			int num5 = int.Parse(jsonData["jbox"]["free"]["e_time"].ToJson());
			// Remaining time is end time minus the server's now. For example, n_time 1000 and now
			// 940 leave 60 seconds.
			this.mGoldRemainTime = num2 - num3;
			this.mGoldCount = num;
			this.mCrystalRemainTime = num5 - num3;
			this.mCrystalCount = num4;
			this.bonusCount = int.Parse(jsonData["jbox"]["b_count"].ToJson());
			if (this.mWindow != null)
			{
				this.mWindow.SetActive(true);
			}
			SetTimeFreeShop ();
			// Unlike SetTime, this path does not also rebuild an empty table when IsTimeOut is
			// set.
			if(!IsTimeOut)
				this.SetPenal();
			IsTimeOut = false;
			base.StartCoroutine("onGachaTimer");
		}
        
		public void SetTime(){
			base.StopCoroutine("onGachaTimer");
			this.mGoldRemainTime = References._GamerData.shopGoldTime;
			this.mGoldCount = References._GamerData.shopGoldCount;
			this.mCrystalRemainTime = References._GamerData.shopCashTime;
			this.mCrystalCount = References._GamerData.shopCashCount;
			this.bonusCount = References._GamerData.shopBounce;
			if (this.mWindow != null)
			{
				this.mWindow.SetActive(true);
			}
			SetTimeFreeShop ();
			if(!IsTimeOut || this.mTable.GetChildList().Count == 0)
				this.SetPenal();
			IsTimeOut = false;
			base.StartCoroutine("onGachaTimer");
		}

        public void OnGachaGoldResponse(ResultRequestServer _msg) {
            if(!Response.CheckErrorMsg(_msg.error, _msg.result)) {
                return;
            }

            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            LobbySceneLogic.Inst.shopUpperObject.mShopEventEffect.Close();

            JsonData items = JsonMapper.ToObject(_msg.data["items"].ToJson());
            JsonData gachaitem = JsonMapper.ToObject(_msg.data["dice"].ToJson());
            int count = gachaitem.Count;
            // Each dice entry is a pair of item id and amount, and one GachaItem is built per
            // entry.
            GachaItem [] GChItems = new GachaItem[count];

            if(gachaitem.Count == 1) {
                Igaw.Retention(IgawString.gatcha_normal_1);
            } else {
                Igaw.Retention(IgawString.gatcha_normal_10);
            }

            for(int i = 0; i < gachaitem.Count; ++i) {
                int key = int.Parse(gachaitem[i][0].ToJson());
                int num2 = int.Parse(gachaitem[i][1].ToJson());

                AData itemData = GameDataRepository.Inst.GetItemTableData(key);
                GChItems[i].nType = (ItemTable.ItemType)itemData.GetValueInt(ItemTableKey.type);
                GChItems[i].nTableID = key;

                // Soul cards are shown with an amount of 0. Other items keep the amount from their
                // dice entry.
                if(GChItems[i].nType == ItemTable.ItemType.SoulCard) {
                    int characterid = itemData.GetValueInt(ItemTableKey.servant_id);
                    AData charData = GameDataRepository.Inst.GetCharacterTableData(characterid);
                    int totalstone = 0;
                    for(int j = 1; j <= charData.GetValueInt(CharacterTableKey.grade); ++j) {
                        totalstone += CostTable.GetStoneMax(j);
                    }
                    GChItems[i].nCount = 0;
                } else {
                    GChItems[i].nCount = num2;
                }
            }
            References._GamerData.Inven.AddItem(_msg);
            Dictionary<string, ServerDataScheme.Servant> dictionary = JsonMapper.ToObject<Dictionary < string, ServerDataScheme.Servant >> (_msg.data ["guardians"].ToJson ());
            References._GamerData.guardians.AddGuardian (dictionary);

            // More than one result uses the ten-draw effect with type 2, and a single result uses
            // the one-draw effect with type 1. The crystal path uses types 4 and 3 instead.
            if(count > 1) {
                LobbySceneLogic.mAnnounceWhere = StringTable.Get("$$GoldChestGet_10");
                ShowEventPages(GChItems, 2, oneGoldChance);
            } else {
                LobbySceneLogic.mAnnounceWhere = StringTable.Get("$$GoldChestGet_1");
                ShowEventPage(GChItems[0], 1, oneGoldChance);
            }

            JsonData jsonData = _msg.data["user"];
            int gboxCount = int.Parse(jsonData["gbox"]["count"].ToJson());
            int gboxNTime = int.Parse(jsonData["gbox"]["n_time"].ToJson());
            int gboxETime = int.Parse(jsonData["gbox"]["e_time"].ToJson());
            int now = int.Parse(_msg.data["now"].ToJson());
            // The new gold countdown is broadcast at once, then stored on the player data together
            // with the chest end time.
            int restTime = gboxNTime - now;
            mGoldRemainTime = restTime;
            mGoldCount = gboxCount;
            InvokeGaChaEvent();
            References._GamerData.SetTimeGoldShop(gboxCount, restTime, gboxETime);

            SetTimeFreeShop();

            // Gold is read before SetPayment so the gold sound plays only when the response
            // changed the balance.
            int gold = References._GamerData.mGold.mValue;
            References._GamerData.SetPayment(_msg);
            if(gold != References._GamerData.mGold.mValue)
                ReferencesSound.Inst.Play(GUIACType.snd_inventory_gold);
            References._GamerData.SetAchievement(_msg.data["user"]);
            LobbySceneLogic.Inst.UpdatePlayerInfo();
        }

		public void OnGachaCrystalResponse(ResultRequestServer _msg)
		{
			if (!Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				return;
			}
			References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
			LobbySceneLogic.Inst.shopUpperObject.mShopEventEffect.Close();
			JsonData jsonData = JsonMapper.ToObject(_msg.data["items"].ToJson());
			JsonData jsonData2 = JsonMapper.ToObject(_msg.data["dice"].ToJson());
			int count = jsonData2.Count;
			// Ensures that array[0] exists for the single-result branch below.
			Util.CheckCondition(count > 0);
			if (jsonData2.Count == 1)
			{
				Igaw.Retention(IgawString.gatcha_premium_1);
			}
			else
			{
				Igaw.Retention(IgawString.gatcha_premium_10);
			}
			GachaItem[] array = new GachaItem[count];
			for (int i = 0; i < jsonData2.Count; i++)
			{
				int key = int.Parse(jsonData2[i][0].ToJson());
				int num2 = int.Parse(jsonData2[i][1].ToJson());
				AData itemTableData = GameDataRepository.Inst.GetItemTableData(key);
				array[i].nType = (ItemTable.ItemType)itemTableData.GetValueInt(ItemTableKey.type);
				array[i].nTableID = key;
				if (array[i].nType == ItemTable.ItemType.SoulCard)
				{
					int valueInt = itemTableData.GetValueInt(ItemTableKey.servant_id);
					AData characterTableData = GameDataRepository.Inst.GetCharacterTableData(valueInt);
					int num3 = 0;
					for (int j = 1; j <= characterTableData.GetValueInt(CharacterTableKey.grade); j++)
					{
						num3 += CostTable.GetStoneMax(j);
					}
					array[i].nCount = 0;
				}
				else
				{
					array[i].nCount = num2;
				}
			}
			References._GamerData.Inven.AddItem(_msg);
			References._GamerData.guardians.AddGuardian(_msg);
			if (count > 1)
			{
				// The announce text depends on whether the draw came from the chance shop. The
				// flag is cleared after use.
				if (References._GamerData.IsOpenChanceShop)
				{
					LobbySceneLogic.mAnnounceWhere = StringTable.Get("$$ChanceChestGet_10");
				}
				else
				{
					LobbySceneLogic.mAnnounceWhere = StringTable.Get("$$CashChestGet_10");
				}
				this.ShowEventPages(array, 4, this.oneCrystalChance);
			}
			else
			{
				if (References._GamerData.IsOpenChanceShop)
				{
					LobbySceneLogic.mAnnounceWhere = StringTable.Get("$$ChanceChestGet_1");
				}
				else
				{
					LobbySceneLogic.mAnnounceWhere = StringTable.Get("$$CashChestGet_1");
				}
				this.ShowEventPage(array[0], 3, this.oneCrystalChance);
			}
			References._GamerData.IsOpenChanceShop = false;
			JsonData jsonData3 = _msg.data["user"];
			int num4 = int.Parse(jsonData3["jbox"]["free"]["count"].ToJson());
			int num5 = int.Parse(jsonData3["jbox"]["free"]["e_time"].ToJson());
			int num6 = int.Parse(_msg.data["now"].ToJson());
			int num7 = num5 - num6;
			this.mCrystalRemainTime = num7;
			this.mCrystalCount = num4;
			this.InvokeGaChaEvent();
			this.SetTimeFreeShop();
			int value = References._GamerData.mCrystal.mValue;
			References._GamerData.SetPayment(_msg);
			if (value != References._GamerData.mCrystal.mValue)
			{
				ReferencesSound.Inst.Play(GUIACType.snd_Coin);
			}
			References._GamerData.SetAchievement(_msg.data["user"]);
			LobbySceneLogic.Inst.UpdatePlayerInfo();
			// The bonus count is stored with the free crystal state and pushed to slot 3 without
			// rebuilding the slots.
			this.bonusCount = int.Parse(jsonData3["jbox"]["b_count"].ToJson());
			References._GamerData.SetTimeCashShop(num4, num7, this.bonusCount);
			this.UpdateShopSlotEntries();
			int num8 = int.Parse(jsonData3["jbox"]["chance"]["e_time"].ToJson());
			// A chance offer with time left sets the chance flag. An expired offer clears
			// IsBuyChanceShop instead.
			if (num8 - num6 > 0)
			{
				chance = true;
			}
			else
			{
				References._GamerData.IsBuyChanceShop = false;
			}
		}

		public void ShowEventPage(GachaItem Item, int nType, int Price)
		{
			LobbySceneLogic.Inst.shopUpperObject.mShopEventEffect.ShowOne(Item, Price, nType, false);
		}

		public void ShowEventPages(GachaItem[] GachItems, int nType, int Price)
		{
			LobbySceneLogic.Inst.shopUpperObject.mShopEventEffect.ShowTen(GachItems, Price, nType, false);
		}

		public void InvokeGaChaEvent()
		{
			if (this.GachaEvent != null)
			{
				this.GachaEvent(this.mGoldRemainTime, this.mGoldCount, this.mCrystalRemainTime, this.mCrystalCount);
			}
		}

		/// <summary>
		/// The gold values come from the fields; only the crystal values are taken from the
		/// arguments.
		/// </summary>
		public void InvokeGaChaEvent(int _GoldRemainTime, int _GoldCount, int _CrystalRemainTime, int _CrystalCount)
		{
			if (this.GachaEvent != null)
			{
				this.GachaEvent(this.mGoldRemainTime, this.mGoldCount, _CrystalRemainTime, _CrystalCount);
			}
		}

		public void Reposition()
		{
			this.mTable.Reposition();
			if (this.mScrollView != null)
			{
				this.mScrollView.ResetPosition();
			}
		}

		void CheckChanceShop()
		{
			// A chance shop that has already been bought cancels the pending open. The flag is
			// cleared on every call, so the shop opens at most once per draw.
			if(References._GamerData.IsBuyChanceShop == true)
			{
				chance = false;
			}
			if(chance == true){
				// The chance shop opens 0.3 seconds later, not within this call.
				MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(0.3f,delegate(object[] _params) {
					chanceShopUI.Show();
				}, null);
			}
			chance = false;
		}

		public void Hide()
		{
			this.RemoveChildAll();
			this.mScrollView.gameObject.SetActive(false);
			// Hiding the panel also runs the chance check, so a pending offer still opens.
			CheckChanceShop();
		}

		private void OnDisable() {
			this.RemoveChildAll();
			// This also stops the countdown. SetData (through SetTime) or TutoSetData starts it
			// again.
			this.StopAllCoroutines();
		}

		public void RemoveChildAll()
		{
			List<Transform> childList = this.mTable.GetChildList();
			foreach (Transform transform in childList)
			{
				UnityEngine.Object.Destroy(transform.gameObject);
			}
			// shopSlotEntries is not cleared here; SetPenal clears it before adding new slots.
			this.Reposition();
		}
	}
}
