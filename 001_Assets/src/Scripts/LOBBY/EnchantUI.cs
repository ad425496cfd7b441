/*
 * Holds the inspector references for the enchant screen, with its target, gauges, labels and party
 * or non-party groups. It also keeps the selected target ID and two untyped collections for
 * materials.
 */
using Fensanix;
using System.Collections;
using UnityEngine;

namespace Torvaria
{
	public class EnchantUI : BaseSceneUI
	{
		public Transform targetSlot;
		public Transform[] materialSlots;
		public UILabel currentExp;
		public UILabel nextExp;
		public UISprite gaugeBack;
		public UISprite currentGauge;
		public UISprite nextGauge;
		public UITable creatureSlot;
		public UILabel materialCount;
		public UILabel reqGold;
		public GameObject[] partyComp;
		public GameObject[] nonPartyComp;
		public GameObject portraitPrefab;
		public SystemMsgUI sysMsgUI;
		public EnchantDirUI enchantDirUI;
		public LobbySceneLogic lobbySceneLogic;

		private int targetID;
		/// <summary>
		/// ArrayList and Hashtable store plain objects, so any value read from them must be cast
		/// back to its type.
		/// </summary>
		private System.Collections.ArrayList selectedMaterials = new System.Collections.ArrayList();
		private Hashtable materials = new Hashtable();
	}
}
