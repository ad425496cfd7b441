/*
 * Holds the inspector references for the party screen: the hero and creature slots, selection
 * marks, the table of non-party slots, the portrait, empty-slot and plus-slot prefabs, the count
 * label and the character status panel.
 */
using UnityEngine;
//using ABDR.Cache;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    public class PartyUI : BaseSceneUI
    {
        public Transform heroSlot;
        public Transform[] creatureSlots;

        public GameObject[] selectMarks;
        public UITable nonPartySlots;        

        public GameObject portraitPrefab;
        public GameObject emptySlotPrefab;
        public GameObject plusSlotPrefab;

        public UILabel numberText;
        
        public CharacterStatusUI charStatUI;

    }
}
