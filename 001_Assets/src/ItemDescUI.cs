/*
 * Shows an item popup with the item's table name, description and the player's owned count, and
 * remembers which item it shows. Hide forgets that id and closes only the inner window.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	//아이템 설명 말풍선.. 아이템 아이콘을 누르고 있는 동안 이름, 설명, 가진 개수를 보여준다.
	public class ItemDescUI : MonoBehaviour
	{
		public GameObject	window;
		public UILabel		mName;
		public UILabel		mDesc;
		public UILabel		mCount;

		private int mItemId;

		public int ItemId { get { return mItemId; } }

		public void OnShow(int _ItemId)
		{
			mItemId = _ItemId;

			AData td = GameDataRepository.Inst.GetItemTableData(_ItemId);
			// An id with no table row hides the popup instead of leaving stale text visible.
			if (td == null)
			{
				Hide();
				return;
			}

			if (mName != null)
			{
				mName.text = StringTable.GetItemText(_ItemId, ItemTableKey.name_str, td);
			}
			if (mDesc != null)
			{
				mDesc.text = StringTable.GetItemText(_ItemId, ItemTableKey.desc_str, td);
			}
			if (mCount != null)
			{
				mCount.text = (References._GamerData != null) ? References._GamerData.Inven.GetItemCount(_ItemId).ToString() : string.Empty;
			}

			if (window != null)
			{
				window.SetActive(true);
			}
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			mItemId = 0;
			if (window != null)
			{
				window.SetActive(false);
			}
		}
	}
}
