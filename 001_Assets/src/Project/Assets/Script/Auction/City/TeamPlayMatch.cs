/*
 * Spreads enemy aggro across the player's side as enemies join a fight. Set is the entry point for
 * each enemy. Match picks the player tanker with the fewest enemies so far. AddAggro gives the
 * enemy a timed burst of aggro on that tanker, and ReassignMobs points each player character at an
 * enemy tanker, or at any enemy, in round robin. After PhaseStartBattle_RemoveTankerAggroTime the
 * burst is taken back and aggro is redirected by class through ReleaseTankerAggro. matchInfo, mobs
 * and mobTankerList are shared by these steps, pruned in OnDie and reset once the last enemy dies.
 */
using UnityEngine;
using System.Collections;
using Fensanix.Action;
using Fensanix;
using static Fensanix.Util;
using static Fensanix.ANewGDR;

namespace Torvaria
{

	public class TeamPlayMatch : MonoBehaviour
	{
		private ArrayList mobs = new ArrayList ();
		/// <summary>
		/// Maps each player tanker agent to the enemies matched to it. Match creates an entry the
		/// first time it meets a tanker.
		/// </summary>
		private Hashtable matchInfo = new Hashtable ();
		/// <summary>
		/// Enemies of a tanker class. ReassignMobs prefers these as aggro targets for player
		/// characters.
		/// </summary>
		private ArrayList mobTankerList = new ArrayList();

		private static TeamPlayMatch instTeamPlayMatch = null;
		public static TeamPlayMatch Inst { get { return instTeamPlayMatch; } }

		/// <summary>
		/// Uses Util.CheckCondition to check that no instance is registered yet, then registers
		/// this one for Inst.
		/// </summary>
		private void Awake ()
		{
			Util.CheckCondition (instTeamPlayMatch == null);
			instTeamPlayMatch = this;
		}

		private bool IsTanker (AData _td)
		{
			ClassType _class = (ClassType)_td.GetValueInt (CharacterTableKey.class_type);
			switch (_class)
			{
				case ClassType.PhyiscalTanker:
				case ClassType.MagicTanker:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Returns true when no summoned creature is closer to the player than CheckDistStandalone.
		/// That includes the case where there are no creatures.
		/// </summary>
		private bool CheckStandalone ()
		{
			GameObject[] party = References.Inst.summoner.Creatures;
			foreach( GameObject obj in party)
			{
				Vector3 distance = References.Inst.pc.PlayerGameObject.transform.position - obj.transform.position;
				if (distance.magnitude < Define.Value.CheckDistStandalone)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Builds the candidate tanker list. When standalone, only the player is returned.
		/// Otherwise the list holds the player and each targetable summoned tanker. If that leaves
		/// it empty, the player is added alone, so the list is never empty, which Match relies on.
		/// </summary>
		private ArrayList GetPlayerTankers ()
		{
			ArrayList result = new ArrayList ();
			ActionAgent pAgent = ActionAgent.Get (References.Inst.pc.PlayerGameObject);
			if (CheckStandalone())
			{
				result.Add(pAgent);
				return result;
			}
			
			if (IsTanker (pAgent.TableData))
				result.Add (pAgent);

			foreach (GameObject obj in References.Inst.summoner.Creatures)
			{
				ActionAgent agent = ActionAgent.Get (obj);
				if ((agent == null) || (!agent.IsTargetable ()))
					continue;

				if (IsTanker (agent.TableData))
					result.Add (agent);
			}

			if (result.Count == 0)
				result.Add (pAgent);

			return result;
		}

		/// <summary>
		/// The player agent is first, followed by every summoned creature that can act.
		/// </summary>
		private ArrayList GetPlayerCharacters ()
		{
			ArrayList result = new ArrayList ();
			ActionAgent pAgent = ActionAgent.Get (References.Inst.pc.PlayerGameObject);
			result.Add (pAgent);
		
			foreach (GameObject obj in References.Inst.summoner.Creatures)
			{
				ActionAgent agent = ActionAgent.Get (obj);
				if ((agent == null) || (!agent.IsActable()))
					continue;
			
				result.Add (agent);
			}

			return result;
		}

		/// <summary>
		/// Maps the owner's class to the classes it should target once the opening tanker aggro is
		/// released. Any class not listed here throws.
		/// </summary>
		private int[] GetPrimaryClassTypes (ActionAgent _owner)
		{
			ClassType classType = (ClassType)_owner.TableData.GetValueInt (CharacterTableKey.class_type);
			switch (classType)
			{
				case ClassType.PhyiscalTanker:
				case ClassType.MagicTanker:
					return new int[]{(int)ClassType.PhyiscalLongDealer, (int)ClassType.MagicDealer};
				
				case ClassType.PhyiscalShortDealer:
					return new int[]{(int)ClassType.Supporter};
					
				case ClassType.PhyiscalLongDealer:
				case ClassType.MagicDealer:
					return new int[]{(int)ClassType.PhyiscalShortDealer};
					
				case ClassType.Supporter:
					return new int[]{(int)ClassType.Supporter};
					
				default:
					throw new System.Exception();
			}
		}

		/// <summary>
		/// Cancels the opening tanker aggro by applying the negated tanker point to _target. Then
		/// it gives PrimaryAggroPoint to each targetable agent in _targets whose class is one of
		/// the owner's preferred classes; the inner break means each agent gets it at most once.
		/// </summary>
		private void ReleaseTankerAggro (ActionAgent _owner, ActionAgent _target, ArrayList _targets)
		{
			_owner._AggroSystem.SetAggro (_target.gameObject, -Define.Value.PhaseStartBattle_TankerAggroPoint);
			int[] primaryClassTypes =GetPrimaryClassTypes (_owner);
			foreach (ActionAgent hAgent in _targets)
			{
				if (!hAgent.IsTargetable())
					continue;
				foreach (int classType in primaryClassTypes)
				{
					if (classType == hAgent.TableData.GetValueInt(CharacterTableKey.class_type))
					{
						_owner._AggroSystem.SetAggro (hAgent.gameObject, Define.Value.PrimaryAggroPoint);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Points every player character at an enemy. Example: three characters and two enemy
		/// tankers get tankers 0, 1, 0 through count modulo clients.Count. With no enemy tanker,
		/// all mobs are used; clients is never empty here because Set adds the mob first. If there
		/// are more clients than characters, nothing is reassigned.
		/// </summary>
		private void ReassignMobs (ActionAgent _newMob)
		{
			if (IsTanker (_newMob.TableData))
				mobTankerList.Add (_newMob);
			ArrayList clients = mobTankerList;
			if (clients.Count == 0)
				clients = mobs;
				
			ArrayList characters = GetPlayerCharacters ();
			if (characters.Count < clients.Count)
				return;

			// Deferred per pair. It does nothing if the agent read from the first argument can no
			// longer act or has no aggro entry for the second. Otherwise it releases that agent's
			// tanker aggro, using mobs as the redirect targets.
			BaseDelegateParams removeAggroFunc = delegate (object[] _params)
			{
				ActionAgent client = _params[0] as ActionAgent;
				if (!client.IsActable())
					return;

				ActionAgent character = _params[1] as ActionAgent;
				if (!client._AggroSystem.Contains(character.gameObject))
					return;

				ReleaseTankerAggro (client, character, mobs);
			};

			int count = 0;
			foreach (ActionAgent character in characters)
			{
				// Clears the character's aggro so the chosen client is its only entry.
				character._AggroSystem.Clear ();
				ActionAgent client = clients [count++ % clients.Count] as ActionAgent;
				character._AggroSystem.SetAggro (client.gameObject, Define.Value.PhaseStartBattle_TankerAggroPoint);
				MonoBehaviourFunctions.Inst.CallFuncAfterSeconds (Define.Value.PhaseStartBattle_RemoveTankerAggroTime, removeAggroFunc, character, client);
			}
		}

		/// <summary>
		/// Gives the mob tanker aggro on its matched player tanker. It schedules the release, which
		/// redirects to the player characters present at that time, and then reassigns player
		/// aggro.
		/// </summary>
		private void AddAggro (ActionAgent _mob, ActionAgent _playerTanker)
		{
			_mob._AggroSystem.SetAggro (_playerTanker.gameObject, Define.Value.PhaseStartBattle_TankerAggroPoint);
			BaseDelegateParams removeAggroFunc = delegate (object[] _params)
			{
				if (!_mob.IsActable())
					return;
				ReleaseTankerAggro (_mob, _playerTanker, GetPlayerCharacters());
			};
			MonoBehaviourFunctions.Inst.CallFuncAfterSeconds (Define.Value.PhaseStartBattle_RemoveTankerAggroTime, removeAggroFunc);
			ReassignMobs (_mob);
		}

		/// <summary>
		/// The first tanker with no entry takes the mob at once. Otherwise the tanker with the
		/// fewest mobs wins, and the earliest wins a tie because the test is strict. Example:
		/// tanker A with 2 and tanker B with 1 gives B.
		/// </summary>
		private ActionAgent Match (ActionAgent _mob)
		{
			ArrayList tankers = GetPlayerTankers ();
			int mobCount = int.MaxValue;
			ActionAgent matched = null;
			foreach (ActionAgent playerTanker in tankers)
			{
				ArrayList mobList = matchInfo [playerTanker] as ArrayList;
				
				if (mobList == null)
				{
					mobList = new ArrayList ();
					mobList.Add (_mob);
					matchInfo.Add (playerTanker, mobList);
					return playerTanker;
				}
				
				if (mobList.Count < mobCount)
				{
					mobCount = mobList.Count;
					matched = playerTanker;
				}
			}
			
			(matchInfo[matched] as ArrayList).Add (_mob);
			return matched;
		}

		/// <summary>
		/// The agent must be on an enemy layer. mobs.Add must come before AddAggro so that
		/// ReassignMobs has a non-empty fallback list.
		/// </summary>
		public void Set (ActionAgent _agent)
		{
			Util.CheckCondition (Identifier.Instance.IsEnemy (_agent.gameObject.layer) == true);
			
			ActionAgent matched = Match (_agent);

			mobs.Add (_agent);

			AddAggro (_agent, matched);
			// Subscribes OnDie so this mob is pruned from every list when it dies.
			_agent._Stat.eventOnDie += new BaseDelegateParams (OnDie);
		}

		/// <summary>
		/// Runs only once mobs is empty, dropping all tanker matches and enemy tankers.
		/// </summary>
		private void Clear ()
		{
			matchInfo.Clear ();
			mobTankerList.Clear();
		}

		/// <summary>
		/// Unsubscribes using a new delegate, which delegate equality matches to the one added in
		/// Set. It removes the agent from every list and resets the matches when no mob remains.
		/// </summary>
		private void OnDie (object[] _params)
		{
			ActionAgent agent = (_params[0] as Stat).Agent;
			agent._Stat.eventOnDie -= new BaseDelegateParams (OnDie);
			mobs.Remove (agent);
			mobTankerList.Remove (agent);
			foreach (ArrayList mobList in matchInfo.Values)
				mobList.Remove (agent);
			if (mobs.Count == 0)
				Clear ();
		}
	}
}
