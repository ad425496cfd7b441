/*
 * Reads shop table rows by id and names their columns. ShopTable looks up the row in
 * GameDataRepository first. GetValueInt returns the column's int, or -1 when no row exists.
 * GetValueString returns localized text, or null when no row exists.
 */
using System;
using Torvaria;


namespace Torvaria {
	
	public static class ShopTableKey {
		public static readonly string id = "id";

		public static readonly string group_id_01 = "group_id_01"; 

		public static readonly string name = "name";

		/// <summary>
		/// The column key is capitalised "Sale", unlike the field name, and lookups must use that
		/// exact spelling.
		/// </summary>
		public static readonly string sale = "Sale"; 
		public static readonly string Retention_time01_09 = "Retention_time01_09";
		public static readonly string use_cost_type = "use_cost_type";
		public static readonly string retention_cost_type = "retention_cost_type";
		public static readonly string retention_cost_value = "retention_cost_value";
	}	
	
	public static class ShopTable
	{
		public static string GetValueString(int id, string tableKey)
		{
			var table = GameDataRepository.Inst.GetShopTableData(id);
			if (table != null)
			{
				// The row only decides whether to return anything. The text comes from StringTable
				// under a key made of "$$shop", the separator, the column key, the separator and
				// the id, so the row's own value is not read.
				return StringTable.Get("$$shop" 
					+ Define.String.ArraySep + tableKey +  Define.String.ArraySep + id);
			}
			return null;
		}
		public static int GetValueInt(int id, string tableKey)
		{
			var table = GameDataRepository.Inst.GetShopTableData(id);
			if (table != null)
			{
				return table.GetValueInt(tableKey);
			}
			// -1 marks a missing row, so a stored -1 cannot be told apart from a missing row.
			return -1;
		}
		public enum ShopGachaType : int
		{
			eGacha_Gold = 1,
			eGacha_Crystal = 2,
		};
	}	
}
