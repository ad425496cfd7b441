/*
 * Fills the creature portraits from table data in ID order. OnSignal spawns one effect in each
 * effect slot and hides every card. The ID count may not exceed the creatures array length.
 */
using Fensanix;
using UnityEngine;

namespace Torvaria
{
	public class InternalCreatureSommonerUI : MonoBehaviour
	{
		public CharacterPortraitUI[] creatures;
		public GameObject[] cards;
		public Transform[] effectSlots;
		public GameObject effectPrefab;

		public void Init(int[] _creatureIDs)
		{
			for (int i = 0; i < _creatureIDs.Length; i++)
			{
				var td = GameDataRepository.Inst.GetCharacterTableData(_creatureIDs[i]);
				creatures[i].Init(td, 0);
			}
		}

		void OnSignal()
		{
			foreach (var effectSlot in effectSlots)
			{
				Util.InstantiatePrefab(effectPrefab, effectSlot);
			}

			foreach (var card in cards)
			{
				card.SetActive(false);
			}
		}
	}
}
