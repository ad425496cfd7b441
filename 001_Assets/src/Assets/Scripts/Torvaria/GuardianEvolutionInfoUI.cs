/*
 * Lists one EvolutionSlot row for each rarity level of a single guardian. OnShow takes the
 * guardian ID and removes old rows, then instantiates a row for each rarity ID from 1 to
 * ServantTable.rarityIdMax and re-lays out the table and scroll view. Hide clears the rows and the
 * show flag, so the next OnShow builds the list again.
 */
using UnityEngine;

namespace Torvaria
{
    public class GuardianEvolutionInfoUI : BaseSceneUI
    {
        public UIScrollView mSlotView;
        public UITable mSlotTable;
        public GameObject mEvolutionSlot;

        public UILabel mTitle;

        private bool IsShow;

        void ClearSlot()
        {
            foreach (Transform _Slot in mSlotTable.transform)
            {
                Destroy(_Slot.gameObject);
            }
        }

        void AddSlot(int _GuardianId, Fensanix.ANewGDR.AData _SlotTd)
        {
            // Each row is a new instance of the row prefab parented under the table, enabled and
            // then given its slot data.
            GameObject _Slot = Fensanix.Util.InstantiatePrefab(mEvolutionSlot, mSlotTable.transform);
            _Slot.SetActive(true);
            EvolutionSlot _EvolutionSlot = _Slot.GetComponent<EvolutionSlot>();
            _EvolutionSlot.Init(_GuardianId, _SlotTd);
        }

        protected override void OnShow(object _param)
        {
            if (IsShow) return;

            IsShow = true;

            // The show parameter must be a boxed int holding the guardian's table ID; any other
            // type makes this unboxing cast throw.
            int _GuardianId = (int)_param;

            mTitle.text = StringTable.Get("$$RarerityInfo");
            ClearSlot();

            for (int i = 0; i < ServantTable.rarityIdMax; i++)
            {
                // Rarity slot IDs start at 1, hence i + 1.
                Fensanix.ANewGDR.AData _SlotTd = GameDataRepository.Inst.GetServantSlotTableData(_GuardianId, i + 1);
                AddSlot(_GuardianId, _SlotTd);
            }

            mSlotTable.Reposition();
            mSlotView.ResetPosition();
        }

        public override void Hide()
        {
            IsShow = false;
            ClearSlot();
            base.Hide();
        }

    }
}
