/*
 * Declares column-name keys for four reward tables: PvP rewards, guild active-point rewards, guild
 * attendance and perfect clear. Each key class has no instances or logic and only supplies the
 * exact strings used to look up values in a row. Some classes also carry an integer slot count
 * declared next to the names.
 */
using Fensanix;
using static Fensanix.ANewGDR;
//using Sm;

namespace Torvaria
{
	// ------------------------------------------------------------
	public static class PvPRewardKey
	{
		// 슬롯 상수
		public static readonly int    item_count                = 2;

		/// <summary>
		/// PvP reward rows are keyed by id. rank_min and rank_max are separate columns, so a caller
		/// reads both to test a rank range.
		/// </summary>
		public static readonly string id                        = "id";
		public static readonly string rank_min                  = "rank_min";
		public static readonly string rank_max                  = "rank_max";
		/// <summary>
		/// The name carries a literal _0 suffix, so it names one specific column as written. A
		/// caller wanting another slot must build its own name.
		/// </summary>
		public static readonly string item_0                    = "item_0";
		public static readonly string itemcount_0               = "itemcount_0";
		public static readonly string gold                      = "gold";
		public static readonly string cash                      = "cash";
		public static readonly string point                     = "point";
	}
}

// dataName = "GuildActivePointReward.xls"
// tableName = "GuildActivePointReward"
// startLine = 5

// keysName = "GuildActivePointRewardKey"
// flagsName = "GADColumnFlags"

namespace Torvaria
{
	// ------------------------------------------------------------
	/// KeyName
	public static class GuildActivePointRewardKey
	{
		// 슬롯 상수
		public static readonly int    item_count                = 2;
		
		/// <summary>
		/// Shares the id, item_0, itemcount_0, gold, cash and point strings with PvPRewardKey but
		/// replaces the rank pair with a single min column.
		/// </summary>
		public static readonly string id                        = "id";
		public static readonly string min                       = "min";
		public static readonly string item_0                    = "item_0";
		public static readonly string itemcount_0               = "itemcount_0";
		public static readonly string gold                      = "gold";
		public static readonly string cash                      = "cash";
		public static readonly string point                     = "point";
	}
}

// dataName = "GuildAttend.xls"
// tableName = "GuildAttend"
// startLine = 5

// keysName = "GuildAttendKey"
// flagsName = "GADColumnFlags"

namespace Torvaria
{
	// ------------------------------------------------------------
	/// KeyName
	public static class GuildAttendKey
	{
		/// <summary>
		/// These keys declare no integer count; item and item_count are both plain column names.
		/// </summary>
		public static readonly string id                        = "id";
		public static readonly string day                       = "day";
		public static readonly string attend                    = "attend";
		public static readonly string item                      = "item";
		/// <summary>
		/// Here item_count is a string column name, while PvPRewardKey.item_count is an int. Code
		/// copied between the two classes will not compile without changes.
		/// </summary>
		public static readonly string item_count                = "item_count";
		public static readonly string gold                      = "gold";
		public static readonly string cash                      = "cash";
	}
}

// dataName = "PerfactClear.xls"
// tableName = "PerfactClear"
// startLine = 5

// keysName = "PerfactClearKey"
// flagsName = "GADColumnFlags"

namespace Torvaria
{
	// ------------------------------------------------------------
	/// KeyName
	public static class PerfactClearKey
	{
		/// <summary>
		/// ItemCount (an int) and item_count (a string) differ only in case and underscore, so pick
		/// the member by its type.
		/// </summary>
		public static readonly int    ItemCount                 = 3;

		public static readonly string id                        = "id";
		public static readonly string cash                      = "cash";
		public static readonly string gold                      = "gold";
		public static readonly string item                      = "item";
		public static readonly string item_count                = "item_count";
	}
}
