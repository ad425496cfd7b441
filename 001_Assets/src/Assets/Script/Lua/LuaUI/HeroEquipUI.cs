/*
 * Declares the state of an equipment scene UI: an item prefab, eight equipment slots, three
 * costume slots, an inventory link, stat and table data, and an equip flag that starts true.
 */
using UnityEngine;

namespace Torvaria
{
	using Net;
	using Fensanix;
	using static Fensanix.ANewGDR;
	using static Fensanix.ABDR;

	public class HeroEquipUI : BaseSceneUI 
	{
		public GameObject ItemPrefab;

		public GameObject[] equipmentSlots = new GameObject[8];		
		public GameObject[] costumeSlots = new GameObject[3];

        public InventoryUI Inven;

        private Stat CharStat;
        private TableData CharTable;
        
        private TableData EquipmentTable;
        private bool IsEquipOK = true;

        /// <summary>
        /// Thirteen prefab entries, separate from the eight equipment slot objects.
        /// </summary>
        public GameObject[] EquipmentPerfab = new GameObject[13];

	}
}
