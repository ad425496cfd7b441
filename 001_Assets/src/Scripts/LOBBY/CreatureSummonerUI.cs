/*
 * Builds a creature summon display by instantiating a prefab chosen by how many creature IDs are
 * given, placing it under slot and passing the IDs to its InternalCreatureSommonerUI. OnEnable
 * runs this with testCreatureIDs when any are set, and CoroutineEnd hides and destroys the
 * instance after timeEnd seconds.
 */
using Fensanix;
using System.Collections;
using UnityEngine;

namespace Torvaria
{
	public class CreatureSummonerUI : MonoBehaviour
	{
		public Transform slot;
		public GameObject prefab1;
		public GameObject prefab5;

		private GameObject summoner;
		public float timeEnd = 10f;
		public int[] testCreatureIDs;

		public void StartDir(int[] _creatureIDs)
		{
			GameObject prefab = null;

			// Exactly one ID selects prefab1; any other count, zero included, selects prefab5.
			if (_creatureIDs.Length == 1)
			{
				prefab = prefab1;
			}
			else
			{
				prefab = prefab5;
			}

			summoner = Util.InstantiatePrefab(prefab, slot);
			summoner.GetComponent<InternalCreatureSommonerUI>().Init(_creatureIDs);
		}

		IEnumerator CoroutineEnd()
		{
			yield return new WaitForSeconds(timeEnd);

			summoner.SetActive(false);
			Destroy(summoner);
			summoner = null;
		}

		void OnEnable()
		{
			if (testCreatureIDs.Length == 0)
				return;

			StartDir(testCreatureIDs);
		}
	}
}
