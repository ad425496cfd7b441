/*
 * Every half second, sums NumCreatures over all ASpawner components under this object, inactive
 * ones included, into num for viewing in the inspector.
 */
using UnityEngine;
using System.Collections;
using Torvaria;
using Fensanix;
using System.Collections.Generic;

namespace Test
{
    public class CreatureCounter : MonoBehaviour
    {
        private ASpawner[] spawners;

        public int num;

        void Awake()
        {
            // Collected once, so spawners added later are not counted.
            spawners = GetComponentsInChildren<ASpawner>(true);
            StartCoroutine(CoroutineCount());
        }

        IEnumerator CoroutineCount()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.5f);
                num = 0;

                foreach (ASpawner spawner in spawners)
                {
                    num += spawner.NumCreatures;
                }
            }
        }
    }
}
