/*
 * Shows one item through a shop item slot. Init(int) also switches the selection marker on, while
 * Init(int, int) writes the owned count against a maximum. The click handlers are empty.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
    public class GuardianSealSlot : MonoBehaviour
    {
        public ShopItemSlot mItem;
        public UILabel mCount;
        public GameObject mSelect;

        int mItemID;

        public void Init(int _ItemID)
        {
            mItemID = _ItemID;

            ANewGDR.AData mItemData = GameDataRepository.Inst.GetItemTableData(_ItemID);

            mItem.InitData(_ItemID, 0, false);
            mSelect.SetActive(true);
        }

        public void Init(int _ItemID, int _MaxCount)
        {
            mItemID = _ItemID;

            ANewGDR.AData mItemData = GameDataRepository.Inst.GetItemTableData(_ItemID);

            mItem.InitData(_ItemID, 0, false);
            // Text reads owned/max; for example, 3 owned of 10 gives "3/10".
            string count = References._GamerData.Inven.GetItemCount(_ItemID).ToString() + "/" + _MaxCount.ToString();
            mCount.text = count;

        }

       public void OnClickTopItem(int _Index)
       {
        
       }

        public void OnClickTreeItem()
        {

        }
    }
}
