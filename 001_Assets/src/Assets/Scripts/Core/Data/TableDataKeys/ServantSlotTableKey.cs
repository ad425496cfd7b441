/*
 * Holds two things: the layout of a servant's equipment slots as numbers, and the column names of
 * the servant slot table as strings.
 */
namespace Torvaria
{
	// 파일 : Table_ServantSlot (ID: servant_id.rarity_id)
	public static class ServantSlotTableKey
	{
		// 장비 위치: 1..gear_count 일반 장비, super_gear_postion.. 초월 장비, hero_gear_postion.. 영웅 장비
		public static readonly int slot_count = 6;
		public static readonly int gear_count = 6;
		public static readonly int super_gear_count = 2;
		/// <summary>
		/// The positions run on without gaps: normal gear takes 1–6, super gear takes 7 and 8 (7
		/// plus a count of 2), and hero gear takes 9 and 10. Changing one count means moving the
		/// start position that follows it.
		/// </summary>
		public static readonly int super_gear_postion = 7;
		public static readonly int hero_gear_count = 2;
		public static readonly int hero_gear_postion = 9;

		public static readonly string servant_id = "servant_id";
		public static readonly string rarity_id = "rarity_id";
		public static readonly string item = "item";
		public static readonly string id = "id";
		/// <summary>
		/// There are six numbered item columns, the same number as gear_count and slot_count.
		/// </summary>
		public static readonly string item1_id = "item1_id";
		public static readonly string item2_id = "item2_id";
		public static readonly string item3_id = "item3_id";
		public static readonly string item4_id = "item4_id";
		public static readonly string item5_id = "item5_id";
		public static readonly string item6_id = "item6_id";
	}
}
