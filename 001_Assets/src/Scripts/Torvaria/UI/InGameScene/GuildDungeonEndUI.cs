/*
 * Shows the result window for a cleared guild dungeon stage. ShowGuildDungeon opens the window,
 * waits for mTween's duration, then calls SetGuildDungeon. That method fills the reward labels
 * from the guild stage table and writes guild points, payment, shop points, enter count, items,
 * collection data and achievements into gamer data. It then builds the drop icons, the collection
 * progress slot and the party slots. The collection count is read before the server data is
 * applied, so the slot can show this run's gain. Hide destroys the icons and closes the window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Torvaria.Net.Request;
using Torvaria.Msg;
using Fensanix;
using LitJson;
using System;


namespace Torvaria
{
	public class GuildDungeonEndUI : MonoBehaviour
	{
		public GameObject mWindow;

		public GuildCollectionSlot mGuildCollectionSlot;

		public UILabel mClearTime;
		public UILabel mGold;
		public UILabel mBonusGold;
		public UILabel mGuildPoint;
		public UILabel mGuildShopPoint;

		public ServantSlotUI[] mGuardianSlots;

		public GameObject mItemIcons;
		public UIScrollView mItemView;
		public UILabel mItemLabel;

		public UITweener mTween;

		/// <summary>
		/// Colliders of the spawned drop icons: SetPostion enables them once the icon animation has
		/// had time to run, and ClearIcon empties the list.
		/// </summary>
		private List<BoxCollider> ItemColliders = new List<BoxCollider>();

		void Start()
		{
			SetLabel();
		}

		private void Show()
		{
			mWindow.SetActive(true);
		}

		public void SetLabel()
		{
			mItemLabel.text = StringTable.Get("$$StageItems");
		}

		public void ShowGuildDungeon(ResultRequestServer _msg , string _ClearTime)
		{
			Show();
			// No extra delay is added, so the fields are filled once the opening tween's duration
			// has passed.
			StartCoroutine(CoroutineSwitchGuildDungeon(mTween.duration, 0f, _msg, _ClearTime));
		}

		private IEnumerator CoroutineSwitchGuildDungeon(float _delay , float _moredelay , ResultRequestServer _msg , string _ClearTime)
		{
			yield return new WaitForSeconds(_delay + _moredelay);
			SetGuildDungeon(_msg, _ClearTime);
		}

		private void SetGuildDungeon(ResultRequestServer _msg, string _ClearTime)
		{
			// Bonus gold is blanked, and nothing in this class fills it afterwards.
			mBonusGold.text = string.Empty;
			ANewGDR.AData StageTable = GameDataRepository.Inst.GetGuildStageTableData(References._GamerData.selectStageID);

			// Reward amounts come from the guild stage table for selectStageID, not from the
			// response.
			int RewardGold			= StageTable.GetValueInt(GuildStageTabelKey.gold);
			int RewardGuildPoint	= StageTable.GetValueInt(GuildStageTabelKey.Guild_Point);
			int RewardGuildShopPoint = StageTable.GetValueInt(GuildStageTabelKey.Shop_Point);

			// N0 groups thousands with no decimals, e.g. 12345 becomes "12,345" under an English
			// culture.
			mGuildPoint.text		= string.Format("{0:N0}", RewardGuildPoint);
			mGold.text				= string.Format("{0:N0}", RewardGold);
			mGuildShopPoint.text	= string.Format("{0:N0}", RewardGuildShopPoint);

			JsonData _data = _msg.data["user"];

			// 길드 포인트
			References._GamerData.myGuild.mPoint = int.Parse(_msg.data["guilds"]["point"].ToString());

			References._GamerData.SetPayment(_msg);

			// 길드 상점 포인트
			References._GamerData.myGuild.MyGuildShopPoint = int.Parse(_data["g_coin"].ToString());

			int CurrentGuildAreaID = References._GamerData.selectGuildAreaID;
			string DungeonKey = References._GamerData.selectStageID.ToString();
			// mGDDatas is indexed by area ID minus one, so area IDs start at 1.
			References._GamerData.mGDDatas[CurrentGuildAreaID - 1].SetEnterCount();

			// 아이템 정보
			Dictionary<string, ServerDataScheme.NItem> Item = LitJson.JsonMapper.ToObject<Dictionary<string, ServerDataScheme.NItem>>(_msg.data["items"].ToJson());
			foreach (KeyValuePair<string, ServerDataScheme.NItem> _item in Item)
			{
				References._GamerData.Inven.AddItem(_item.Value);
			}

			// 길드던전 정보
			int AreaID = References._GamerData.worldNum - 1;

			GuildDungeonUI.GuilDungeonCollectionData GuildDungeon = References._GamerData.mGDDatas[AreaID].GetGuildDungeonCollectionData(References._GamerData.selectStageID);

			GuildDungeonUI.CollectionItem Item2 = GuildDungeon.mCollection;
			// The count is read before SetGuildDungeonData runs; SetCollection subtracts it from
			// the later count to get the change.
			int PerCollection = Item2.mCount;

			// 길드 수집도
			References._GamerData.SetGuildDungeonData(_msg);

			SetItem();

			SetCollection(PerCollection);

			References._GamerData.SetAchievement(_data);


			// The new-quest flag is set only after achievements have been updated from this
			// response.
			if (LobbySceneLogic.Inst.IsNewAchievement())
			{
				References.Inst.IsNewQuest = true;
			}
			else
			{
				References.Inst.IsNewQuest = false;
			}

			EndGame(_ClearTime);
		}


		public void Hide()
		{
			// Icons are destroyed before the window closes, so the next result starts with an
			// empty view.
			ClearIcon();
			mWindow.SetActive(false);
		}

		private void SetItem()
		{
			// 아이템 정보
			Dictionary<int, int> Item = References._GamerData.StageData.BeginStage.dropsIDs;

			int Index = 0;
			foreach (KeyValuePair<int, int> _item in Item)
			{
				AddIcon(Index, _item.Key, _item.Value, mItemView.transform);
				Index++;
			}

			// The wait grows with the icon count, e.g. 4 icons give 1.0 + 0.4 = 1.4 s before the
			// colliders are enabled and the view is reset.
			StartCoroutine(SetPostion(1.0f + 0.1f * Index));
		}

		private void AddIcon(int _index, int _itemid, int Count, Transform _slot)
		{
			GameObject ItemIcon = Util.InstantiatePrefab(mItemIcons, _slot);
			ItemAnimtion _Item = ItemIcon.GetComponent<ItemAnimtion>();
			_Item.mItem.InitData(_itemid, Count, false);
			BoxCollider _ItemTile = _Item.mItem.gameObject.GetComponent<BoxCollider>();
			// Icons end 125 units apart on x, e.g. index 2 ends at x = 250.
			Vector3[] endPostion = { new Vector3(125 * _index, 0, 0) };

			_Item.SetPosAnimtion(endPostion);

			ItemColliders.Add(_ItemTile);
		}

		private void ClearIcon()
		{
			// The children are collected into a list first and destroyed afterwards.
			List<Transform> Children = new List<Transform>();
			foreach (Transform temp in mItemView.transform)
			{
				Children.Add(temp);
			}

			for (int i = 0; i < Children.Count; i++)
			{
				GameObject Item = Children[i].gameObject;
				Destroy(Item);
			}

			ItemColliders.Clear();
		}

		private IEnumerator SetPostion(float _Time)
		{
			yield return new WaitForSeconds(_Time);
			foreach (BoxCollider box in ItemColliders)
			{
				box.enabled = true;
			}

			mItemView.ResetPosition();
		}

		private void EndGame(string _ClearTime)
		{
			mClearTime.text = _ClearTime.ToString();

			Party Party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);

			SetGuardian(Party);
		}

		// 수호신 파티 진열
		public void SetGuardian(Party _Party)
		{
			// Party slot order matches mGuardianSlots; an ID of 0 or less means an empty slot,
			// which is hidden.
			for (int PartyNum = 0; PartyNum < _Party.party.Length; PartyNum++)
			{
				if (_Party.party[PartyNum] <= 0)
				{
					mGuardianSlots[PartyNum].SetPartyActive(false);
				}
				else
				{
					Servant Servant = References._GamerData.GetServantByTableID(_Party.party[PartyNum]);															
					mGuardianSlots[PartyNum].Init(Servant, false);
				}
			}
		}

		private void SetCollection( int _PerCollection )
		{
			int AreaID = References._GamerData.worldNum - 1;
			GuildDungeonUI.GuilDungeonCollectionData GuildDungeon = References._GamerData.mGDDatas[AreaID].GetGuildDungeonCollectionData(References._GamerData.selectStageID);

			ANewGDR.AData StageTable = GameDataRepository.Inst.GetGuildStageTableData(References._GamerData.selectStageID);

			GuildDungeonUI.CollectionItem Item = GuildDungeon.mCollection;
			// The last amount is the gain, e.g. a count of 7 after the run and 5 before gives 2.
			mGuildCollectionSlot.SetData(Item.mID, Item.mMaxCount, Item.mCount, Item.mCount - _PerCollection, true);

			// 클리어하였을 경우
			GuildDungeon.SetClearStage();
		}
	}
}
