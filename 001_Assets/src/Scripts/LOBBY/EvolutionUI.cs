/*
 * Shows two creature portraits for evolution. StartDir loads table data for the left and right IDs
 * into ports[0] and ports[1]. OnSignal spawns the effect, hides every portrait and shows the
 * result object.
 */
using Fensanix;
using UnityEngine;

namespace Torvaria
{
	public class EvolutionUI : MonoBehaviour
	{
		public CharacterPortraitUI[] ports;
		public Transform effSlot;
		public GameObject effPrefab;

		public GameObject result;
		public CharacterPortraitUI resultPort;

		public int[] testCreatures; //length must 0 or 2

		public void StartDir(int _leftID, int _rightID)
		{
			var td = GameDataRepository.Inst.GetCharacterTableData(_leftID);
			ports[0].Init(td, 0);
			td = GameDataRepository.Inst.GetCharacterTableData(_rightID);
			ports[1].Init(td, 0);
		}

		void OnSignal()
		{
			Util.InstantiatePrefab(effPrefab, effSlot);
			foreach (var port in ports)
			{
				port.gameObject.SetActive(false);
			}
			result.SetActive(true);
		}

		void OnEnable()
		{
			// Any length other than two skips the test run, so StartDir never indexes past the
			// array.
			if (testCreatures.Length != 2)
				return;

			StartDir(testCreatures[0], testCreatures[1]);
		}
	}
}
