/*
 * Names the columns of the servant rarity table, each value equal to its field name.
 */
namespace Torvaria
{
	// 파일 : Table_ServantRarity
	public static class ServantRarityTableKey
	{
		public static readonly string id = "id";
		public static readonly string rarity_type = "rarity_type";
		public static readonly string rarity_level = "rarity_level";
		public static readonly string monster_lv = "monster_lv";
	}
}
