/*
 * Storage screen with All, Equip, Costume and Consume tabs; ActiveTab forwards the chosen index to
 * TabUI, and the slot parent and slot prefabs are exposed for slot creation.
 */
using UnityEngine;
//using ABDR.Cache;

namespace Torvaria
{
    public class StorageUI : BaseSceneUI
    {
        public enum TabIndex
        {
            All = 0,
            Equip,
            Costume,
            Consume
        }

        public TabUI tabUI;

        public Transform storageSlotParent;
        public GameObject emptyStorageSlotPrefab;
        public GameObject plusStorageSlotPrefab;

        public void ActiveTab(TabIndex _index)
        {
            tabUI.On(_index);
        }

        
    }
}
