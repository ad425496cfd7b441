/*
 * Runs a chain of test grants in a fixed order: team level, all soulstones, cash, gold, tickets,
 * then two item grants. Each step hooks its completion handler to that step's eventOnEnd and calls
 * Set. The handler then starts the next step, so each grant waits for the previous one to finish.
 * Every step reads its amount from currentParams.
 */
using UnityEngine;

namespace Torvaria {
	public static class SevantTestMobileCheat {
		public class StartParams {
			public readonly int		teamLevel;
			public readonly int		soulstoneCount;
			public readonly int		cash;
			public readonly int		gold;
			public readonly int		ticket;
			public readonly int		cleanUp;
			public readonly int		expPotion;

			public StartParams (int _teamLevel, int _soulstoneCount, int _cash, int _gold, int _ticket, int _cleanUp, int _expPotion) {
				teamLevel = _teamLevel;
				soulstoneCount = _soulstoneCount;
				cash = _cash;
				gold = _gold;
				ticket = _ticket;
				cleanUp = _cleanUp;
				expPotion = _expPotion;
			}
		}

		/// <summary>
		/// Replaced by each Start call, so a chain already running reads the new values in its
		/// remaining steps.
		/// </summary>
		private static StartParams	currentParams = null;

		public static void Start (StartParams _params) {
			currentParams = _params;

			// Removing the handler before adding it keeps it registered only once, even if Start
			// runs again.
			ServantTestAddTeamLevel.eventOnEnd -= OnCompleteCheatTeamLevel;
			ServantTestAddTeamLevel.eventOnEnd += OnCompleteCheatTeamLevel;

			ServantTestAddTeamLevel.Set(currentParams.teamLevel);
		}

		static void OnCompleteCheatTeamLevel () {
			ServantTestAddAllSoulstones.eventOnEnd -= OnCompleteCheatAllSoulStones;
			ServantTestAddAllSoulstones.eventOnEnd += OnCompleteCheatAllSoulStones;

			ServantTestAddAllSoulstones.Set(currentParams.soulstoneCount);
		}

		static void OnCompleteCheatAllSoulStones () {
			ServantTestAddCash.eventOnEnd -= OnCompleteCheatCash;
			ServantTestAddCash.eventOnEnd += OnCompleteCheatCash;

			ServantTestAddCash.Set(currentParams.cash);
		}

		static void OnCompleteCheatCash () {
			ServantTestAddGold.eventOnEnd -= OnCompleteCheatGold;
			ServantTestAddGold.eventOnEnd += OnCompleteCheatGold;

			ServantTestAddGold.Set(currentParams.gold);
		}

		static void OnCompleteCheatGold () {
			ServantTestAddTicket.eventOnEnd -= OnCompleteCheatTicket;
			ServantTestAddTicket.eventOnEnd += OnCompleteCheatTicket;

			ServantTestAddTicket.Set(currentParams.ticket);
		}

		static void OnCompleteCheatTicket () {
			ServantTestAddItem.eventOnEnd -= OnCompleteCheatCleanUp;
			ServantTestAddItem.eventOnEnd += OnCompleteCheatCleanUp;

			ServantTestAddItem.Set(5000001, currentParams.cleanUp);
		}

		/// <summary>
		/// Both item grants share ServantTestAddItem's event, so this handler unsubscribes itself
		/// before the second grant. Otherwise that grant's completion would call it again and start
		/// the grant over.
		/// </summary>
		static void OnCompleteCheatCleanUp () {
			ServantTestAddItem.eventOnEnd -= OnCompleteCheatCleanUp;
			ServantTestAddItem.Set(7000004, currentParams.expPotion);
		}
	}

}
