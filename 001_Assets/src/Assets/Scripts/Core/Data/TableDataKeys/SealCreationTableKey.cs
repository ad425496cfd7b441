/*
 * Names the columns of the seal creation table: item_id, gold, and four numbered id/count pairs
 * (item1_id with item1_count through item4_id with item4_count). Each value equals its field name.
 */
namespace Torvaria
{
	// 파일 : Table_SealCreation
	public static class SealCreationTableKey
	{
		public static readonly string item_id = "item_id";
		public static readonly string gold = "gold";
		public static readonly string item1_id = "item1_id";
		public static readonly string item1_count = "item1_count";
		public static readonly string item2_id = "item2_id";
		public static readonly string item2_count = "item2_count";
		public static readonly string item3_id = "item3_id";
		public static readonly string item3_count = "item3_count";
		public static readonly string item4_id = "item4_id";
		public static readonly string item4_count = "item4_count";
	}
}
