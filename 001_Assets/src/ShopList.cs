/*
 * Fills an NGUI table with shop item slots: each Add…Slot method instantiates one prefab, parents
 * it under _Table, sets its scale, increments _ListCount and passes the item data to the slot's
 * component. Adding a slot does not lay the table out. Reposition does that after a 0.1 second
 * wait, and RemoveChildAll destroys every row before calling it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Torvaria
{
	public class ShopList : MonoBehaviour
	{
		public UITable _Table;
		public UIScrollView _ScrollView;

		public GameObject _RandomPrefab;
		public GameObject _GachaPrefab;
		public GameObject _GoldPrefab;
		public GameObject _CashPrefab;
		public GameObject _ExtraPrefab;		
		public GameObject _SpecialPrefab;

		private int _ListCount;

		public void AddRandomShopSlot(int nItemID, int nSlotNum, int nCount, bool bSold)
		{
			GameObject GoldItem = Instantiate(_RandomPrefab) as GameObject;
			GoldItem.transform.parent = _Table.transform;
			// Random, extra and special rows use a fixed 0.8 scale, while gacha rows copy the
			// table's own localScale.
			GoldItem.transform.localScale = new Vector3(0.8f, 0.8f);
			_ListCount++;

			ShopSlot newSlot = GoldItem.GetComponent<ShopSlot>();
			newSlot.AddData(nItemID, nSlotNum, nCount, bSold);
		}

		public void AddGachaShopSlot(int nItemID, int nSlotNum, bool bSold, int _bounsCount)
		{
			GameObject GachaItem = Instantiate(_GachaPrefab) as GameObject;
			GachaItem.transform.parent = _Table.transform;
			GachaItem.transform.localScale = _Table.transform.localScale;
			_ListCount++;

			// Gacha rows use ShopGachaSlot, whose AddData takes a bonus count where the other rows
			// take a stack count.
			ShopGachaSlot newSlot = GachaItem.GetComponent<ShopGachaSlot>();
			newSlot.AddData(nItemID, nSlotNum, bSold, _bounsCount);
		}

		public void AddExtraShopSlot(int nItemID, int nSlotNum, int nCount, bool bSold)
		{
			GameObject ExtraItem = Instantiate(_ExtraPrefab) as GameObject;
			ExtraItem.transform.parent = _Table.transform;
			ExtraItem.transform.localScale = new Vector3(0.8f, 0.8f);
			_ListCount++;

			ShopSlot newSlot = ExtraItem.GetComponent<ShopSlot>();
			newSlot.AddData(nItemID, nSlotNum, nCount, bSold);
		}

		public void AddSpecialShopSlot(int nItemID, int nSlotNum, int nCount, bool bSold)
		{
			GameObject SpecialItem = Instantiate(_SpecialPrefab) as GameObject;
			SpecialItem.transform.parent = _Table.transform;
			SpecialItem.transform.localScale = new Vector3(0.8f, 0.8f);
			_ListCount++;

			ShopSlot newSlot = SpecialItem.GetComponent<ShopSlot>();
			newSlot.AddData(nItemID, nSlotNum, nCount, bSold);
		}

		public void Reposition()
		{
			StartCoroutine(onReposition());
		}

		private IEnumerator onReposition()
		{
			// Unity destroys objects at the end of the frame, so the wait lets rows removed by
			// RemoveChildAll drop out of the table before it is laid out again.
			yield return new WaitForSeconds(0.1f);
			_Table.Reposition();

			if (_ScrollView != null)
				_ScrollView.ResetPosition();
		}

		public void RemoveChildAll()
		{
			List<Transform> t = _Table.GetChildList();
			foreach (Transform g in t)
				Destroy(g.gameObject);

			_ListCount = 0;

			Reposition();
		}
	}
}
