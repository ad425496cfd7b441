/*
 * Names the columns of the item table as string keys. Each value is spelled exactly like its field
 * name, so code that reads a column passes ItemTableKey.x and gets the column "x".
 */
namespace Torvaria
{
	// 파일 : Table_Item
	public static class ItemTableKey
	{
		/// <summary>
		/// These are static readonly strings, not const, so their values are read when the program
		/// runs rather than copied into the code that uses them.
		/// </summary>
		public static readonly string id = "id";
		public static readonly string name_str = "name_str";
		public static readonly string name_kor = "name_kor";
		public static readonly string desc_str = "desc_str";
		public static readonly string icon = "icon";
		public static readonly string type = "type";
		public static readonly string rarity_type = "rarity_type";
		public static readonly string servant_id = "servant_id";
		public static readonly string servant_level = "servant_level";
		public static readonly string exp = "exp";
		/// <summary>
		/// Upper-case names keep the same spelling in their value. To keep the one-to-one naming,
		/// rename a field and its string together.
		/// </summary>
		public static readonly string ITEM_EXP = "ITEM_EXP";
		public static readonly string MAX_UPGRADE = "MAX_UPGRADE";
		public static readonly string team_buff_effect = "team_buff_effect";
		public static readonly string cash = "cash";
		public static readonly string buy = "buy";
		public static readonly string sell = "sell";
		public static readonly string pvp = "pvp";
		public static readonly string pvp2 = "pvp2";
		public static readonly string Guild_Shop_Point = "Guild_Shop_Point";
		public static readonly string none_random_shop_01 = "none_random_shop_01";
		public static readonly string none_random_shop_02 = "none_random_shop_02";
		public static readonly string none_random_shop_03 = "none_random_shop_03";
		public static readonly string none_pvp_01 = "none_pvp_01";
		public static readonly string none_pvp_02 = "none_pvp_02";
		public static readonly string none_guild_shop = "none_guild_shop";
	}
}
