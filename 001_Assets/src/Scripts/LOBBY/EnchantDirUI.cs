/*
 * Plays the enchant sequence. StartDir shows the fade overlay, waits half a second, then Init
 * resets the display: it clears old effects, shows this object, sets up the predator portrait, and
 * shows one material portrait per ID. Each matching animation object turns on after
 * delayAnimation. CoroutineTerminate then fades again and hides the object. _materials may not be
 * longer than materials or animations, or indexing throws.
 */
using Fensanix;
using System.Collections;
using UnityEngine;

namespace Torvaria
{
    public class EnchantDirUI : MonoBehaviour
    {
        public CharacterPortraitUI predator;
        public CharacterPortraitUI[] materials;
        public GameObject[] animations;
        public Transform effSlot;
        public GameObject effectPrefab;
        public GameObject card;

        public float delayAnimation = 1f;

        public int testPredator;
        public int[] testMaterials;

        void Init(int _predator, int[] _materials)
        {
            Util.SafeDestroyAllTransform(effSlot);

            gameObject.SetActive(true);
            card.SetActive(false);
            predator.Init(_predator, 0);

            foreach (var mat in materials)
            {
                mat.gameObject.SetActive(false);
            }

            for (int i = 0; i < _materials.Length; i++)
            {
                // The parent's position is reset so a portrait moved by an earlier run starts from
                // the origin again.
                materials[i].transform.parent.localPosition = new Vector3(0, 0, 0);
                materials[i].gameObject.SetActive(true);
                materials[i].Init(_materials[i], 0);
            }

            foreach (var ani in animations)
            {
                ani.SetActive(false);
            }

            // Init shows this object first because Unity cannot start coroutines on an inactive
            // object; the coroutines here run on this component.
            for (int i = 0; i < _materials.Length; i++)
            {
                StartCoroutine(CoroutineSetActive(animations[i], delayAnimation));
            }

            // With delayAnimation 1, animations appear 1 second after Init, the fade starts at 4
            // seconds and the object hides at 4.5 seconds.
            StartCoroutine(CoroutineTerminate(delayAnimation + 3f));
        }

        IEnumerator CoroutineStartDir(int _predator, int[] _materials)
        {
            References2D.Inst.refInGameUI.fadeInOut.SetActive(true);

            yield return new WaitForSeconds(0.5f);

            Init(_predator, _materials);
        }

        public void StartDir(int _predator, int[] _materials)
        {
            // This coroutine runs on References.Inst rather than on this component, so StartDir
            // works while this object is still inactive.
            References.Inst.StartCoroutine(CoroutineStartDir(_predator, _materials));
        }

        IEnumerator CoroutineSetActive(GameObject _go, float _delay)
        {
            if (_delay > 0f)
            {
                yield return new WaitForSeconds(_delay);
            }

            _go.SetActive(true);
        }

        IEnumerator CoroutineTerminate(float _delay)
        {
            yield return new WaitForSeconds(_delay);

            References2D.Inst.refInGameUI.fadeInOut.SetActive(true);

            yield return new WaitForSeconds(0.5f);

            // Hiding the object is the last step; it also stops any coroutines still running on
            // this component.
            gameObject.SetActive(false);
        }

        void CreateEffect(int _index)
        {
            card.SetActive(true);
            materials[_index].gameObject.SetActive(false);
            Util.InstantiatePrefab(effectPrefab, effSlot);
        }

        void OnEnable()
        {
            if (testMaterials.Length == 0)
            {
                return;
            }

            StartDir(testPredator, testMaterials);
        }
    }
}
