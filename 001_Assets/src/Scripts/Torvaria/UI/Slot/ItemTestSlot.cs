/*
 * A reusable scroll view cell that shows an item's icon, name and stack count. UpdateData receives
 * an Item wrapper, fills the visuals from the item table by table ID and shows the stack count. It
 * then wires the cell's click event to send "OnClickItemIcon,<index>" to the wrapper's Target.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
	public class ItemTestSlot : UIReuseScrollViewCell
	{
		public UISprite Icon;
		public UILabel Count;
		public UILabel Name;

		/// <summary>
		/// Cell data passed to UpdateData as an object; Index stays -1 unless set.
		/// </summary>
		public class Item
		{
			public int Index = -1;
			public Inventory.Item ItemInfo = null;
			public GameObject Target = null;
			
			public Item(int _index, Inventory.Item _info, GameObject _target)
			{
				Index = _index;
				ItemInfo = _info;
				Target = _target;
			}
		}

		public void Init(int _tableID)
		{
			Init(GameDataRepository.Inst.GetItemTableData(_tableID));
			// The label shows the table ID here; UpdateData later overwrites it with the stack
			// count.
			Count.text = _tableID.ToString();
		}

		public void Init(Fensanix.ANewGDR.AData _td)
		{
			Icon.spriteName = _td.GetValue(ItemTableKey.icon);
			int _type = _td.GetValueInt(ItemTableKey.type);
			Name.text = _td.GetValue(ItemTableKey.name_kor);
		}

		public override void UpdateData(object CellData, int index)
		{
			// The `as` cast yields null for data of any other type.
			Item _item = CellData as Item;
			
			Init(_item.ItemInfo.tableID);
			ItemTable.ItemType _itemType = ItemTable.GetItemType( _item.ItemInfo.GetTableData() );

			Count.text = "x" + _item.ItemInfo.stackCount.ToString();
			
			// 이벤트리스너 달아주기
			transform.GetComponent<UIClickEvent>().SetSendMsgEvent(true, _item.Target, "OnClickItemIcon," + _item.Index.ToString());
		}
	} 
}
