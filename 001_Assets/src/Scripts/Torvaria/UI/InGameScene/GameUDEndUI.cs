/*
 * Drives the end-of-floor screen for the endless dungeon. End shows a first-victory banner and
 * waits for its tween plus two seconds. Init then either advances the spawner directly when there
 * is no gamer data, or sends an Endless.End request when the unlimited dungeon party is selected.
 * OnResponseEnd adds the returned items and applies payment and achievements. On every fifth floor
 * it shows the reward window; otherwise Hide requests Endless.Begin for the next floor, or shows
 * the last-stage panel when the table has no next floor. The button handlers set the stage end
 * type and load the lobby scene.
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
	public class GameUDEndUI : MonoBehaviour
	{
		/// <summary>
		/// Root panel of the screen: End activates it, and Hide deactivates it before requesting
		/// the next floor.
		/// </summary>
		public GameObject mWindow;

		// 클리어 창
		public GameObject mResult;

		// 첫 승리 창
		public GameObject mFirstVictory;

		// 마지막 층 창
		public GameObject mLastStage;

		// item list
		public ShopItemSlot[] mItemRewards;

		public UILabel mGold;
		public UILabel mClearStageLabel;
		public UILabel mLastStageLabel;
		
		public UILabel MoveLobbyLabel;
		public UILabel MoveBattlefieldLabel;
		public UILabel MoveGuardianListLabel;
		public UILabel MoveStageLabel;

		void Start()
		{
			// Fills only the lobby and guardian-list button texts from the string table.
			SetLable();
		}

		private void SetLable()
		{
			MoveLobbyLabel.text = StringTable.Get("$$MoveLobby");
			MoveGuardianListLabel.text = StringTable.Get("$$GuardianList");
		}

		// 무한던전 끝
		public void SetEnd()
		{
			// Sends the current floor from infiniteRecord; OnResponseEnd handles the reply.
			NetworkProcessor.Inst.Request(new Endless.End( References._GamerData.infiniteRecord.floor ), OnResponseEnd);
		}

		public void SetEndNoNet()
		{
			// Offline path: no server call, the spawner moves straight to the next stage.
			UnlimitedDungeonSpawner.NextStage();
		}

		public void OnResponseEnd(ResultRequestServer _msg)
		{
			// On a failed error check nothing is added or shown, and the floor flow stops here.
			if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
			{
				return;
			}

			// 아이템 정보
			Dictionary<string, ServerDataScheme.NItem> Item = LitJson.JsonMapper.ToObject<Dictionary<string, ServerDataScheme.NItem>>(_msg.data["items"].ToJson());
			// Only the values of the items dictionary are added to the inventory; the keys are not
			// used.
			foreach (KeyValuePair<string, ServerDataScheme.NItem> _item in Item)
			{
				References._GamerData.Inven.AddItem(_item.Value);
			}

			References._GamerData.SetPayment(_msg);

			// Floors divisible by 5 stop on the reward window, e.g. floor 10 shows rewards while
			// floor 7 goes straight on to the next floor; achievements are applied in both
			// branches.
			if (References._GamerData.infiniteRecord.floor % 5 == 0)
			{
				References._GamerData.SetAchievement(_msg.data["user"]);
				Show( References._GamerData.infiniteRecord.floor );
			}
			else
			{
				References._GamerData.SetAchievement(_msg.data["user"]);
				Hide();
			}
		}

		// 끝났을 때
		private void Show(int _Floor)
		{
			mLastStage.SetActive(false);
			mResult.SetActive(true);

			// Gold and item rewards shown are read from the stage table row for this floor, not
			// from the server response.
			ANewGDR.AData Table = GameDataRepository.Inst.GetUDTableData(_Floor);
			mGold.text = Table.GetValueInt(UnlimitedDungeonStageTableKey.gold).ToString();

			// Slot i reads 1-based table keys, e.g. slot 0 uses the drop_item_id key with suffix
			// "1", so mItemRewards needs at least count_item_id entries.
			for (int i = 0; i < UnlimitedDungeonStageTableKey.count_item_id; i++ )
			{
				int ItemOID = Table.GetValueInt(UnlimitedDungeonStageTableKey.drop_item_id + Define.String.ArraySep + (i + 1).ToString());
				int ItemCount = Table.GetValueInt(UnlimitedDungeonStageTableKey.drop_item_count + Define.String.ArraySep + (i + 1).ToString());
				mItemRewards[i].InitData(ItemOID, ItemCount, false);
			}
		}

		public void Hide()
		{
			mResult.SetActive(false);

			// A null row for floor + 1 means the table holds no further floor.
			ANewGDR.AData InfinityData = GameDataRepository.Inst.GetUDTableData(References._GamerData.infiniteRecord.floor + 1);
			if (InfinityData == null)
			{
				// The window stays open with the last-stage panel, and no Begin request is sent.
				mLastStage.SetActive(true);
				// 무한던전 마지막..
			}
			else
			{
				// The window is hidden first; the spawner advances only once OnResponseUDBegin
				// accepts the Begin reply.
				mWindow.SetActive(false);
				NetworkProcessor.Inst.Request(new Endless.Begin(References._GamerData.infiniteRecord.floor + 1), OnResponseUDBegin);
			}
		}

		public void OnResponseUDBegin(ResultRequestServer _msg)
		{
			if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
			{
				return;
			}
			UnlimitedDungeonSpawner.NextStage();
		}

		public void End()
		{
			mWindow.SetActive(true);
			References2D.Inst.refInGameUI.cinematicUI.EndCinematic();
			mFirstVictory.SetActive(true);

			// 마지막 tween 길이 구한다
			UITweener ChildTween = mFirstVictory.transform.GetChild(0).GetComponentInChildren<UITweener>();

			// The wait is the tween duration plus 2 seconds, e.g. a 0.5 s tween hides the banner
			// after 2.5 s.
			StartCoroutine(CoroutineSwitch( ChildTween.duration, 2f ));
		}

		private IEnumerator CoroutineSwitch(float _delay, float _moredelay)
		{
			yield return new WaitForSeconds(_delay + _moredelay );
			mFirstVictory.SetActive(false);

			Init();
		}

		private void Init()
		{
			if (References._GamerData == null)
			{
				// 네트워크 오른쪽 상단에 Value들 보려면 SceneInfo를 통해서 판정해줘야한다.
				int StageID = SceneInfo.Inst.CurrentStageID;
				// Inclusive range check: stages outside the UD IDs get no follow-up at all.
				if (StageID >= Define.Value.UDStartStageID && StageID <= Define.Value.UDEndStageID)
				{
					SetEndNoNet();
				}
				return;
			}			

			// With gamer data, only the unlimited dungeon party triggers the End request; for
			// other parties Init does nothing.
			if (References._GamerData.selectPartyID == (int)GuardianListCategoryTab.Name.Unlimited_Dungeon)
			{
				SetEnd();
			}			
		}

		public void OnClickToLobby()
		{
			if (References._GamerData == null)
			{
				return;
			}

			// The end type is stored on gamer data before the lobby scene loads.
			References._GamerData.mStageEndType = GamerData.StageEndType.Lobby;
			ClearData();
			gameObject.SetActive(false);
			References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Lobby);
		}

		// 다시하기
		public void OnClickRetry()
		{
			if (References._GamerData == null)
			{
				return;
			}

			// World retry also sets IsWorld; Retry then loads the lobby like the other variants.
			References._GamerData.mStageEndType = GamerData.StageEndType.World;
			
			References._GamerData.IsWorld = true;

			Retry();
		}

		
		// stage 다시하기
		public void OnClickRetryStage()
		{
			if (References._GamerData == null)
			{
				return;
			}

			References._GamerData.mStageEndType = GamerData.StageEndType.Stage;
			
			References._GamerData.IsWorld = true;
			
			Retry();
		}

		public void OnClickRetryGuardianList()
		{
			if (References._GamerData == null)
			{
				return;
			}

			// Unlike the other two retry handlers, this one leaves IsWorld unchanged.
			References._GamerData.mStageEndType = GamerData.StageEndType.GuardianList;
			
			Retry();
		}

		private void ClearData()
		{
			// Destroys everything under the in-game attached-UI parent.
			Util.SafeDestroyAllTransform(References2D.Inst.refInGameUI.parentAttachedUI);
		}

		private void Retry()
		{
			// Only Normal and Boss_Battle parties reset selectStageID to the begin stage; other
			// party types keep their current selection.
			if (References._GamerData.selectPartyID == (int)GuardianListCategoryTab.Name.Normal ||
				References._GamerData.selectPartyID == (int)GuardianListCategoryTab.Name.Boss_Battle)
			{
				ANewGDR.AData Table = GameDataRepository.Inst.GetStageTableData(References._GamerData.StageData.BeginStage.StageID);
				References._GamerData.selectStageID = References._GamerData.StageData.BeginStage.StageID;
			}

			ClearData();
			gameObject.SetActive(false);

			// Every retry variant loads the Lobby scene; they differ only in the end type and
			// IsWorld set before this call.
			References.Inst.sceneMgr.LoadLevel( SceneManager.SceneName.Lobby );
		}
	}
}
