/*
 * Column-name strings for the scenario scene table, with colour channels for the name and
 * description stored as separate columns.
 */
using UnityEngine;

namespace Torvaria
{
//group_id,char_id,port_file,port_loc,next_group_id,auto_time,desc_name,desc,
	public static class ScenarioSceneDataKey {

		public static string group_id      = "group_id";
		/// <summary>
		/// The field is char_id but the column key is "chara_id", unlike the header comment above.
		/// </summary>
		public static string char_id       = "chara_id";
		public static string port_file     = "port_file";
		public static string port_loc      = "port_loc";
		public static string next_group_id = "next_group_id";
		public static string auto_time     = "auto_time";

		public static string desc_name = "desc_name";
		public static string desc      = "desc";
		
		public static string end_quest = "end_quest";

		/// <summary>
		/// Each channel is its own column, so name and description colours take three lookups each.
		/// </summary>
		public static string name_r = "name_r";
		public static string name_g = "name_g";
		public static string name_b = "name_b";
		
		public static string desc_r = "desc_r";
		public static string desc_g = "desc_g";
		public static string desc_b = "desc_b";

		public static string voice_path = "voice_path";
	}
}
