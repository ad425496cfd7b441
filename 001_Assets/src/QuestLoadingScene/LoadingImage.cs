/*
 * Picks what the loading screen shows. SetTip chooses between a story line and a gameplay tip, and
 * the chance of a story line grows with team level. Set swaps in one randomly chosen loading
 * prefab under this object and destroys the one shown before.
 */
using Debug = UnityEngine.Debug;


using UnityEngine;

using Fensanix;
using Rand = UnityEngine.Random;
//using LobbyResourceID = PacketClass.Packets.GetLobbyResourcePath.ResourceID;

namespace Torvaria
{
    /// <summary>
    /// ローディング画面イメージ
    /// </summary>
    public class LoadingImage : MonoBehaviour
    {
        public static void SetTip(GameObject _story, GameObject _tip, UILabel _text)
        {
            int lv = 1;

            if (References._GamerData != null)
            {
                lv = References._GamerData.teamLevel;
            }

            // Rate is the level divided by LoadingTipIncreaseLV, truncated, plus one. Random.Range
            // excludes its upper bound, so the story chance is min(rate, max) / max; with both
            // values at 10, level 25 gives rate 3 and a 3 in 10 chance.
            int rate = (int)((float)lv / Define.Value.LoadingTipIncreaseLV) + 1;

            if (UnityEngine.Random.Range(0, Define.Value.LoadingTipMaxRandom) < UnityEngine.Mathf.Min(Define.Value.LoadingTipMaxRandom, rate))
            {
                _story.SetActive(true);
                _tip.SetActive(false);
                // Keys are two-digit and one-based: an entry count of 12 yields Story_01 to
                // Story_12.
                _text.text = StringTable.Get("Story_" + (UnityEngine.Random.Range(0, Define.Value.LoadingStoryEntry) + 1).ToString("00"));
            }
            else
            {
                _story.SetActive(false);
                _tip.SetActive(true);
                _text.text = StringTable.Get("Tip_" + (UnityEngine.Random.Range(0, Define.Value.LoadingTipEntry) + 1).ToString("00"));
            }
        }

        public GameObject[] loadingPrefabs;
        GameObject lastInstance;

        public void Set()
        {
            Test(loadingPrefabs[Random.Range(0, loadingPrefabs.Length)]);
        }

        public void Test(GameObject _prefab)
        {
            if (lastInstance != null)
            {
                // Hidden at once because Destroy only takes effect at the end of the frame.
                lastInstance.SetActive(false);
                Destroy(lastInstance);
            }

            lastInstance = Util.InstantiatePrefab(_prefab, transform);
        }
    }
}
