/*
 * Provides the equipment screen's inspector references and tab control. Both ActiveTab overloads
 * end in tabUI.On with a TabIndex, and EnableCloseBtn shows or hides the close button.
 */
using Fensanix;
using static Fensanix.ABDR;
using static Fensanix.ANewGDR;
//using Fensanix.Cloud.TableData;
using UnityEngine;

namespace Torvaria
{
	public class EquipmentUI : BaseSceneUI
	{
		public enum TabIndex
		{
			All	= 0,
			Equip,
			Costume,
			Consume
		}

		public TabUI tabUI;

		/// <summary>
		/// These lengths are only defaults; Unity replaces them with the serialized arrays set in
		/// the inspector.
		/// </summary>
		public GameObject[] equipmentSlots = new GameObject[8];
		public GameObject[] costumeSlots = new GameObject[3];

		public Transform invenSlotParent;
		public GameObject itemPrefab;
		public GameObject emptyInvenSlotPrefab;
		public GameObject plusInvenSlotPrefab;

		public GameObject closeBtn;
		public ItemInfoUI itemInfoUI;

		public LobbySceneLogic logic;

		private Stat stat;
		private TableData charTable;

		public void EnableCloseBtn(bool _enable)
		{
			closeBtn.SetActive(_enable);
		}

		/// <summary>
		/// The int is cast with no range check, so 2 selects Costume, while 7 becomes a TabIndex
		/// with no named value.
		/// </summary>
		public void ActiveTab(int _index)
		{
			ActiveTab((TabIndex)_index);
		}

		public void ActiveTab(TabIndex _index)
		{
			tabUI.On(_index);
		}
	}
}
