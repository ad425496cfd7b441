/*
 * Runs arena battles between two spawned parties. OnInit first asks CheckStart whether the
 * selected stage is an arena stage, or whether a test simulator should run when there is no gamer
 * data. If neither applies, the launcher hands over to WorldSceneLauncher and acts as a world
 * scene. Otherwise it changes global battle settings and calls ResetCreatures, which spawns both
 * teams, builds the gauges and UI, hooks death events and applies arena HP scaling. Deaths pass
 * through OnDie to OnCheckDied on the next frame, which calls Win or Lose. In the superior arena,
 * rounds repeat until one side reaches two results, and winCount + loseCount is the index of the
 * current round.
 */
namespace Torvaria {
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Fensanix;
	using static Fensanix.ANewGDR;
	using Fensanix.Action;
	//using Fensanix.CharacterTable;
	//using Fensanix.XML;
	//using Fensanix.ANewSvr;

	public class ArenaLauncher : BaseAppLauncher
	{
		/// <summary>
		/// Indexed by round (winCount + loseCount, 0 to 2). The entry for the current round decides
		/// the argument order for ArenaAIRule.StartGame and is passed to ArenaUIExt.Init. It is
		/// static, so it is shared by every launcher.
		/// </summary>
		public static bool[] ResultWins = new bool[3];
		private ArrayList ally = new ArrayList();
		private ArrayList enemy = new ArrayList();
		private ArrayList allyGaugeEvents = new ArrayList();
		private ArrayList enemyGaugeEvents = new ArrayList();
		/// <summary>
		/// Only OnInit resets these counters, so they carry across superior-arena rounds. Their sum
		/// is the index of the current round.
		/// </summary>
		private int winCount = 0;
		private int loseCount = 0;
		private ArenaSimulator aSimul;
		/// <summary>
		/// Set once the game is cleared or over. Win and Lose check it so that SetGameClear and
		/// SetGameOver cannot run a second time.
		/// </summary>
		private bool end = false;
		/// <summary>
		/// Allows a single Win, Lose or SetLose per round. OnResetGame clears it before the next
		/// round spawns.
		/// </summary>
		private bool decided = false;
		/// <summary>
		/// True when CheckStart rejected the stage. It then switches the party source, the time
		/// scale and the 2X handling over to world-scene behaviour.
		/// </summary>
		private bool worldScene = false;
		private GameObject arenaUI;
		/// <summary>
		/// Double-speed state saved by OnInit before it is reset, so that OnTerminate can restore
		/// it.
		/// </summary>
		private bool orgDoubleSpeed;
		private bool devilTriggerReady = false;

		/// <summary>
		/// Outside world-scene mode the time scale is always the normal move speed, whatever the
		/// double-speed toggle says.
		/// </summary>
		protected override float GetDefaultTimeScale()
		{
			if (!worldScene)
				return Define.Value.CorrectMoveSpeed;

			return WorldSceneLauncher.DoubleSpeed ? Define.Value.DoubleSpeedTimeScale : Define.Value.CorrectMoveSpeed;
		}
		
		/// <summary>
		/// In world-scene mode the party comes from Summoner, dead members included, instead of
		/// from the spawned ally list.
		/// </summary>
		public override ArrayList GetParty()
		{
			if (worldScene)
			{
				return Summoner.GetPartyIncludeDead();
			}

			return ally;
		}


		void CheckHeroSpawn(ArrayList _dest, Transform _pos, Servant _servant)
		{
			CheckHeroSpawn(_dest, _pos, _servant, 0);
		}


		/// <summary>
		/// Character type 0 is spawned with HeroAIController and every other type with
		/// AIController. The new agent is appended to _dest.
		/// </summary>
		void CheckHeroSpawn(ArrayList _dest, Transform _pos, Servant _servant, int _forceLayerIndex)
		{
			AData data = GameDataRepository.Inst.GetCharacterTableData(_servant.tableID);
			if (CharacterTable.GetCharacterType(data) == 0)
			{
				_dest.Add(ActionAgentHelper.Spawn<HeroAIController>(_servant, _pos, true, _forceLayerIndex));
			}
			else
			{
				_dest.Add(ActionAgentHelper.Spawn<AIController>(_servant, _pos, true, _forceLayerIndex));
			}
		}

		/// <summary>
		/// Returns 1 when AreanIgnoreValues is set, so the arena HP multiplier is skipped.
		/// </summary>
		float GetArenaHPScale()
		{
			if (Define.Value.AreanIgnoreValues)
				return 1;

			return Define.Value.ArenaHPScale;
		}
		
		/// <summary>
		/// Refills each agent's HP to its maximum times the arena scale. For example, HPMax 1000
		/// with a scale of 1.5 gives InitHP(1500). Only ArenaStageID starts ArenaAIRule, and the
		/// ResultWins entry for this round decides which team is passed first.
		/// </summary>
		private void InitArena()
		{
			foreach (ActionAgent agent in ally)
			{
				(agent._Stat as Stat).InitHP((agent._Stat as Stat).HPMax * GetArenaHPScale());
			}

			foreach (ActionAgent agent in enemy)
			{
				(agent._Stat as Stat).InitHP((agent._Stat as Stat).HPMax * GetArenaHPScale());
			}

			if (References._GamerData != null && References._GamerData.selectStageID == Define.Value.ArenaStageID)
			{
				if (ResultWins[winCount + loseCount])
				{
					gameObject.GetComponent<ArenaAIRule>().StartGame(ally, enemy);
				}
				else
				{
					gameObject.GetComponent<ArenaAIRule>().StartGame(enemy, ally);
				}
			}
		}

		/// <summary>
		/// Without gamer data, the test simulator supplies the party. In the superior arena, party
		/// slot 21 + round is used, so round 0 reads slot 21 and round 2 reads slot 23. Any other
		/// stage ID throws.
		/// </summary>
		ArrayList GetAlly()
		{
			if (References._GamerData == null) return aSimul.GetServants(aSimul.ally);
			if (References._GamerData.selectStageID == Define.Value.ArenaStageID || References._GamerData.selectStageID == Define.Value.ArenaFriendBattleID)
			{
				return References._GamerData.GetParty();
			}
			else if (References._GamerData.selectStageID == Define.Value.SuperiorArenaStageID)
			{
				return References._GamerData.GetParty(21 + winCount + loseCount);
			}

			throw new System.Exception();
		}

		/// <summary>
		/// Copies the opponent party and skips empty slots. In the superior arena, the opponent
		/// party for the current round is used. Any other stage ID throws.
		/// </summary>
		ArrayList GetEnemy()
		{
			if (References._GamerData == null) return aSimul.GetServants(aSimul.enemy);
			if (References._GamerData.selectStageID == Define.Value.ArenaStageID || References._GamerData.selectStageID == Define.Value.ArenaFriendBattleID)
			{
				ArrayList retAry = new ArrayList();

				for (int index = 0; index < References._GamerData.matchPlayer.mParty.Length; index++)
				{
					if (References._GamerData.matchPlayer.mParty[index] == null)
						continue;

					retAry.Add(References._GamerData.matchPlayer.mParty[index]);
				}

				return retAry;
			}
			else if (References._GamerData.selectStageID == Define.Value.SuperiorArenaStageID)
			{
				ArrayList retAry = new ArrayList();

				for (int index = 0; index < References._GamerData.SuperiorMatchPlayer.mPartys[winCount + loseCount].mServants.Length; index++)
				{
					if (References._GamerData.SuperiorMatchPlayer.mPartys[winCount + loseCount].mServants[index] == null)
						continue;

					retAry.Add(References._GamerData.SuperiorMatchPlayer.mPartys[winCount + loseCount].mServants[index]);
				}

				return retAry;
			}

			throw new System.Exception();
		}

		/// <summary>
		/// Unsubscribes OnDie before destroying the agent, so a destroyed agent no longer reaches
		/// OnCheckDied.
		/// </summary>
		void ClearCreature(ActionAgent _agent)
		{
			ABaseAttachedUI.Release(_agent.gameObject);
			_agent._Stat.eventOnDie -= OnDie;
			_agent.gameObject.SetActive(false);
			Object.Destroy(_agent.gameObject);
		}
		
		void ClearCreatures()
		{
			foreach (ActionAgent agent in ally)
			{
				ClearCreature(agent);
			}

			foreach (ActionAgent agent in enemy)
			{
				ClearCreature(agent);
			}

			// The lists are emptied after the loops, because clearing them first would leave the
			// agents undestroyed.
			ally.Clear();
			enemy.Clear();
		}
		
		void InitAI(bool _enabled)
		{
			foreach (ActionAgent agent in ally)
			{
				agent.GetComponent<AIController>().SetEnabled(_enabled);
			}

			foreach (ActionAgent agent in enemy)
			{
				agent.GetComponent<AIController>().SetEnabled(_enabled);
			}
		}
		
		/// <summary>
		/// Element 0 of each party is the leader and always gets HeroAIController, whatever its
		/// character type. Party member i stands at position i, so a party must not be larger than
		/// its position array. Enemies are spawned on the enemy layer index.
		/// </summary>
		void CreateCreatures()
		{
			ClearCreatures();
			
			// The sight scale applies only to these spawns.
			// ActionAgentHelper._SpawnGlobalFactor.Init() resets it afterwards.
			ActionAgentHelper._SpawnGlobalFactor.sightScale = Define.Value.ArenaCharacterSightScale;
			
			ArenaPositions arenaPositions = gameObject.GetComponent<ArenaPositions>();
			Transform[] allyPositions = arenaPositions.allyPos;
			Transform[] enemyPositions = arenaPositions.enemyPos;
			
			ArrayList alliesParty = GetAlly();

			ally.Add(ActionAgentHelper.Spawn<HeroAIController>((alliesParty[0] as Servant), allyPositions[0], true, 0));

			for (int i = 1; i < alliesParty.Count; i++)
			{
				ally.Add(ActionAgentHelper.Spawn<AIController>((alliesParty[i] as Servant), allyPositions[i], true, 0));
			}

			int enemyLayerIndex = Fensanix.Identifier.Instance.GetEnemyLayerIndex();
			ArrayList enemysParty = GetEnemy();

			enemy.Add(ActionAgentHelper.Spawn<HeroAIController>((enemysParty[0] as Servant), enemyPositions[0], true, enemyLayerIndex));

			for (int i = 1; i < enemysParty.Count; i++)
			{
				enemy.Add(ActionAgentHelper.Spawn<AIController>((enemysParty[i] as Servant), enemyPositions[i], true, enemyLayerIndex));
			}

			// The camera starts on the ally leader, in far view.
			References.Inst.ftc.target = (ally[0] as ActionAgent).transform;
			References.Inst.ftc.InitPos();

			References.Inst.ftc.distance = Define.Value.CameraDistFarView;

			ActionAgentHelper._SpawnGlobalFactor.Init();
			
			// AI starts disabled and is switched on one second later by delayProc, which gives
			// both teams a short pause before fighting.
			InitAI(false);

			Fensanix.Util.BaseDelegateParams delayProc = (object[] p) =>
			{
				InitAI(true);
			};

			SceneEnvInfo.CheckDummy();
			SceneEnvInfo.InstancingParty(ally);
			SceneEnvInfo.InstancingParty(enemy);
			
			MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(1f, delayProc, null);
		}
		
		DevilTrigger CreateDevilTrigger()
		{
			// Hooks OnFullDevilGauge, which only sets devilTriggerReady.
			DevilTrigger provider = new DevilTrigger();
			provider.eventOnFullGauge += OnFullDevilGauge;

			return provider;
		}


		/// <summary>
		/// Clears each gauge provider before emptying the lists. SetGameClear and SetGameOver call
		/// this so that no gauge runs after the result.
		/// </summary>
		void ClearGaugeEvents()
		{
			foreach (ABaseGaugeEvent provider in allyGaugeEvents)
			{
				provider.Clear();
			}

			foreach (ABaseGaugeEvent provider in enemyGaugeEvents)
			{
				provider.Clear();
			}

			allyGaugeEvents.Clear();
			enemyGaugeEvents.Clear();
		}


		/// <summary>
		/// Type 0 gets an AutoDevilTrigger stored on the agent through AttachedData, and other
		/// types get an AutoServantUltimateSkill. Only enemy gauges are initialised with a UI
		/// element here: index -1 binds the devil gauge, and any other index binds skill gauge slot
		/// _guardianIndex. Ally gauges are returned without Init.
		/// </summary>
		ABaseGaugeEvent CreateGaugeEvent(ActionAgent _agent, bool _enemy, int _guardianIndex)
		{
			ABaseGaugeEvent gaugeEvent = null;

			if (CharacterTable.GetCharacterType(_agent.TableData) == 0)
			{
				gaugeEvent = new AutoDevilTrigger();

				if (_enemy)
				{
					gaugeEvent.Init(_agent, new object[] {
						References2D.Inst.refInGameUI.devilGauge,
					});
				}

				_agent.gameObject.AddComponent<AttachedData>().data = gaugeEvent;
			}
			else
			{
				gaugeEvent = new AutoServantUltimateSkill();

				if (_enemy)
				{
					if (_guardianIndex < 0)
					{
						gaugeEvent.Init(
							_agent,
							new object[] {
								References2D.Inst.refInGameUI.devilGauge,
							});
					}
					else
					{
						gaugeEvent.Init(
							_agent,
							new object[] {
								References2D.Inst.refInGameUI.summonerinfo.skillGauges[_guardianIndex],
							});
					}
				}
			}

			return gaugeEvent;
		}


		/// <summary>
		/// Ally and enemy gauge lists line up index by index with ally and enemy. The leader passes
		/// -1 and guardian i passes i - 1, so guardian 1 uses skill-gauge slot 0.
		/// </summary>
		void InitUI()
		{
			ClearGaugeEvents();

			References2D.Inst.refInGameUI.InitUltimateSkillUI(enemy);

			ABaseGaugeEvent gaugeEvent = null;

			ActionAgent agent = ally[0] as ActionAgent;
			allyGaugeEvents.Add(CreateGaugeEvent(agent, false, -1));
			ActionAgentHelper.AttachHPGauge(
				agent.gameObject,
				References2D.Inst.refInGameUI.parentAttachedUI,
				true,
				Define.UIPath.HeroHP);

			for (int i = 1; i < ally.Count; ++i)
			{
				agent = ally[i] as ActionAgent;
				allyGaugeEvents.Add(CreateGaugeEvent(agent, false, i - 1));

				ActionAgentHelper.AttachHPGauge(
					agent.gameObject,
					References2D.Inst.refInGameUI.parentAttachedUI,
					true,
					Define.UIPath.GuardianHP);
			}

			agent = enemy[0] as ActionAgent;
			enemyGaugeEvents.Add(CreateGaugeEvent(agent, true, -1));

			// The enemy leader gets the field-boss HP bar style, and enemy guardians get the enemy
			// guardian style.
			ActionAgentHelper.AttachHPGauge(
				agent.gameObject,
				References2D.Inst.refInGameUI.parentAttachedUI,
				true,
				Define.UIPath.FieldBossHP);

			agent.gameObject.AddComponent<AttachedData>().data = gaugeEvent;

			for (int i = 1; i < enemy.Count; ++i)
			{
				agent = enemy[i] as ActionAgent;
				enemyGaugeEvents.Add(CreateGaugeEvent(agent, true, i - 1));

				ActionAgentHelper.AttachHPGauge(
					agent.gameObject,
					References2D.Inst.refInGameUI.parentAttachedUI,
					true,
					Define.UIPath.EnemyGuardianHP);
			}

			InfoAgent.Inst.ResetTimer();

			// The ally leader starts selected, with all selection effects hidden.
			NewBattleInputSystem.Selected = ally[0] as ActionAgent;
			foreach (GameObject itSelectFX in References2D.Inst.refInGameUI.selectFXs)
			{
				itSelectFX.SetActive(false);
			}

			PlayerController.CheckSetTeamBuff(ally);
			Summoner.ReleaseTweeenColor();

			// Character info slots are filled in enemy party order, starting at 0.
			int index = 0;
			foreach (ActionAgent itEnemy in enemy)
			{
				References2D.Inst.refInGameUI.UpdateCharacterInfoUI(index++, itEnemy._Servant);
			}
		}

		/// <summary>
		/// Called after CreateCreatures, so the subscriptions apply to the freshly spawned agents.
		/// ClearCreature removes them again.
		/// </summary>
		void InitEvents()
		{
			foreach (ActionAgent agent in ally)
			{
				agent._Stat.eventOnDie += OnDie;
			}

			foreach (ActionAgent agent in enemy)
			{
				agent._Stat.eventOnDie += OnDie;
			}
		}


		void ClearOldResources()
		{
			gameObject.GetComponent<ArenaAIRule>().EndGame();

			BuffIconSorter.Inst.Release();
			ABaseAttachedUI.Release();
		}


		/// <summary>
		/// Shows the result panel. After 3 seconds, OnResetGame receives the panel as _params[0],
		/// hides it and spawns the next round.
		/// </summary>
		void PrepareNextGame(GameObject _resultUI)
		{
			_resultUI.SetActive(true);

			MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(3f, OnResetGame, _resultUI);
		}


		/// <summary>
		/// Without gamer data, the simulator's SetNextBattle decides whether another battle
		/// follows. In the superior arena the first win starts another round; the second win, for
		/// example after rounds won, lost, won, falls through to SetGameClear. Other arena stages
		/// clear on the first win.
		/// </summary>
		void Win()
		{
			if (decided)
			{
				Debug.Log("Decided already!");
				return;
			}

			decided = true;

			Debug.Log("decided: " + decided);

			if (References._GamerData == null)
			{
				if (aSimul.SetNextBattle(true, ally, enemy))
				{
					PrepareNextGame(References2D.Inst.victory);
				}

				return;
			}

			if (References._GamerData.selectStageID == Define.Value.SuperiorArenaStageID)
			{
				arenaUI.GetComponent<ArenaUIExt>().SetResult(true);
				winCount++;

				if (winCount < 2)
				{
					PrepareNextGame(References2D.Inst.victory);
					return;
				}
			}
			
			if (end)
			{
				SingletonBase<DebugLog>.instance.DebugLogPlus("ArenaLauncher.end", DebugLog.Type.DebugLog);
				return;
			}

			SetGameClear();
		}

		
		/// <summary>
		/// Slows time to 0.3 and shows the clear panel 0.7 seconds later.
		/// </summary>
		void SetGameClear()
		{
			ClearGaugeEvents();

			References.Inst.IsPvPWin = true;

			end = true;
			
			Time.timeScale = 0.3f;

			MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(
				0.7f,
				_params =>
				{
					References2D.Inst.refInGameUI.gameClear.SetActive(true);
				},
				null);
		}
		

		/// <summary>
		/// decided must be reset before ResetCreatures, because the next round's deaths go through
		/// Win and Lose again.
		/// </summary>
		void OnResetGame(object[] _params)
		{
			decided = false;

			ClearOldResources();

			GameObject resultUI = (_params[0] as GameObject);
			resultUI.SetActive(false);

			ResetCreatures();
		}


		/// <summary>
		/// Mirrors Win. In the superior arena a second loss ends the game, and the first loss
		/// starts another round.
		/// </summary>
		void Lose()
		{
			if (decided)
			{
				Debug.Log("Decided already!");
				return;
			}

			decided = true;

			Debug.Log("decided: " + decided);

			if (References._GamerData == null)
			{
				if (aSimul.SetNextBattle(false, ally, enemy))
				{
					PrepareNextGame(References2D.Inst.failed);
				}

				return;
			}

			if (References._GamerData.selectStageID == Define.Value.SuperiorArenaStageID)
			{
				arenaUI.GetComponent<ArenaUIExt>().SetResult(false);
				loseCount++;

				if (loseCount < 2)
				{
					PrepareNextGame(References2D.Inst.failed);
					return;
				}
			}

			if (end)
			{
				SingletonBase<DebugLog>.instance.DebugLogPlus("ArenaLauncher.end", DebugLog.Type.DebugLog);
				return;
			}

			SetGameOver();
		}

		
		void SetGameOver()
		{
			ClearGaugeEvents();

			References.Inst.IsPvPWin = false;

			end = true;

			GameOverProcessor.Do();
		}

		/// <summary>
		/// True when no agent in the list can act. An empty list also gives true.
		/// </summary>
		bool CheckExtermination(ArrayList _list)
		{
			foreach (ActionAgent agent in _list)
			{
				if (agent.IsActable())
				{
					return false;
				}
			}

			return true;
		}


		/// <summary>
		/// Returns the actable agent with the highest HP, or null if none can act. On a tie the
		/// earlier agent is kept, so HP values of 300, 500, 500 pick index 1.
		/// </summary>
		ActionAgent ChangeCamTarget(ArrayList _target)
		{
			ActionAgent retAgent = null;

			for (int i = 0; i < _target.Count; i++)
			{
				ActionAgent agent = (_target[i] as ActionAgent);

				if (!agent.IsActable())
					continue;

				if (retAgent == null || retAgent._Stat.HP < agent._Stat.HP)
					retAgent = agent;
			}

			return retAgent;
		}
		

		/// <summary>
		/// Runs one frame after the death event. If HP has risen above 0 by then, the death is
		/// ignored.
		/// </summary>
		void OnCheckDied(object[] _params)
		{
			Stat stat = _params[0] as Stat;
			if (stat.HP > 0) return;

			stat.Agent.Motor.SetActive(false);

			// A victory check runs only when the dead agent is not an ally.
			if (!ally.Contains(stat.Agent) && CheckExtermination(enemy))
			{
				Win();
			}

			// The team buff is tied to the ally leader and is released when the leader dies.
			if (stat.Agent == (ally[0] as AActionAgent))
			{
				PlayerController.ReleaseTeamBuff(ally);
			}

			for (int i = 0; i < enemy.Count; i++)
			{
				ActionAgent agent = enemy[i] as ActionAgent;
				if (agent != stat.Agent) continue;

				UISprite portrait = null;

				// Enemy leader portrait is mainCharacter, and enemy i uses portraits[i - 1].
				if (i == 0)
				{
					portrait = References2D.Inst.refInGameUI.mainCharacter;
				}
				else
				{
					portrait = References2D.Inst.refInGameUI.summonerinfo.portraits[i - 1];
				}

				portrait.color = Define.Value.DeathPortColor;

				break;
			}

			for (int i = 0; i < ally.Count; i++)
			{
				ActionAgent agent = ally[i] as ActionAgent;
				if (agent != stat.Agent) continue;

				// Losing needs every ally unable to act. Otherwise, if the camera followed the
				// dead ally, selection moves to the ally with the highest HP.
				if (CheckExtermination(ally))
				{
					Lose();
				}
				else if (agent.transform == References.Inst.ftc.target)
				{
					ActionAgent newAngent = ChangeCamTarget(ally);

					UpdateSelected(newAngent);
				}

				break;
			}
		}


		/// <summary>
		/// Defers the death check by a frame instead of handling it inside the stat's die event.
		/// </summary>
		void OnDie(object[] _params)
		{
			MonoBehaviourFunctions.Inst.CallFuncOnNextFrame(OnCheckDied, _params);
		}


		/// <summary>
		/// Gives both leaders the player-character avoidance priority on their NavMeshAgents.
		/// </summary>
		void InitCreatures()
		{
			(ally[0] as ActionAgent).GetComponent<UnityEngine.NavMeshAgent>().avoidancePriority = Define.Value.NavAvoidPriorityPC;
			(enemy[0] as ActionAgent).GetComponent<UnityEngine.NavMeshAgent>().avoidancePriority = Define.Value.NavAvoidPriorityPC;
		}

		
		/// <summary>
		/// Handed to the simulator as its lose callback. It shows the failed panel and schedules a
		/// reset without changing loseCount.
		/// </summary>
		void SetLose()
		{
			if (decided)
			{
				Debug.Log("Decided already!");
				return;
			}

			decided = true;

			Debug.Log("decided: " + decided);

			PrepareNextGame(References2D.Inst.failed);
		}

		/// <summary>
		/// With no gamer data, only a test ArenaPositions starts a battle. It loads the simulator
		/// prefab once and passes it the two team lists and SetLose.
		/// </summary>
		bool CheckStart()
		{
			if (References._GamerData == null)
			{
				if (gameObject.GetComponent<ArenaPositions>().test)
				{
					if (aSimul == null)
					{
						aSimul =
							Resources.Load<GameObject>("World/Prefabs/ArenaSimul").GetComponent<ArenaSimulator>();
					}

					aSimul.Init(new ArenaSimulator.DelegateArena(ally, enemy, SetLose));

					return true;
				}
			}
			else
			{
				if (References._GamerData.selectStageID == Define.Value.ArenaStageID ||
				    References._GamerData.selectStageID == Define.Value.ArenaFriendBattleID)
				{
					return true;
				}
				else if (References._GamerData.selectStageID == Define.Value.SuperiorArenaStageID)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Requires References._GamerData to be set, because it is read without a null check.
		/// </summary>
		public static bool IsArena()
		{
			int stageID = References._GamerData.selectStageID;

			if (stageID == Define.Value.ArenaStageID)
				return true;
			else if (stageID == Define.Value.SuperiorArenaStageID)
				return true;
			else if (stageID == Define.Value.ArenaFriendBattleID)
				return true;

			return false;
		}

		/// <summary>
		/// The 2X toggle only does something in world-scene mode.
		/// </summary>
		public override void OnClick2X()
		{
			if (!worldScene)
				return;
			
			WorldSceneLauncher.Switch2X();
		}

		protected override void OnInit()
		{
			#region 데이터 참조 처리

			BaseAppLauncher.CheckPrerequisites();

			base.OnInit();

			#endregion

			#region GameInfo 숨기기

			References2D.Inst.gameInfo.SetActive(false);

			#endregion

			// A rejected stage leaves all arena settings untouched and hands control to
			// WorldSceneLauncher.
			if (!CheckStart())
			{
				worldScene = true;
				WorldSceneLauncher._Init(this);
				return;
			}

			// Double speed is saved and then reset for the arena. OnTerminate restores it only
			// outside world-scene mode.
			orgDoubleSpeed = WorldSceneLauncher.DoubleSpeed;
			WorldSceneLauncher.ResetDoubleSpeed(true);

			WorldSceneLauncher.Refresh2X();

			#region 태그매치 전용 설정

			ActionAgent.NoFallOff = true;

			ActionAgentHelper.NoEnemy = true;

			#endregion

			#region 필드 생성

			References.Inst.root3D.SetActive(true);

			#endregion

			#region 카메라 설정

			References.Inst.ftc.GetComponent<AutoFTCameraModifier>().pause = true;

			#endregion
			
			NewBattleInputSystem.Show(false);

			StartCoroutine(CoroutineInitButtonFunction());

			#region Arena 밸런스

			// Arena gauge gain rates replace the live ones unless AreanIgnoreValues is set.
			// OnTerminate sets them back to 1.0 and to GaugeEventOnDamaged.
			if (!Define.Value.AreanIgnoreValues)
			{
				Define.Value.realGaugeEventOnSkill = Define.Value.ArenaGaugeEventOnSkill;
			}

			if (!Define.Value.AreanIgnoreValues)
			{
				Define.Value.realGaugeEventOnDamaged = Define.Value.ArenaGaugeEventOnDamaged;
			}
			#endregion

			References.Inst.pc.DestroyPlayer();
			References.Inst.summoner.Clear();

			// Counters start at zero, so the first round reads ResultWins[0] and party slot 21.
			winCount = 0;
			loseCount = 0;

			References2D.HideSubBattleUI();

			ResetCreatures();
		}


		/// <summary>
		/// Superior arena only. For example, winCount 1 and loseCount 0 give "Round 2 / 3", "Win:
		/// 1, Lose: 0".
		/// </summary>
		void OnInitSuperiorArenaStartMsg(object[] _params)
		{
			if (References._GamerData == null)
				return;

			if (References._GamerData.selectStageID != Define.Value.SuperiorArenaStageID)
				return;

			References2D.Inst.startMsg.text = "Round " + (winCount + loseCount + 1) + " / 3" +
			                                  "\nWin: " + winCount +
			                                  ", Lose: " + loseCount;

			References2D.Inst.startMsg.gameObject.SetActive(true);
		}

		/// <summary>
		/// The order matters. CreateCreatures fills ally and enemy, and everything after it reads
		/// those lists. InitArena runs after InitEvents so that HP is set on agents whose death
		/// events are already hooked.
		/// </summary>
		void ResetCreatures()
		{
			foreach (UISprite portrait in References2D.Inst.refInGameUI.allyHPs)
			{
				portrait.fillAmount = 1;
			}

			MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(
				0.1f,
				OnInitSuperiorArenaStartMsg,
				null);

			CreateCreatures();

			InitCreatures();
			
			InitUI();

			InitEvents();

			InitArena();

			// Substitutes are every ally except the leader.
			ArrayList subsParty = new ArrayList(ally);
			subsParty.Remove(ally[0]);

			References.Inst.summoner.SetSusbstitute(subsParty);

			References.Inst.owner = (ally[0] as ActionAgent);

			// The extension UI is created once and reused across rounds. OnTerminate destroys it.
			if (arenaUI == null)
			{
				arenaUI = Fensanix.Util.InstantiateResource("UIPrefabs/Battle/PvPExtUI", References.Inst.uiRoot.transform);
			}

			ArenaUIExt arenaUIExt = arenaUI.GetComponent<ArenaUIExt>();

			arenaUIExt.Init(ally, enemy, ally, allyGaugeEvents, ResultWins[winCount + loseCount]);

			if (References._GamerData != null)
			{
				if (References._GamerData.selectStageID == Define.Value.SuperiorArenaStageID)
				{
					arenaUIExt.SetTeamInfo(References._GamerData.SuperiorMatchPlayer);
				}
				else
				{
					arenaUIExt.SetTeamInfo(References._GamerData.matchPlayer);
				}
			}

			TextFX.CustomTargetHPGroup = enemy;
			arenaUI.GetComponent<ArenaUIExt>().UpdatePortSelectFX(ally[0] as ActionAgent);
		}

		/// <summary>
		/// Waits one frame before replacing the hero and guardian button delegates. OnTerminate
		/// puts back the player and summoner handlers.
		/// </summary>
		IEnumerator CoroutineInitButtonFunction()
		{
			yield return null;

			ReferencesUIRoot.Inst.buttonFunction.delegateOnClickHero =
				OnClickHero;
			ReferencesUIRoot.Inst.buttonFunction.delegateOnClickGuardian = OnClickGuardian;
		}
		
		void OnFullDevilGauge()
		{
			devilTriggerReady = true;
		}

		/// <summary>
		/// Lights only the selection effect whose index matches the selected ally's position in the
		/// ally list.
		/// </summary>
		void UpdatePortFX()
		{
			foreach (GameObject itSelectFX in References2D.Inst.refInGameUI.selectFXs)
			{
				itSelectFX.SetActive(false);
			}

			int itAllyIndex = 0;

			foreach (ActionAgent itAlly in ally)
			{
				if (NewBattleInputSystem.Selected == itAlly)
				{
					References2D.Inst.refInGameUI.selectFXs[itAllyIndex].SetActive(true);
					break;
				}

				itAllyIndex++;
			}
		}

		void UpdateSelected(ActionAgent _new)
		{
			arenaUI.GetComponent<ArenaUIExt>().UpdatePortSelectFX(_new);
		}
		
		void OnClickHero()
		{
		}
		
		void OnClickGuardian(int _index)
		{
		}


		#region 서번트 궁극기

		/// <summary>
		/// Starts the group cooldown and shows the ultimate skill's name above the agent.
		/// </summary>
		void OnPlayUltimateSkill(object[] _params)
		{
			ActionAgent agent = _params[0] as ActionAgent;

			References2D.Inst.groupCoolTimeProc.SetGroupCoolTime();

			int headID = CharacterTable.GetUltimateSkill(agent.TableData).GetValueInt(SkillTableKey.act_id);

			TextFX.Inst.SetUltimateSkill(
				agent.transform,
				StringTable.GetSkillText(headID, SkillTableKey.name, CharacterTable.GetUltimateSkill(agent.TableData)));
		}

		/// <summary>
		/// Only ally guardians at index 1 or higher are matched, using the gauge event at the same
		/// index. The leader, an enemy or an unknown agent reaches the throw.
		/// </summary>
		void OnUsedAction(object[] _params)
		{
			ActionAgent agent = _params[0] as ActionAgent;

			for (int i = 1; i < ally.Count; ++i)
			{
				if (agent != ally[i])
					continue;

				UsedUltimateSkill(agent, allyGaugeEvents[i] as ServantUltimateSkill);

				return;
			}

			throw new System.Exception();
		}


		/// <summary>
		/// Marks the skill as used and turns off the highlight on the target's HP bar, if the
		/// target has one.
		/// </summary>
		void UsedUltimateSkill(ActionAgent _agent, ServantUltimateSkill _sus)
		{
			_sus.UsedSkill();

			if (_agent.Target != null)
			{
				HPBar hpBar = HPBar.Get(_agent.Target);

				if (hpBar != null)
					hpBar.ShowHighlight(false);
			}
		}

		#endregion


		/// <summary>
		/// Undoes the global changes made by OnInit, and replaces the arena button handlers, camera
		/// pause and gauge rates only while References.Inst still exists.
		/// </summary>
		protected override void OnTerminate()
		{
			base.OnTerminate();

			if (arenaUI != null)
			{
				arenaUI.SetActive(false);
				Object.Destroy(arenaUI);
				arenaUI = null;
			}

			TextFX.CustomTargetHPGroup = null;

			#region 팔로우 해제

			ActionAgent.NoFallOff = false;

			#endregion


			if (References.Inst != null)
			{
				ReferencesUIRoot.Inst.buttonFunction.delegateOnClickHero = References.Inst.pc.OnClickDevilTrigger;
				ReferencesUIRoot.Inst.buttonFunction.delegateOnClickGuardian = References.Inst.summoner.OnSummon;

				References.Inst.ftc.GetComponent<AutoFTCameraModifier>().pause = false;
				NewBattleInputSystem.Show(true);

				Define.Value.realGaugeEventOnSkill = 1.0f;
				Define.Value.realGaugeEventOnDamaged = Define.Value.GaugeEventOnDamaged;

				References.Inst.summoner.SetSusbstitute(null);

				// Double speed is restored only in arena mode, because world-scene mode never
				// changed it.
				if (!worldScene)
				{
					WorldSceneLauncher.ResetDoubleSpeed(orgDoubleSpeed);
				}

				References2D.Inst.refInGameUI.autoBattle.collider.enabled = true;
			}
		}
	}
}
