/*
 * Column-name strings for the coin shop and event shop tables, passed as keys when reading values
 * from a row, plus a fixed slot count for the event shop.
 */
using Torvaria;

namespace Torvaria {
	public static class CoinShopTableKey
	{
		public static readonly string id			 = "id";
		public static readonly string real_cash 	 = "real_cash";
		public static readonly string cash_coin 	 = "cash_coin";
		public static readonly string prefab 		 = "prefab";
		public static readonly string onsale 		 = "onsale";
		public static readonly string bonus_per_once = "bonus_per_once";
		public static readonly string google 		 = "google";
		
	}

	public static class EventShopTableKey
	{
		/// <summary>
		/// A count kept beside the keys and fixed at 3; it is not a column name.
		/// </summary>
		public static readonly int slot_count = 3;

		public static readonly string id		 = "id";
		public static readonly string slot		 = "slot";
		public static readonly string type		 = "type";
		public static readonly string value		 = "value";
		public static readonly string buy_type	 = "buy_type";
		public static readonly string buy_value	 = "buy_value";
	}
}
