/*
 * Names the columns of the Expedition table as static readonly strings, alongside a few slot-count
 * integers. Callers pass these strings as keys when reading row values, so each string must match
 * its column header exactly.
 */
using Fensanix;
using static Fensanix.ANewGDR;
//using Sm;

namespace Torvaria
{
	// ------------------------------------------------------------
	/// scriptName = "ExpeditionTable"
	/// dataName   = "Expedition.xls"
	/// tableName  = "Expedition"
	/// startLine  = 5

	/// keyName    = "ExpeditionTableKey"
	/// rowName    = "Expedition_row"
	/// tableDatabaseName = "ExpeditionTableDatabase"
	/// itemDatabaseName  = "ExpeditionItemDatabase"
	// ------------------------------------------------------------

    public static class ExpeditionTableKey
    {
        // 슬롯 상수
		public static readonly int    count_item_id             = 2;
		/// <summary>
		/// The counts are static readonly rather than const, so callers read them at run time
		/// instead of having the values copied in at compile time.
		/// </summary>
		public static readonly int    count_list                = 6;
		public static readonly int    cash_count                = 2;
		public static readonly int    max_count                 = 4;

	        /// <summary>
	        /// Each string here equals its field name, so renaming a field is harmless, but
	        /// changing a string changes which column is read.
	        /// </summary>
	        public static readonly string id                        = "id";
        public static readonly string drop                      = "drop";
        public static readonly string num                       = "num";
        public static readonly string desc                      = "desc";
        public static readonly string name                      = "name";
        public static readonly string need_power                = "need_power";
        public static readonly string lv                        = "lv";
        public static readonly string gold                    = "gold";
    }
}
