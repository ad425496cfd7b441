/*
 * Runs the results screen shown when a battle ends. OnStart restores normal time scale and calls
 * Init, which loads the current stage's table row, resets the banner to the victory state and goes
 * through SaveResult into RequestEndStage. That method branches on the selected party ID: it
 * either sends an end-of-content request to the server or fills a PvP or endless panel straight
 * away. Most server callbacks check the error, activate Result, run SetEffect and hand the
 * response to one of four sub-panels. endType is shared state, so SetStar or SetEnd must run
 * before SetEffect for the matching banner effect to play, and OnEnd undoes what SetEffect and the
 * character coroutines created.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using Torvaria.ServerDataScheme;
using Torvaria;

namespace Torvaria
{
    public class GameEndUI : ABaseGameEndUI {

		/// <summary>
		/// The four sub-panels; SetObject hides all of them so that only the one picked by the
		/// request branch or its server callback is shown.
		/// </summary>
		public NormalStageEndUI mNormalStageEndUI;
		
		public WorldBossEndUI mWorldBossEndUI;
		
		public GuildDungeonEndUI mGuildDungeonEndUI;

		public PvPEndUI mPvPEndUI;

		public GameObject mBtns;

		public UILabel Gold;
		public UILabel ClearTime;
		public UILabel Level;
		public UILabel Exp;
		public UILabel GuildShopPoint;
		public UILabel Floor;
		public UILabel FloorLabel;
		public UILabel PreRanking;
		public UILabel Ranking;

		public GameObject TeamExpObject;
		public GameObject GuildPointObject;
		public GameObject GoldObject;
		public GameObject FloorObject;
		public GameObject RankingObject;
		public GameObject StarObject;

		public UISprite ExpBar;
		public UISprite ExpBG;

		public GameObject EndObj;
		public GameObject[] Ends;
		public GameObject VictoryObj;
		public GameObject[] Victorys;
		public GameObject starRoot;
		public GameObject[] Stars;

		public ServantSlotUI[] ServantSlots;
		public ServantSlotUI[] PvPServantSlots;
		public GameObject ItemIcon;

		public GameObject GuildCollectionIcon;
		public GuildCollectionSlot mGuildCollectionSlot;

		public GameObject MyTeam;
		public GameObject OpponetTeam;

		public GameObject ItemFied;
		public GameObject GuildCollection;
		public GameObject BossHPBar;

		public GameObject FirstVictory;
		public GameObject Result;
		
		public GameObject ItemPrefab;

		public Transform StartCharPos;

		public UIGrid GuildCollectionGuid;
		public UIScrollView ItemView;
		public UIScrollView GuildCollectionView;
		
		public GameObject GuardianInfoNew;

		public UILabel MoveLobbyLabel;
		public UILabel MoveBattlefieldLabel;
		public UILabel MoveGuardianListLabel;
		public UILabel MoveStageLabel;
		public UILabel MoveNextStageLabel;
		public UILabel PreRankingLabel;
		public UILabel RankingLabel;
		public UILabel OpponetInfoLabel;

		/// <summary>
		/// Seconds CoroutineAppearCharacter waits, after clearing StartCharPos, before spawning the
		/// character; zero or less skips the wait.
		/// </summary>
		public float DelayCharDir = 1.0f;
		/// <summary>
		/// Clip names played in sequence on the spawned character, with the last one set to loop;
		/// null or empty disables the character sequence in CoroutineSetResult.
		/// </summary>
		public string[] CharDirAnimations;

		public GameObject victoryEffect;
		public GameObject victoryBackEffect;
		public GameObject fireworkEffect;
		public GameObject startEffect;

		public GameObject[] startEffects;
		public Transform victroyPos;
		public Transform fireworkPos1;
		public Transform fireworkPos2;

		/// <summary>
		/// Set by Init (Victory), SetEnd (End) or SetStar (Star) and read by SetEffect; Star makes
		/// SetEffect spawn only the fireworks.
		/// </summary>
		private EndType endType;

		private int StageGold;
		/// <summary>
		/// Opponent rank shown by the PvP panels; the friend-fight branch passes it on without
		/// assigning it.
		/// </summary>
		private int MatchRanking;
		/// <summary>
		/// Value sent with the stage-end request and later turned into stars by SetStar; in hell
		/// mode it holds the GetTimeStarCount result instead of a death count.
		/// </summary>
		private int DieCount;
		/// <summary>
		/// Item ID to total count gathered by EndlessDungeonDropItem, each drop adding 2;
		/// ResponseEndlessEnd sends one request per entry.
		/// </summary>
		private Dictionary<int, int> mItems = new Dictionary<int, int>();
		
		/// <summary>
		/// Table row for the current stage, loaded in Init only when CurrentStageID is above zero,
		/// so otherwise it keeps its previous value or stays null; gold, exp and need_enter_point
		/// are read from it.
		/// </summary>
		Fensanix.ANewGDR.AData CurStageTable;
		
		/// <summary>
		/// Opponent servants for the PvP slots, set by the PvP and superior PvP branches of
		/// RequestEndStage.
		/// </summary>
		Servant[] PvPParty;

		/// <summary>
		/// Spawned copy of the player's character; OnEnd destroys it and clears the reference.
		/// </summary>
		GameObject Character;
		
		/// <summary>
		/// Raw seconds stored by SetTime and read by GetTimeStarCount, so SetTime must run first.
		/// </summary>
		float StageClearTime;

		/// <summary>
		/// Colliders of the item icons added by AddIcon; SetPostion enables them once the icon
		/// animations have had time to play.
		/// </summary>
		List<BoxCollider> ItemColliders = new List<BoxCollider>();

		Torvaria.GuildDungeonUI.GuilDungeonCollectionData mCollectionData;

		/// <summary>
		/// Guild skill multipliers read in SaveResult before the request goes out; GoldValue adds
		/// the bonus part of the gold label and ExpValue is passed to each servant slot.
		/// </summary>
		float GoldValue;

		float ExpValue;

		/// <summary>
		/// Formatted clear time captured in RequestEndStage for the normal-stage panel.
		/// </summary>
		string TimeText;
		
		private enum EndType
		{
			Victory,
			End,
			Star,
		}

		/// <summary>
		/// Waits one second, then starts the character sequence only when clip names are
		/// configured.
		/// </summary>
		IEnumerator CoroutineSetResult()
		{
			yield return new WaitForSeconds(1f);
			if (CharDirAnimations != null && CharDirAnimations.Length > 0)
				StartCoroutine(CoroutineAppearCharacter());
		}
		/// <summary>
		/// Destroys whatever sits under StartCharPos, waits DelayCharDir and builds a new character
		/// from the player's table data under that transform. The first clip plays at once and
		/// CoroutineNextCharAnim chains the rest, each scheduled after the previous clip's length.
		/// Example with clips A, B, C: A plays, after A's length B plays, after B's length C plays
		/// and is set to loop, and the call for index 3 ends at once.
		/// </summary>
		IEnumerator CoroutineAppearCharacter()
		{
			foreach (Transform child in StartCharPos)
			{
				// Deactivating first hides the child right away, as Destroy only takes effect at
				// the end of the frame.
				child.gameObject.SetActive(false);
				GameObject.Destroy(child.gameObject);
			}
			if (DelayCharDir > 0)
				yield return new WaitForSeconds(DelayCharDir);
			var aa = ActionAgentHelper.Create(ActionAgent.Get(References.Inst.pc.PlayerGameObject).TableData, StartCharPos);
			Character = aa.gameObject;
			((aa.GetAC()) as ActionController)._MovingAnimation.SetActive(false);
			Animation anim = Character.GetComponent<Animation>();
			anim.Play(CharDirAnimations[0]);
			StartCoroutine(CoroutineNextCharAnim(anim, 1, anim[CharDirAnimations[0]].length));
			// With a single clip this sets it to loop at once, and the chained coroutine for index
			// 1 stops immediately.
			CheckLastAnim(anim, 0);
		}
		/// <summary>
		/// The bounds check comes before the wait, so the chain ends without delay once every clip
		/// has played.
		/// </summary>
		IEnumerator CoroutineNextCharAnim(Animation _anim, int _index, float _delay)
		{
			if (_index >= CharDirAnimations.Length)
				yield break;

			yield return new WaitForSeconds(_delay);

			_anim.Play(CharDirAnimations[_index]);

			CheckLastAnim(_anim, _index);

			StartCoroutine(CoroutineNextCharAnim(_anim, _index + 1, _anim[CharDirAnimations[_index]].length));
		}
		/// <summary>
		/// Only the clip at the last index is switched to looping, so the sequence ends on a
		/// repeating clip.
		/// </summary>
		void CheckLastAnim(Animation _anim, int _index)
		{
			if (_index != CharDirAnimations.Length - 1)
				return;

			_anim[CharDirAnimations[_index]].wrapMode = WrapMode.Loop;
		}

		// Use this for initialization
		protected override void OnStart()
		{
			// WaitForSeconds uses scaled time, so the delayed effect, icon and gauge coroutines
			// would not advance if the battle left the time scale at zero.
			Time.timeScale = 1.0f;
			References2D.Inst.refInGameUI.cinematicUI.EndCinematic();
            ItemColliders = new List<BoxCollider>();
			BossHPBar.SetActive(false);
			FirstVictory.SetActive(false);
			Init();
		}

		private void Start()
		{
			// Start fills the button captions from the string table; the request flow begins in
			// OnStart.
			SetLabel();
		}

		void SetLabel()
		{
			MoveLobbyLabel.text = StringTable.Get("$$MoveLobby");
			MoveBattlefieldLabel.text = StringTable.Get("$$MoveWorld");
			MoveGuardianListLabel.text = StringTable.Get("$$GuardianList");
			MoveStageLabel.text = StringTable.Get("$$MoveStage");
			MoveNextStageLabel.text = StringTable.Get("$$NextBattle");
		}

		/// <summary>
		/// Returns true when the player object can no longer act; otherwise returns true only while
		/// its HP is above zero.
		/// </summary>
		protected override bool IsValid()
		{
			if (!ActionAgent.IsActable(References.Inst.pc.PlayerGameObject))
			{
				return true;
			}
			return ActionAgent.Get(References.Inst.pc.PlayerGameObject)._Stat.HP > 0.0f;
		}

		protected override string GetCharacterVoicePath(Fensanix.ANewGDR.AData _td)
		{
			return _td.GetValue(CharacterTableKey.voice_succeed);
		}

		/// <summary>
		/// Waits the sum of both delays, hides FirstVictory and runs Init again, which repeats the
		/// whole end request through SaveResult.
		/// </summary>
		IEnumerator CoroutineSwitch(float _delay, float _moredelay)
		{
			yield return new WaitForSeconds(_delay + _moredelay);

			FirstVictory.SetActive(false);
			
			Init();
		}

		/// <summary>
		/// Tears down what the screen created and restores the in-game UI that SetEffect changed:
		/// the auto-battle effect is shown again and the next camera is turned off.
		/// </summary>
		protected override void OnEnd()
		{
			if (Character != null)
			{
				Character.SetActive(false);
				GameObject.Destroy(Character);
				Character = null;
			}

			ClearIcon();
			References2D.Inst.refInGameUI.autoBattleOnEffectPos.gameObject.SetActive(true);
			References2D.Inst.pem.Release();
			References2D.Inst.refInGameUI.nextCamera.SetActive(false);
			FirstVictory.SetActive(false);
			Result.SetActive(false);
		}

		/// <summary>
		/// Spawns an item icon under _slot and animates it to x = 125 × _index, so icons sit 125
		/// units apart (index 3 ends at x = 375). The icon's collider is recorded so SetPostion can
		/// enable it later.
		/// </summary>
		void AddIcon(int _index, int _itemid, int Count, Transform _slot)
		{
			GameObject kt = Fensanix.Util.InstantiatePrefab(ItemIcon, _slot);
			ItemAnimtion animation = kt.GetComponent<ItemAnimtion>();
			animation.mItem.InitData(_itemid, Count, false);
			BoxCollider itemcollider = animation.mItem.gameObject.GetComponent<BoxCollider>();
			animation.SetPosAnimtion(new Vector3[] { new Vector3((125 * _index), 0, 0) });
			ItemColliders.Add(itemcollider);
		}

		/// <summary>
		/// Spawns and shows a guild collection icon, passing 0 as the previous count.
		/// </summary>
		void AddCollectionIcon(int _tableid, int _MaxCount, int _Count, Transform _slot)
		{
			GameObject kt = Fensanix.Util.InstantiatePrefab(GuildCollectionIcon, _slot);
			kt.SetActive(true);
			GuildCollectionSlot sl = kt.GetComponent<GuildCollectionSlot>();
			sl.SetData(_tableid, _MaxCount, _Count, 0, true);
		}

		/// <summary>
		/// Removes the effects that SetEffect and VictoryEffect spawned under the victory and
		/// firework anchors.
		/// </summary>
		void ClearIcon()
		{
			foreach (Transform child in victroyPos)
			{
				GameObject.Destroy(child.gameObject);
			}
			foreach (Transform child in fireworkPos1)
			{
				GameObject.Destroy(child.gameObject);
			}
			foreach (Transform child in fireworkPos2)
			{
				GameObject.Destroy(child.gameObject);
			}
		}

		void ClearSlot()
		{
			foreach (ServantSlotUI slot in ServantSlots)
			{
				slot.SetPartyActive(false);
			}
		}

		/// <summary>
		/// Shows the buttons and hides all four sub-panels before any branch picks one. If a system
		/// UI is the current state, EndUI is recorded as the previous state so the system UI stays
		/// current; otherwise EndUI becomes current.
		/// </summary>
		void SetObject()
		{
			mBtns.SetActive(true);
			mNormalStageEndUI.Hide();
			mGuildDungeonEndUI.Hide();
			mWorldBossEndUI.Hide();
			mPvPEndUI.Hide();
			if(References.UIStatu == References.UIBack.SystemUI)
			{
				References.PerUIStatu = References.UIBack.EndUI;
			}
			else
			{
				References.UIStatu = References.UIBack.EndUI;
			}
		}

		/// <summary>
		/// Resets the banner to the victory state before any result arrives; SetStar or SetEnd may
		/// replace it later.
		/// </summary>
		void Init()
		{
			if (References._GamerData.StageData.CurrentStageID > 0)
			{
				CurStageTable = GameDataRepository.Inst.GetStageTableData(References._GamerData.StageData.CurrentStageID);
			}
			endType = EndType.Victory;
			VictoryObj.SetActive(true);
			EndObj.SetActive(false);
			starRoot.SetActive(false);

			// Starts the request chain; it comes after the stage table lookup because the response
			// handlers read CurStageTable.
			SaveResult();
		}

		/// <summary>
		/// Plays the banner effect for the current endType, then fireworks at both anchors for
		/// every type. It also hides the auto-battle effect and enables the next camera, which
		/// OnEnd reverses.
		/// </summary>
		void SetEffect()
		{
			if (endType == EndType.Victory)
			{
				VictoryEffect();
			}
			else if (endType == EndType.End)
			{
				EndEffect();
			}

			Fensanix.Util.InstantiatePrefab(fireworkEffect, fireworkPos1);
			Fensanix.Util.InstantiatePrefab(fireworkEffect, fireworkPos2);			

			References2D.Inst.refInGameUI.autoBattleOnEffectPos.gameObject.SetActive(false);
			References2D.Inst.pem.Release();
			References2D.Inst.refInGameUI.nextCamera.SetActive(true);
		}

		/// <summary>
		/// Reads the battle time in seconds, stores it in StageClearTime and formats it as minutes
		/// and seconds. Example: 125.7 s gives 2.095 minutes, truncated to 2, and 5.7 seconds,
		/// which the "00" format rounds to 06, so "02 : 06". Minutes are capped at 99 before
		/// truncation.
		/// </summary>
		string SetTime()
		{
			float timeToTime = InfoAgent._Time;

			StageClearTime = timeToTime;

			float Minute = timeToTime / 60.0f;
			if (Minute > 99.0f)
				Minute = 99.0f;
			float second = timeToTime % 60.0f;
			Minute = (float)System.Math.Truncate(Minute);
			string time = Minute.ToString("00") + " : " + second.ToString("00");
			return time;
		}

		/// <summary>
		/// Maps the clear time to a value that SetStar treats as a death count: up to 40 s gives 0
		/// (three stars), above 40 and up to 80 gives 2 (two stars), above 80 gives 3 (one star).
		/// </summary>
		int GetTimeStarCount()
		{
			if (StageClearTime <= 40)
			{
				return 0;
			}
			else if(StageClearTime > 40 && StageClearTime <= 80)
			{
				return 2;
			}
			else
			{
				return 3;
			}
		}


		/// <summary>
		/// Starts the gauge animation, which reads CurStageTable, so the stage table must already
		/// be loaded.
		/// </summary>
		void SetLevel()
		{
			// 경험치바
			StartCoroutine(CoroutineExpGaugeAnim());
		}

		/// <summary>
		/// Sends or shows the end result according to selectPartyID; an ID that matches no branch
		/// leaves the buttons shown and Result still hidden.
		/// </summary>
		void RequestEndStage()
		{
			string StageuuID = References._GamerData.StageData.BeginStage.uuID;
			SetObject();
			SetStageBtn();
			if (References._GamerData.selectPartyID == 1
				|| References._GamerData.selectPartyID == 2
				|| References._GamerData.selectPartyID == 30)
			{
				// The death count becomes the star input for these stage parties.
				DieCount = References.GetDeathCount();
				int ID = References._GamerData.selectStageID;
				TimeText = SetTime();

                // Hard-mode IDs are offset by hardModeIndex, so the offset is removed before
                // comparing with MamanStage; a match forces 0 deaths, which SetStar turns into
                // three stars.
                if (StageSelectUI.stageMode == StageSelectUI.StageMode.hard)
                {
                    ID -= Stage.hardModeIndex;
                }
				if (ID == Define.Value.MamanStage)
				{
					DieCount = 0;
				}

				// Checked after the MamanStage override, so in hell mode the time-based value
				// always wins.
				if (StageSelectUI.stageMode == StageSelectUI.StageMode.hell)
				{
					DieCount = GetTimeStarCount();
				}
				
                // Stages 5, 15 and 21 that are not yet cleared go through SpecialStep with the
                // current stage ID; the rest send the begun stage's uuID to End. Both requests
                // reply to OnResponseEndStage.
                if (IsSpecialStep())
                {
                    NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Stage.SpecialStep(References.CurrentStageID, DieCount), OnResponseEndStage);
                }
                else
                    NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Stage.End(StageuuID, DieCount), OnResponseEndStage);
			}
			else if (References._GamerData.selectPartyID == 4)
			{
				// PvP results need no server round trip here; the panel is filled at once.
				PvPParty = References._GamerData.matchPlayer.mParty;
				if (!References._GamerData.IsFriendFight)
				{
					int score = 0;
					int userNum = 0;
					int Rank = 0;
					userNum = References._GamerData.matchPlayer.mUserNum;
					Rank = References._GamerData.matchPlayer.mRank;
					score = References._GamerData.userNum;
					MatchRanking = Rank;

					Result.SetActive(true);
					SetEffect();
					mPvPEndUI.ShowPvP(MatchRanking, SetTime());

				}
				else
				{
					// Friend fights reuse whatever MatchRanking already holds.
					Result.SetActive(true);
					SetEffect();
					mPvPEndUI.ShowFriendPvP(MatchRanking, SetTime());
				}
			}
			else if (References._GamerData.selectPartyID >= ContentsInfoTableKey.SuperPvPAttack && References._GamerData.selectPartyID < ContentsInfoTableKey.SuperPvPAttack + ContentsInfoTableKey.superpvp_party_count)
			{
				// The range covers IDs from SuperPvPAttack up to but not including SuperPvPAttack
				// + superpvp_party_count. Only the first opponent party's servants are kept for
				// the slots.
				int score = 0;
				int userNum = 0;
				int Rank = 0;
				userNum = References._GamerData.SuperiorMatchPlayer.mUserNum;
				Rank = References._GamerData.SuperiorMatchPlayer.mRank;
				score = References._GamerData.userNum;
				PvPParty = References._GamerData.SuperiorMatchPlayer.mPartys[0].mServants;
				MatchRanking = Rank;
				Result.SetActive(true);
				SetEffect();
				mPvPEndUI.ShowSuperiorPvP(MatchRanking, SetTime());
			}
			else if (References._GamerData.selectPartyID >= 6 && References._GamerData.selectPartyID <= 15)
			{
				// Only the Bonus and Training stage types send a request; any other type in this
				// range shows nothing.
				if ((GamerData.StageType)(References._GamerData.stageType) == GamerData.StageType.Bonus)
				{
					NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Daily.BounsStageEnd(References._GamerData.selectPartyID, References._GamerData.contentSlot, StageuuID), OnResponseEndContentStage);
				}
				else if ((GamerData.StageType)(References._GamerData.stageType) == GamerData.StageType.Training)
				{
					NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Daily.TrainingStageEnd(References._GamerData.selectPartyID, References._GamerData.contentSlot, StageuuID), OnResponseEndContentStage);
				}
			}
			else if (References._GamerData.selectPartyID >= 16 && References._GamerData.selectPartyID <= 17)
			{
				// Endless results are shown locally; SetEnd runs before SetEffect, so the end
				// banner effect plays.
				SetEnd();
				int floor = References._GamerData.infiniteRecord.floor;
				int time = (int)References._GamerData.infiniteRecord.time;

				Result.SetActive(true);
				SetEffect();
				mWorldBossEndUI.ShowUD(SetTime());
			}
			else if (References._GamerData.selectPartyID == 25)
			{
				// The guild dungeon end request carries the guild number, area ID and stage uuID.
				NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Guild.GuildDungeon.end(References._GamerData.myGuild.mNum, References._GamerData.selectGuildAreaID, References._GamerData.selectGuildStageuuID), ResponseGuildDungeonEnd);
			}
			else if (References._GamerData.selectPartyID == 24)
			{
				SetEnd();
				int AreaID = References._GamerData.selectGuildAreaID;
				string StageID = References._GamerData.selectGuildStageuuID;
				// The points sent are the guild record's world boss points minus mMyWorldPoint;
				// for example, 1500 and 1200 send 300. SetEnd ran first, so the callback's
				// SetEffect plays the end effect.
				int point = References._GamerData.myGuild.mMyGuildRecord.mWorldBossPoint - References._GamerData.myGuild.mMyWorldPoint;
				NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Guild.WorldBoss.end(References._GamerData.myGuild.mNum, AreaID, StageID, point), OnResponWorldBossStage);
			}
			else if (References._GamerData.selectPartyID == 27)
			{
				NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Mission.Clear(References._GamerData.mSelectMission.mId, 0), OnResponMission);
			}
		}

		/// <summary>
		/// Sums the list; an empty list gives 0.
		/// </summary>
		int GetScore(List<int> _Scores)
		{
			int scores = 0;
			for (int i = 0; i < _Scores.Count; i++)
			{
				scores += _Scores[i];
			}
			return scores;
		}

		/// <summary>
		/// Skips the reload when the login scene is already current.
		/// </summary>
		void GoLogin(params object[] _params)
		{
			if (References.Inst.sceneMgr.CurLevel.sceneName != SceneManager.SceneName.Login)
				References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Login);
		}

		void GoLobby(params object[] _params)
		{
			References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Lobby);
		}

		/// <summary>
		/// On failure, a timeout sends the player to login, and a not-joined error clears the
		/// stored guild number before returning to the lobby; other errors just return. On success
		/// the world boss panel is filled from the response.
		/// </summary>
		void OnResponWorldBossStage(Torvaria.Msg.ResultRequestServer _msg)
		{
			if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				if (_msg.result == Define.ServerResult.ERR_FAILED_ALREADY_TIMEOUT)
				{
					References.Inst.sysMsgUI.Show(Define.ServerResult.ERR_FAILED_ALREADY_TIMEOUT, GoLogin);
				}
				if (_msg.result == Define.ServerResult.ERR_FAILED_GUILD_NOT_JOIN)
				{
					References._GamerData.myGuild.mNum = 0;
					References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildError_AlreadyOut"), GoLobby);
				}
				return;
			}
			Result.SetActive(true);
			SetEffect();
			mWorldBossEndUI.ShowWorldBoss(_msg, SetTime());
		}

		/// <summary>
		/// Uses the same error handling as the world boss callback, then fills the guild dungeon
		/// panel.
		/// </summary>
		void ResponseGuildDungeonEnd(Torvaria.Msg.ResultRequestServer _msg)
		{
			if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				if (_msg.result == Define.ServerResult.ERR_FAILED_ALREADY_TIMEOUT)
				{
					References.Inst.sysMsgUI.Show(Define.ServerResult.ERR_FAILED_ALREADY_TIMEOUT, GoLogin);
				}
				if (_msg.result == Define.ServerResult.ERR_FAILED_GUILD_NOT_JOIN)
				{
					References._GamerData.myGuild.mNum = 0;
					References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildError_AlreadyOut"), GoLobby);
				}
				return;
			}
			Result.SetActive(true);
			SetEffect();
			mGuildDungeonEndUI.ShowGuildDungeon(_msg, SetTime());
		}

		void OnResponMission(Torvaria.Msg.ResultRequestServer _msg)
		{
			if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				return;
			}
			Result.SetActive(true);
			SetEffect();
			mNormalStageEndUI.ShowMission(_msg, CurStageTable, mBtns, SetTime());
		}
		/// <summary>
		/// Stage data is updated from the response before stars are decided. Stars are shown only
		/// when the begun stage ID is below 3000 or above 9000; otherwise endType stays Victory.
		/// Because SetStar runs first, a star result makes SetEffect skip the victory effect.
		/// </summary>
		void OnResponseEndStage(Torvaria.Msg.ResultRequestServer _msg)
		{
			if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				return;
			}
			Result.SetActive(true);

			// 스테이지 갱신
			References2D.Inst.playerLevelUpDescUI.SetTutorial();
			References._GamerData.StageData.SetStage(_msg);

			{
				if (References._GamerData.StageData.BeginStage.StageID < 3000
					||   References._GamerData.StageData.BeginStage.StageID > 9000)
				{
					SetStar(DieCount);
				}
			}
			SetEffect();
			mNormalStageEndUI.ShowNormal(_msg, CurStageTable, TimeText, mBtns, this);
		}

		void OnResponseEndEndless(Torvaria.Msg.ResultRequestServer _msg)
		{
			if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				return;
			}
			Result.SetActive(true);
			SetEffect();
			mWorldBossEndUI.ShowUD(_msg, SetTime());
		}

		/// <summary>
		/// Looks up the table row at 40000 plus the stage number and, for slots 1 through
		/// count_item_id, reads drop_item_id_N. Each ID is appended to _Items twice, added to the
		/// inventory as 2 temporary items and added to mItems. Example: slots 1 and 2 both holding
		/// item 7 leave mItems[7] = 4.
		/// </summary>
		void EndlessDungeonDropItem(ref List<int> _Items, int _Stage)
		{
			var frtd = GameDataRepository.Inst.GetUDTableData(40000 + _Stage);
			for (int i = 1; i <= UnlimitedDungeonStageTableKey.count_item_id; i++)
			{
				var id = frtd.GetValueInt(UnlimitedDungeonStageTableKey.drop_item_id + "_" + i.ToString());
				_Items.Add(id);_Items.Add(id);
				References._GamerData.Inven.AddTempItem(id, 2);
				if (!mItems.ContainsKey(id))
				{
					mItems.Add(id, 2);
				}
				else
				{
					mItems[id] += 2;
				}
			}
		}

		/// <summary>
		/// Fills the contents panel first; afterwards only Bonus stages update the content entry
		/// data from the response.
		/// </summary>
		void OnResponseEndContentStage(Torvaria.Msg.ResultRequestServer _msg)
		{
			if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				return;
			}
			Result.SetActive(true);
			SetEffect();
			mNormalStageEndUI.ShowContents(_msg, CurStageTable, mBtns, SetTime());
			
			if ((GamerData.StageType)(References._GamerData.stageType) == GamerData.StageType.Bonus)
			{
				References._GamerData.SetContentsEnter(_msg);
			}
			else if ((GamerData.StageType)(References._GamerData.stageType) == GamerData.StageType.Training)
			{
			}
		}

		/// <summary>
		/// Shows the player's party: slots whose party entry is 0 or less are hidden, and the
		/// others are filled from the servant with that table ID. The party array must not be
		/// longer than ServantSlots.
		/// </summary>
		void EndGame()
		{
			Result.SetActive(true);
			MyTeam.SetActive(true);
			SetTime();
			SetEffect();
			SetItem();

			Party ConnectParty = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);
			for (int i = 0; i < ConnectParty.party.Length; i++)
			{
				if (ConnectParty.party[i] <= 0)
				{
					ServantSlots[i].SetPartyActive(false);
					continue;
				}
				Servant Tag = References._GamerData.GetServantByTableID(ConnectParty.party[i]);
				ServantSlots[i].Init(Tag, true);
			}
			Level.text = "Lv." + References._GamerData.teamLevel.ToString();
		}

		/// <summary>
		/// Fills the opponent slots from PvPParty and hides null or non-positive entries; PvPParty
		/// must be set and no longer than PvPServantSlots.
		/// </summary>
		void SetOpponetTeam()
		{
			ItemFied.SetActive(false);
			GoldObject.SetActive(false);
			OpponetTeam.SetActive(true);
			Party ConnectParty = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);
			for (int i = 0; i < PvPParty.Length; i++)
			{
				if (PvPParty[i] == null || PvPParty[i].tableID <= 0)
				{
					PvPServantSlots[i].SetPartyActive(false);
					continue;
				}
				PvPServantSlots[i].Init(PvPParty[i], true);
			}
		}

		void OnResponseEndSuperiorPvP(Torvaria.Msg.ResultRequestServer _msg)
		{
			if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				return;
			}
			Result.SetActive(true);
			SetEffect();
			mPvPEndUI.ShowSuperiorPvP(MatchRanking, SetTime());
		}

		void OnResponseEndPvP(Torvaria.Msg.ResultRequestServer _msg)
		{
			if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				return;
			}
			Result.SetActive(true);
			SetEffect();
			mPvPEndUI.ShowPvP(MatchRanking, SetTime());
		}

		/// <summary>
		/// Turns a death count into stars: 0 or less gives 3, 1 or 2 gives 2, 3 or more gives 1.
		/// The first Star entries are shown and the rest hidden, so Stars needs at least three
		/// entries, and StarEffect staggers an effect on each shown star.
		/// </summary>
		void SetStar(int _DieNum)
		{
			endType = EndType.Star;
			VictoryObj.SetActive(false);
			EndObj.SetActive(false);
			starRoot.SetActive(true);
			int Star = 3;

			if (_DieNum <= 2 && _DieNum >= 1)
			{
				Star = 2;
			}
			if(_DieNum >=3)
            {
				Star = 1;
            }
			for (int i = 0; i < Star; i++)
			{
				Stars[i].SetActive(true);
			}

			for (int i = Star; i < Stars.Length; i++)
			{
				Stars[i].SetActive(false);
			}
			StarEffect(Star);
		}

		void SetEnd()
		{
			endType = EndType.End;
			VictoryObj.SetActive(false);
			EndObj.SetActive(true);
		}

		/// <summary>
		/// Delays star i by the tween duration times (i + 1): with 0.3 s, the effects fire at 0.3,
		/// 0.6 and 0.9 s.
		/// </summary>
		void StarEffect(int _Count)
		{
			for (int i = 0; i < _Count; i++)
			{
				TweenScale tween = Stars[i].GetComponent<TweenScale>();
				float StarTime = 0;
				float Time = tween.duration;
				StarTime += Time + (Time * i);
				StartCoroutine(StarEffect(i, Stars[i].transform, StarTime));
			}

		}

		/// <summary>
		/// Each banner piece i gets the back effect after duration × (i + 1). lastTime sums these
		/// delays, so with three pieces of 0.2 s the pieces fire at 0.2, 0.4 and 0.6 s and the main
		/// effect at 1.2 + 0.5 = 1.7 s.
		/// </summary>
		void VictoryEffect()
		{
			float lastTime = 0;
			for (int i = 0; i < Victorys.Length; i++)
			{
				TweenScale tween = Victorys[i].GetComponent<TweenScale>();
				float StarTime = 0;
				float Time = tween.duration;
				StarTime = Time + (Time * i);
				lastTime += StarTime;
				StartCoroutine(SetEffect(Victorys[i].transform, StarTime, victoryBackEffect, "UIFX", true, GUIACType.snd_Star));
			}

			StartCoroutine(SetEffect(victroyPos, lastTime + 0.5f, victoryEffect, "UIFX", true, GUIACType.snd_Star));
		}

		/// <summary>
		/// Uses the same timing as VictoryEffect, applied to the end banner pieces, with the main
		/// effect placed under EndObj.
		/// </summary>
		void EndEffect()
		{
			float lastTime = 0;
			for (int i = 0; i < Ends.Length; i++)
			{
				TweenScale tween = Ends[i].GetComponent<TweenScale>();
				float StarTime = 0;
				float Time = tween.duration;
				StarTime = Time + (Time * i);
				lastTime += StarTime;
				StartCoroutine(SetEffect(Ends[i].transform, StarTime, victoryBackEffect, "UIFX", true, GUIACType.snd_Star));
			}

			StartCoroutine(SetEffect(EndObj.transform, lastTime + 0.5f, victoryEffect, "UIFX", true, GUIACType.snd_Star));
		}

		/// <summary>
		/// After the delay, spawns the effect under _Trans, plays the sound when asked and moves
		/// the spawned hierarchy onto the named layer.
		/// </summary>
		IEnumerator SetEffect(Transform _Trans, float _Time, GameObject _Effect, string _Layers, bool _Sound, GUIACType _Type)
		{
			yield return new WaitForSeconds(_Time);

			GameObject Effect = Fensanix.Util.InstantiatePrefab(_Effect, _Trans);
			if (_Sound)
				ReferencesSound.Inst.Play(_Type);
			References.ChangeLayersRecursively(Effect.transform, _Layers);
		}

		/// <summary>
		/// Reads startEffects[_Index], so that array needs an entry for each star shown.
		/// </summary>
		IEnumerator StarEffect(int _Index, Transform _StarTrans, float _Time)
		{
			yield return new WaitForSeconds(_Time);

			GameObject Effect = Fensanix.Util.InstantiatePrefab(startEffects[_Index], _StarTrans);
			ReferencesSound.Inst.Play(GUIACType.snd_Star);
			References.ChangeLayersRecursively(Effect.transform, "UIFX");
		}

		IEnumerator StartEffect(float _Time)
		{
			yield return new WaitForSeconds(_Time);

			Fensanix.Util.InstantiatePrefab(startEffect, StarObject.transform);
		}

		public void ResetStarsTween()
		{
			for (int i = 0; i < Stars.Length; i++)
			{
			}
		}

		/// <summary>
		/// Applies a full stage-end response: stage, stars, level, gold, exp, servant levels,
		/// guardians, items, tickets, server time and achievements.
		/// </summary>
		void ResponseEnd(Torvaria.Msg.ResultRequestServer _msg)
		{
			Result.SetActive(true);
			MyTeam.SetActive(true);
			TeamExpObject.SetActive(true);
			GoldObject.SetActive(true);

			bool AllLiving = References.IsAllLiving();
			// 스테이지 갱신
			References._GamerData.StageData.SetStage(_msg);
			SetTime();
			// SetEffect runs before SetStar here, so the victory effect still plays. The stars
			// then come from the stored clear record, and a missing record gives SetStar(0), which
			// shows three stars.
			SetEffect();
			{
				if (References._GamerData.StageData.BeginStage.StageID < 3000
					||   References._GamerData.StageData.BeginStage.StageID > 9000)
				{
					Stage.Clear stage = References._GamerData.StageData.GetClearStage(References._GamerData.StageData.BeginStage.StageID);
					if (stage != null)
					{
						SetStar(stage.StarCount);
					}
					else
					{
						SetStar(0);
					}
				}
			}
			JsonData js = _msg.data["user"];
			JsonData JTicket = js["ticket"];
			Gold.text = "0";

			bool IsLevelUp = false;
			int TicketCount = int.Parse(JTicket["count"].ToString());
			// A level key means the response carries team progress, so items, level, exp and gold
			// are applied. Gold shows the guild bonus in color markup: 1000 gold with GoldValue
			// 0.1 gives +1,000 followed by (+100).
			if (js.Keys.Contains("level"))
			{
				SetItem();

				int GetLevel = int.Parse(js["level"].ToString());
				References._GamerData.ShowLevelUpDescUI(GetLevel, TicketCount, CurStageTable);
                References._GamerData.teamLevel = GetLevel;
				References._GamerData.teamExp = int.Parse(js["exp"].ToString());

				int iGold = CurStageTable.GetValueInt(StageTableKey.gold);

				if (GoldValue <= 0)
				{
					Gold.text = "+" + string.Format("{0:N0}", iGold);
				}
				else
				{
					Gold.text = "+" + string.Format("{0:N0}", iGold) + "[FFCD12] (+" + ((int)(iGold * GoldValue)) + ")";
				}
				Exp.text = "[46BF00]+" + CurStageTable.GetValueInt(StageTableKey.need_enter_point).ToString();

			}
			else
			{
				// Without level data the exp label shows 0, and IsLevelUp is set true and passed
				// to each filled slot's SetLevel.
				Exp.text = "0";
				IsLevelUp = true;

			}

			References._GamerData.SetPayment(_msg);
			Level.text = "Lv." + References._GamerData.teamLevel.ToString();

			Fensanix.ANewGDR.AData TeamTableData = GameDataRepository.Inst.GetTeamLevelTableData(References._GamerData.teamLevel);
			Party ConnectParty = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);
			for (int i = 0; i < ConnectParty.party.Length; i++)
			{
				if (ConnectParty.party[i] <= 0)
				{
					ServantSlots[i].SetPartyActive(false);
					continue;
				}
				Servant Tag = References._GamerData.GetServantByTableID(ConnectParty.party[i]);
				ServantSlots[i].Init(Tag, true);
				ServantSlots[i].SetLevel(Tag.level, Tag.exp, CurStageTable, ExpValue, IsLevelUp, References._GamerData.teamLevel);
			}
			Dictionary<string, Servant> _Guardians = JsonMapper.ToObject<Dictionary<string, Servant>>(_msg.data["guardians"].ToJson());
			int i3 = 0;
			// Each returned guardian updates the matching servant's exp and level; an unknown
			// table ID calls AddGuardian with the whole message instead.
			foreach (KeyValuePair<string, Servant> kv in _Guardians)
			{
				Servant s = References._GamerData.GetServantByTableID(int.Parse(kv.Key));
				if (s == null)
				{
					References._GamerData.guardians.AddGuardian(_msg);

					continue;
				}

				s.exp = kv.Value.exp;
				s.level = kv.Value.level;
				i3++;
			}
			// Every item in the response is added to the inventory.
			Dictionary<string, NItem> IItems = JsonMapper.ToObject<Dictionary<string, NItem>>(_msg.data["items"].ToJson());
			foreach (KeyValuePair<string, NItem> kv in IItems)
			{
				References._GamerData.Inven.AddItem(kv.Value);
			}

			References._GamerData.GetTicket = TicketCount;
			References._GamerData.ticketUTime = double.Parse(JTicket["u_time"].ToString());
			References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

			// Stage counts are refreshed only in hard mode.
			if (StageSelectUI.stageMode == StageSelectUI.StageMode.hard)
			{
				References._GamerData.SetStageCount(_msg);
			}

            References._GamerData.SetAchievement(js);
			if (LobbySceneLogic.Inst.IsNewAchievement())
			{
				References.Inst.IsNewQuest = true;
			}
			else
			{
				References.Inst.IsNewQuest = false;
			}
		}

		/// <summary>
		/// Works like ResponseEnd but for content stages. It requires a level key, and because the
		/// servant lookup has no null check, every guardian key must match an owned servant. Gold
		/// shows the table value without the guild bonus.
		/// </summary>
		void ResponseContentEnd(Torvaria.Msg.ResultRequestServer _msg)
		{
			Result.SetActive(true);
			MyTeam.SetActive(true);
			TeamExpObject.SetActive(true);
			GoldObject.SetActive(true);

			SetTime();
			SetEffect();
			SetItem();
			JsonData js = _msg.data["user"];
			JsonData jStage = js["stage"];
			JsonData JTicket = js["ticket"];
			int GetLevel = int.Parse(js["level"].ToString());
			int TicketCount = int.Parse(JTicket["count"].ToString());
			References._GamerData.ShowLevelUpDescUI(GetLevel, TicketCount, CurStageTable);
			Exp.text = "[46BF00]+" + CurStageTable.GetValueInt(StageTableKey.need_enter_point).ToString();
			References._GamerData.teamLevel = GetLevel;
			References._GamerData.teamExp = int.Parse(js["exp"].ToString());
			References._GamerData.SetPayment(_msg);
			Level.text = "Lv." + References._GamerData.teamLevel.ToString();

			Fensanix.ANewGDR.AData TeamTableData = GameDataRepository.Inst.GetTeamLevelTableData(References._GamerData.teamLevel);
			Party ConnectParty = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);
			for (int i = 0; i < ConnectParty.party.Length; i++)
			{
				if (ConnectParty.party[i] <= 0)
				{
					ServantSlots[i].SetPartyActive(false);
					continue;
				}
				Servant Tag = References._GamerData.GetServantByTableID(ConnectParty.party[i]);
				ServantSlots[i].Init(Tag, true);
				ServantSlots[i].SetLevel(Tag.level, Tag.exp, CurStageTable, ExpValue, References._GamerData.teamLevel);
			}
			Dictionary<string, Servant> _Guardians = JsonMapper.ToObject<Dictionary<string, Servant>>(_msg.data["guardians"].ToJson());
			int i3 = 0;
			foreach (KeyValuePair<string, Servant> kv in _Guardians)
			{
				Servant s = References._GamerData.GetServantByTableID(int.Parse(kv.Key));

				s.exp = kv.Value.exp;
				s.level = kv.Value.level;
				i3++;
			}

			Dictionary<string, NItem> IItems = JsonMapper.ToObject<Dictionary<string, NItem>>(_msg.data["items"].ToJson());
			foreach (KeyValuePair<string, NItem> kv in IItems)
			{
				References._GamerData.Inven.AddItem(kv.Value);
			}


			References._GamerData.GetTicket = TicketCount;
			References._GamerData.ticketUTime = double.Parse(JTicket["u_time"].ToString());
			References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

			int gold = CurStageTable.GetValueInt(StageTableKey.gold);
			Gold.text = "+" + string.Format("{0:N0}", gold);

			References._GamerData.SetAchievement(_msg.data["user"]);
			if (LobbySceneLogic.Inst.IsNewAchievement())
			{
				References.Inst.IsNewQuest = true;
			}
			else
			{
				References.Inst.IsNewQuest = false;
			}
		}

		/// <summary>
		/// Fills the endless result from the floor table row at 40000 plus the current floor and
		/// shows the floor reached. It then sends one item request per mItems entry with no
		/// callback, wrapped between StartShowErrorMsg and EndShowErrorMsg.
		/// </summary>
		void ResponseEndlessEnd(Torvaria.Msg.ResultRequestServer _msg)
		{
			Result.SetActive(true);
			MyTeam.SetActive(true);
			FloorObject.SetActive(true);

			SetTime();
			SetEffect();
			SetItem();

			Fensanix.ANewGDR.AData FloorTableData = GameDataRepository.Inst.GetUDTableData(40000 + References._GamerData.infiniteRecord.floor);
			Party ConnectParty = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);
			for (int i = 0; i < ConnectParty.party.Length; i++)
			{
				if (ConnectParty.party[i] <= 0)
				{
					ServantSlots[i].SetPartyActive(false);
					continue;
				}
				Servant Tag = References._GamerData.GetServantByTableID(ConnectParty.party[i]);
				ServantSlots[i].Init(Tag, true);
			}
			Exp.text = string.Empty;
			Level.text = "Lv." + References._GamerData.teamLevel.ToString();

			Fensanix.ANewGDR.AData TeamTableData = GameDataRepository.Inst.GetTeamLevelTableData(References._GamerData.teamLevel);
			Floor.text = References._GamerData.infiniteRecord.floor.ToString() + StringTable.Get("$$Floor");
			References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

			int gold = FloorTableData.GetValueInt(UnlimitedDungeonStageTableKey.gold);
			Gold.text = "+" + string.Format("{0:N0}", gold);

			if (LobbySceneLogic.Inst.IsNewAchievement())
			{
				References.Inst.IsNewQuest = true;
			}
			else
			{
				References.Inst.IsNewQuest = false;
			}

			Torvaria.Net.Response.StartShowErrorMsg();
			foreach (KeyValuePair<int, int> kv in mItems)
			{
				NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Cheat.AddItem(kv.Key, kv.Value), null);
			}
			Torvaria.Net.Response.EndShowErrorMsg();
		}

		/// <summary>
		/// Shows one collection item for the selected guild stage of the current world, at index
		/// worldNum - 1. The slot receives the current count and the count before this run: with
		/// mCount 5 and _PerCollection 2, the previous count is 3. The stage is then marked
		/// cleared, and the grid and scroll view are laid out again.
		/// </summary>
		void SetCollection(int _PerCollection)
		{
			int CurrentID = References._GamerData.worldNum - 1;
			Torvaria.GuildDungeonUI.GuilDungeonCollectionData data = References._GamerData.mGDDatas[CurrentID].GetGuildDungeonCollectionData(References._GamerData.selectStageID);
			Fensanix.ANewGDR.AData CurGuildTable = GameDataRepository.Inst.GetGuildStageTableData(References._GamerData.selectStageID);
			Torvaria.GuildDungeonUI.CollectionItem ItemData = data.mCollection;

			mGuildCollectionSlot.SetData(ItemData.mID, ItemData.mMaxCount, ItemData.mCount, ItemData.mCount - _PerCollection, true);
			data.SetClearStage();
			GuildCollectionGuid.Reposition();
			GuildCollectionView.ResetPosition();
		}

		/// <summary>
		/// Spawns an icon for each collection item of the selected guild stage, marks the stage
		/// cleared and lays out the grid again.
		/// </summary>
		void SetCollections()
		{
			int CurrentID = References._GamerData.worldNum - 1;
			Torvaria.GuildDungeonUI.GuilDungeonCollectionData data = References._GamerData.mGDDatas[CurrentID].GetGuildDungeonCollectionData(References._GamerData.selectStageID);
			Fensanix.ANewGDR.AData CurGuildTable = GameDataRepository.Inst.GetGuildStageTableData(References._GamerData.selectStageID);
			foreach (Torvaria.GuildDungeonUI.CollectionItem item in data.mCollectionItems)
			{
				AddCollectionIcon(item.mID, item.mMaxCount, item.mCount, GuildCollectionGuid.transform);
			}
			data.SetClearStage();
			GuildCollectionGuid.Reposition();
			GuildCollectionView.ResetPosition();
		}

		/// <summary>
		/// Returns early when there is no gamer data. Otherwise it reads the guild gold and exp
		/// bonuses before RequestEndStage so the response handlers can use them.
		/// </summary>
		void SaveResult()
		{
			if (References._GamerData == null)
				return;

			GoldValue = References._GamerData.myGuild.GetSkillValue(GuildSkillType.Gold);
			ExpValue = References._GamerData.myGuild.GetSkillValue(GuildSkillType.Exp);
			RequestEndStage();
		}

		/// <summary>
		/// Adds one icon per drop of the begun stage, in dictionary order, then enables their
		/// colliders after 1 s plus 0.1 s per icon; four drops wait 1.4 s.
		/// </summary>
		void SetItem()
		{
			Dictionary<int, int> Items = References._GamerData.StageData.BeginStage.dropsIDs;

			int i = 0;
			foreach (KeyValuePair<int, int> kv in Items)
			{
				AddIcon(i, kv.Key, kv.Value, ItemView.transform);
				i++;
			}
			StartCoroutine(SetPostion(1.0f + (0.1f * i)));
		}

		IEnumerator SetPostion(float _Time)
		{
			yield return new WaitForSeconds(_Time);
			foreach (BoxCollider box in ItemColliders)
			{
				box.enabled = true;
			}
			ItemView.ResetPosition();
		}

		/// <summary>
		/// Requires position, scale and alpha tweens on the object.
		/// </summary>
		void PlayStarTween(GameObject _star)
		{
			_star.GetComponent<TweenPosition>().Play();
			_star.GetComponent<TweenScale>().Play();
			_star.GetComponent<TweenAlpha>().Play();
		}

		/// <summary>
		/// The special step applies only to stage IDs 5, 15 and 21 that are not yet cleared.
		/// </summary>
		bool IsSpecialStep()
		{
			var dset = new System.Collections.ArrayList(new Int32[] { 5, 15, 21 });
			if (dset.Contains(References.CurrentStageID) == false)
				return false;
			if (References._GamerData.StageData.IsClearStage(References.CurrentStageID))
				return false;

			return true;
		}

		/// <summary>
		/// Animates the exp bar from the current exp to current exp plus the stage's exp, carrying
		/// across level boundaries. Widths are fractions of the background width, and the speed is
		/// set so the first span takes 2 s and then stays fixed. Example: width 200, exp 50, gain
		/// 100, level max 120. The bar starts at 83 and fills to 200; the remainder of 30 raises
		/// the level label; the next max of 100 gives a target of 60; the remainder then goes
		/// negative and the loop ends.
		/// </summary>
		IEnumerator CoroutineExpGaugeAnim()
		{
			float fullWidth = this.ExpBG.width;

			float prev = References.CurrentExp;
			float remainder = prev + CurStageTable.GetValueInt(StageTableKey.exp);
			int lv = References.CurrentLevel;

			Fensanix.ANewGDR.AData characterTableData = ActionAgent.Get(References.Inst.pc.PlayerGameObject).TableData;
			Fensanix.ANewGDR.AData levelTableData = LevelTable.GetLevelTable(lv);

			float max = levelTableData.GetValueInt(LevelTableKey.exp);
			float cur = fullWidth * (prev / max);
			float dest = fullWidth * (remainder / max);

			float speed = (dest - cur) / 2.0f;
			ExpBar.width = (int)cur;

			yield return new WaitForSeconds(2);
			while (true)
			{
				// The target is capped at the full bar when the remaining exp exceeds this level's
				// maximum.
				dest = fullWidth * Mathf.Min(1.0f, remainder / max);
				while (true)
				{
					cur += Time.deltaTime * speed;
					if (cur >= dest)
					{
						break;
					}
					ExpBar.width = (int)cur;
					yield return null;
				}
				{
					// A negative remainder means the bar stopped mid-level; exactly zero means the
					// level was filled with nothing left, so the bar is emptied.
					remainder -= max;
					if (remainder < 0)
					{
						yield break;
					}
					Level.text = "Lv. " + (++lv).ToString();
					if (remainder == 0)
					{
						ExpBar.width = 0;
						yield break;
					}
					// The next level's maximum is loaded and the bar restarts from zero at the
					// same speed.
					levelTableData = LevelTable.GetLevelTable(lv);
					cur = 0.0f;
					max = levelTableData.GetValueInt(LevelTableKey.exp);
				}
			}
		}
    }
}
