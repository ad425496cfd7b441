using System;
using UnityEngine;
using static Fensanix.ANewGDR;
using Fensanix;

namespace Torvaria {

//Cutscene.csv
//				ID		StageID		Trigger		background		scene		gacha_01
//				int		int			int			String			String		int
//				ID	StageID TriggerType background scene startgacha_01 endgacha_01
public static class CutsceneDataKey {

	public static string id = "id";
	public static string stageid = "stageid";
	public static string trigger = "trigger";
	public static string back = "back";
	public static string scene = "scene";
	public static string gacha = "gacha";	

	/// <summary>
	/// Stored as an int in the trigger column: 0 is Start and 1 is End, so these numbers must stay
	/// as they are.
	/// </summary>
	public enum TriggetType : int {
		Start = 0,
		End   = 1	
	}
}

}
