/*
 * Draws one stage button on the world map and starts that stage. Init resets the clear markers and
 * fills the button from the stage table and the player's clear record. It returns whether the
 * stage counts as reachable, which RegionInfoUI turns into path visibility. Click stores the
 * selected stage, refusing a hard stage whose normal counterpart has no clear record. StartGame
 * checks that the previous stage is cleared, then sends a Begin request with the party; the
 * response handler stores the run data and loads the stage scene. stageIndex, set during Init, is
 * the ID every later call uses, and IsClick blocks repeated starts while a request is pending.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
//using ABDR.Cache;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	public class StageInfoUI : MonoBehaviour
	{
		public UILabel stageID;
		public UILabel stageIDTuto;
		public UISprite imgae;

		public UISprite NormalFrame;
		public UISprite HardFrame;


		public GameObject PerfactGame;
		public GameObject HardPerfactGame;
		public GameObject GuildDungeonClear;

		public UIButton NormalButton;
		public UIButton HardButton;


		[System.Serializable]
		public class ModeObject
		{
			public GameObject mParent;
			public GameObject mOpen;
			public GameObject mClose;
		}
		/// <summary>
		/// The ID used by clicks and server requests. In general mode it comes from
		/// StageModeUI.GetStageIndex; in guild mode it is the guild stage ID itself.
		/// </summary>
		int stageIndex = 0;

		public ModeObject normal;
		public ModeObject hard;

		/// <summary>
		/// Set when StartGame proceeds and cleared once the Begin response is handled, so a second
		/// tap during the request returns at once.
		/// </summary>
		private bool IsClick = false;

		private bool IsRefersh = false;

		#region APIS
		public int GetStageIndex()
		{
			return stageIndex;
		}
		/// <summary>
		/// Clearing all three markers first keeps a reused button from showing markers left over
		/// from another stage.
		/// </summary>
		public bool Init(int _stageID, int _worldNum, bool _refresh)
		{
			if (PerfactGame != null)
				PerfactGame.SetActive(false);

			if (HardPerfactGame != null)
				HardPerfactGame.SetActive(false);

			if (GuildDungeonClear != null)
				GuildDungeonClear.SetActive(false);

			StageModeUI.StageType test = StageModeUI.StageType.General;
			bool result = false;
			IsRefersh = _refresh;
			if (test == StageModeUI.StageType.General)
			{
				result = InitGeneral(_stageID);
			}
			else
			{
				result = InitGuild(_stageID, _worldNum);
			}
			return result;
		}
		#endregion




		#region inner Methods
		bool InitGeneral(int _stageID)
		{
			IsClick = false;
			stageID.alpha = 1f;
			gameObject.SetActive(true);
			string worldStr = string.Empty;
			string stageStr = string.Empty;

			AData stageTableData =
			  GameDataRepository.Inst.GetStageTableData(_stageID);

			// Integer division gives the world number: a stage_number of 23 yields 2, and 7 yields
			// 0.
			int stageNum = stageTableData.GetValueInt(StageTableKey.stage_number);
			int worldNum = stageNum / 10;







			SetImage(_stageID);

			int stageid = stageTableData.GetValueInt(StageTableKey.stage_number);
			// Stage numbers are zero-padded when the passed stage ID is below 10, so ID 7 with
			// stage_number 7 shows as "07".
			if (_stageID < 10)
			{
				stageStr = "0" + stageid.ToString();
			}
			else
			{
				stageStr = stageid.ToString();
			}

			// For worlds below 10 the label shows the world number plus one, zero-padded: worldNum
			// 2 becomes "03", giving a tutorial label such as "03-07".
			if (worldNum < 10)
			{
				worldStr = "0" + (worldNum + 1).ToString();
			}
			else
			{
				worldStr = worldNum.ToString();
			}


			if (stageIDTuto != null)
			{
				stageIDTuto.text = worldStr + "-" + stageStr;
			}

			stageID.text = "<" + stageStr + ">";
			stageIndex = StageModeUI.GetStageIndex(_stageID);
			GameObject Open = null;
			GameObject Close = null;

			// The current mode decides which ModeObject is visible and which Open and Close
			// objects every later branch toggles.
			if (StageModeUI.stageMode == StageModeUI.StageMode.normal)
			{
				hard.mParent.SetActive(false);
				normal.mParent.SetActive(true);
				Open = normal.mOpen;
				Close = normal.mClose;

				if (NormalFrame != null)
				{
					NormalFrame.spriteName = Define.SpriteName.Normal_Select;
					NormalButton.normalSprite = Define.SpriteName.Normal_Select;

					// The player's last normal stage gets the "last" frame and button sprite
					// instead of the plain selected one.
					if (References._GamerData.StageData.GetNormalLastStage() == stageIndex)
					{
						NormalButton.normalSprite = Define.SpriteName.Normal_Last_Select;
						NormalFrame.spriteName = Define.SpriteName.Normal_Last_Select;
					}
				}
			}
			else
			{
				hard.mParent.SetActive(true);
				normal.mParent.SetActive(false);
				Open = hard.mOpen;
				Close = hard.mClose;
				if (HardFrame != null)
				{
					HardFrame.spriteName = Define.SpriteName.Hard_Select;
					HardButton.normalSprite = Define.SpriteName.Hard_Select;

					if (References._GamerData.StageData.GetHardLastStage() == stageIndex)
					{
						HardFrame.spriteName = Define.SpriteName.Hard_Last_Select;
						HardButton.normalSprite = Define.SpriteName.Hard_Last_Select;
					}
				}
			}
			// Every button starts at 0.9 scale; only the player's current last stage is enlarged
			// to 1.1 below.
			Stage.Clear clearInfo = References._GamerData.StageData.GetStageInfo(stageIndex);
			transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			if (clearInfo == null)
			{
				// With no clear record, stages above Define.Value.LastStage are always locked and
				// greyed to half alpha.
				if(Define.Value.LastStage <  _stageID)
				{

					Open.SetActive(false);
					imgae.gameObject.SetActive(false);
					Close.SetActive(true);
					stageID.alpha = 0.5f;
					return false;
				}
				else
				{
                    int lastclearid = 0;
					bool isLast = false;
					if (StageModeUI.stageMode == StageModeUI.StageMode.normal)
					{
						 lastclearid = References._GamerData.StageData.GetNormalLastStage();
						if (lastclearid == stageIndex)
						{
							isLast = true;
						}
					}
					else
					{
						 lastclearid = References._GamerData.StageData.GetHardLastStage();
						if (lastclearid == stageIndex)
						{
							isLast = true;
						}
					}

						// An uncleared stage is open only when it is the player's last stage in
						// the current mode; every other uncleared stage is locked and returns
						// false.
						if (isLast)
						{
							transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
							Open.SetActive(true);
							imgae.gameObject.SetActive(true);
							Close.SetActive(false);
							return true;
						}
						else
						{
							Open.SetActive(false);
							imgae.gameObject.SetActive(false);
							Close.SetActive(true);
							stageID.alpha = 0.5f;
							return false;
						}
					
				}
			}
			else
			{
				// A cleared stage shows the perfect marker for the current mode only when its
				// clear record is perfect.
				if (StageModeUI.stageMode == StageModeUI.StageMode.normal)
				{
					if (PerfactGame != null)
						PerfactGame.SetActive(clearInfo.IsPerfect == true);
				}
				else
				{
					if (HardPerfactGame != null)
						HardPerfactGame.SetActive(clearInfo.IsPerfect == true);
				}
			}
			Open.SetActive(true);
			imgae.gameObject.SetActive(true);
			Close.SetActive(false);
			return true;
		}


		/// <summary>
		/// Always returns true, so every guild slot counts as reachable for the path display;
		/// whether it is open depends on stage_number.
		/// </summary>
		bool InitGuild(int _stageID, int _worldNum)
		{
			IsClick = false;

			gameObject.SetActive(true);

			GameObject Open = null;
			GameObject Close = null;
			AData guildstageTableData =
			   GameDataRepository.Inst.GetGuildStageTableData(_stageID);

			int stageNum = guildstageTableData.GetValueInt(GuildStageTabelKey.stage_number);

			hard.mParent.SetActive(false);
			normal.mParent.SetActive(true);
			Open = normal.mOpen;
			Close = normal.mClose;

			imgae.spriteName = Define.SpriteName.BoxItem; // 임시로 박스 넣음



			//클리어 체크
			GuildDungeonUI.GuilDungeonData worldData = References._GamerData.mGDDatas[_worldNum - 1];

			// World numbers are 1-based here: world 1 reads mGDDatas[0]. The clear flag is then
			// looked up by the stage ID as a string.
			bool IsClear = worldData.mGuilDungeonCollectionDatas[_stageID.ToString()].IsClearStage;

            if (GuildDungeonClear != null)
				GuildDungeonClear.SetActive(IsClear);

			// Without a NormalFrame the normal mode parent is hidden, even though it was just
			// shown.
			if (NormalFrame != null)
			{
				NormalFrame.spriteName = Define.SpriteName.Guild_Select;
				NormalButton.normalSprite = Define.SpriteName.Guild_Select;
			}
			else
			{
				normal.mParent.SetActive(false);
			}

			stageIndex = _stageID;
			transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			// A positive stage_number opens the slot and shows it padded to two digits, so 3
			// becomes "<03>"; otherwise the slot shows the localized not-open text and stays
			// closed.
			if (stageNum > 0)
			{
				stageID.text = "<" + stageNum.ToString("00") + ">";

				Open.SetActive(true);
				imgae.gameObject.SetActive(true);
				Close.SetActive(false);
			}
			else
			{

				stageID.text = StringTable.Get("$$NoOpen");

				Open.SetActive(false);
				imgae.gameObject.SetActive(false);
				Close.SetActive(true);
			}
			return true;
		}

		/// <summary>
		/// Picks the stage's preview sprite. In hard mode it scans the stage's drop items; in
		/// normal mode it uses a monster icon from the spawn info.
		/// </summary>
		void SetImage(int _StageID)
		{
			int StageID = 0;
			if (StageModeUI.stageMode == StageModeUI.StageMode.hard)
			{
				// Hard-mode rows sit at the normal ID plus Stage.hardModeIndex.
				StageID = _StageID + Stage.hardModeIndex;
            }
			else
			{
				StageID = _StageID;
			}


            AData stageTableData =
						GameDataRepository.Inst.GetStageTableData(StageID);

			if (StageModeUI.stageMode == StageModeUI.StageMode.hard)
			{
				// Drop slots are read from keys drop_item_id_1 through drop_item_id_N. The first
				// item of type 1 decides the icon: its servant's character icon, or the item's own
				// icon when no character row exists.
				for (int i = 0; i < StageTableKey.count_drop_item; ++i)
				{
					int dropItemID = stageTableData.GetValueInt(StageTableKey.drop_item_id + "_" + (i + 1).ToString());

					AData itemTable = GameDataRepository.Inst.GetItemTableData(dropItemID);
					if (dropItemID == 0)
						continue;

					if (itemTable.GetValueInt(ItemTableKey.type) == 1)
					{
						AData characterTable =
					  GameDataRepository.Inst.GetCharacterTableData(itemTable.GetValueInt(ItemTableKey.servant_id));

						if (characterTable == null)
						{
							imgae.spriteName = itemTable.GetValue(ItemTableKey.icon);
						}
						else
						{
							imgae.spriteName = characterTable.GetValue(CharacterTableKey.character_icon);
						}


						return;
					}
				}
				// Reached only when no drop item has type 1.
				imgae.spriteName = Define.SpriteName.BoxItem;
			}
			else
			{
				// Takes the first ArrayList from the spawn lookup and uses its last ID; an ID of 0
				// leaves the current sprite unchanged.
				ArrayList hi = SpawnInfo.GetMobTableIDsByIcon(_StageID)[0] as ArrayList;

				int id = (int)hi[hi.Count - 1];
				if (id != 0)
				{
					AData characterTable =
						  GameDataRepository.Inst.GetCharacterTableData(id);
					imgae.spriteName = characterTable.GetValue(CharacterTableKey.character_icon);
				}
			}
		}

		/// <summary>
		/// Empty party slots (table ID 0) are dropped, so the request carries only real members of
		/// the selected party.
		/// </summary>
		void RequestBegin()
		{
			List<int> party = new List<int>();
			foreach (int tableID in References._GamerData.GetPartyTableIDs(
				References._GamerData.selectPartyID))
			{
				if (tableID != 0)
					party.Add(tableID);
			}

			NetworkProcessor.Inst.Request(
				new Net.Request.Stage.Begin(stageIndex, party),
				OnResponseBegin);
		}

		/// <summary>
		/// On an error response IsClick is cleared so that the player can try again.
		/// </summary>
		void OnResponseBegin(Msg.ResultRequestServer _msg)
		{
			if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
			{
				IsClick = false;
				return;
			}

			References._GamerData.NowTimePass(
				double.Parse(_msg.data["now"].ToJson()));

			JsonData json = _msg.data["user"];
			JsonData ticket = json["ticket"];
			// The ticket count and its update time come from the user.ticket object in the
			// response.
			References._GamerData.GetTicket = int.Parse(ticket["count"].ToString());
			References._GamerData.ticketUTime = double.Parse(ticket["u_time"].ToString());


			References._GamerData.NowTimePass(
				double.Parse(_msg.data["now"].ToJson()));


			// The run's drop item IDs and uuid come from the user.stage object.
			List<int> items = JsonMapper.ToObject<List<int>>(json["stage"]["items"].ToJson());
			string uuid = json["stage"]["uuid"].ToString();

			References._GamerData.SetPayment(_msg);

			References._GamerData.StageData.BeginStage.StageID = this.stageIndex;
			References._GamerData.StageData.BeginStage.SetDropItems(items.ToArray());
			// Any leading or trailing double-quote characters are trimmed from the uuid text
			// before it is stored.
			References._GamerData.StageData.BeginStage.uuID = uuid.Trim(new char[] { '\"' });

			References.Inst.storageData.startStages.Add(stageIndex);

			AData stageTableData = GameDataRepository.Inst.GetStageTableData(stageIndex);
			// The stage row must exist before its scene file name is read and the level is loaded.
			Util.CheckCondition(!(stageTableData == null));
			string sceneFileName = stageTableData.GetValue(StageTableKey.SceneFile);

			References.Inst.sceneMgr.LoadLevel(sceneFileName);

			// Cleared after the scene load is requested, so the guard holds for the whole response
			// handling.
			IsClick = false;
		}
		#endregion



		#region NGUI Callbacks
		#region UIButtonClick등에 필요한 클릭
		/// <summary>
		/// Dispatches to the general or guild click handler based on the stage type set just below.
		/// </summary>
		public void Click()
		{

			StageModeUI.StageType test = StageModeUI.StageType.General;

			if (test == StageModeUI.StageType.General)
			{
				ClickGeneralStage();
			}
			else
			{
				ClickGuildDungeon();
			}

		}


		/// <summary>
		/// 일반 스테이지 클릭
		/// </summary>
		void ClickGeneralStage()
		{
			// In hard mode a click is refused with a message until the normal counterpart has a
			// clear record; hard stage hardModeIndex + 5, for example, needs normal stage 5.
			if (StageModeUI.stageMode == StageModeUI.StageMode.hard)
			{
				if (References._GamerData.StageData.GetStageInfo(stageIndex - Stage.hardModeIndex) == null)
				{
					References.Inst.sysMsgUI.Show(StringTable.Get("$$ClearNormalStage"));
					return;
				}
			}

			// The chosen stage is kept in gamer data, where LobbyWorldSwitcher.GetNextStage reads
			// it.
			References._GamerData.selectStageID = this.stageIndex;
			
		}
		/// <summary>
		/// 길드던전 스테이지 클릭
		/// </summary>
		void ClickGuildDungeon()
		{
			// A guild click hands the stage ID to the bonus event level panel and opens it.
			LobbySceneLogic.Inst.contentUpperObject.mBonusEventLevelUI.SetStageId(this.stageIndex);
			LobbySceneLogic.Inst.contentUpperObject.mBonusEventLevelUI.Show(25);



		}

		#endregion
		/// <summary>
		/// IsClick is set before the checks, so overlapping calls cannot send two Begin requests.
		/// </summary>
		public void StartGame()
		{
			if(IsClick)
			{
				return;
			}
			IsClick = true;

			// Each stage after the first of its mode needs the previous stage cleared in the same
			// mode: hard stage hardModeIndex + 3 needs hardModeIndex + 2, and normal stage 5 needs
			// 4.
			if (stageIndex > Stage.hardModeIndex + 1)
			{
				if (References._GamerData.StageData.IsClearHardStage(stageIndex - 1) == false)
				{
					return;
				}
			}
			else if (stageIndex > 1 && stageIndex < Stage.hardModeIndex)
			{
				if (References._GamerData.StageData.IsNormalClearStage(stageIndex - 1) == false)
				{
					return;
				}
			}
            AData stageTableData =
				                    GameDataRepository.Inst.GetStageTableData(stageIndex);
			 // No request is sent when the stage has no table row.
			 if( stageTableData == null)
				return;
			RequestBegin();

		}
		#endregion
	}
}
