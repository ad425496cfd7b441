/*
 * Runs the patch screen: a cross-faded slideshow of movie prefabs in shuffled order, plus a
 * progress bar and labels for download status. Show shuffles the prefabs. It then either plays an
 * opening prefab whose CustomEvent starts the slideshow, or starts the SetNext coroutine directly.
 * SetNext loops until stopped, fading the previous movie out and the next one in. Each fade works
 * on two things: the panel alpha through TweenAlpha, and the _TintColor alpha of every child
 * MeshRenderer through CoroutineTweenMeshAlpha. Awake stores the instance behind the static Inst.
 */
using System;
using System.Collections;
using DecalSystem;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Torvaria
{
    public class PatchUI : MonoBehaviour
    {
        /// <summary>
        /// The movie currently fading out. It is destroyed when the next fade-out begins.
        /// </summary>
        private GameObject fadeOut = null;
        /// <summary>
        /// The most recently created movie, or the opening, which fades out on the next step.
        /// </summary>
        private GameObject prevMovie = null;

        public GameObject opening = null;
        public GameObject[] moviePrefabs = null;
        public float intervalMovies = 5.0f;
        public float fadeTime = 2.0f;
        public float delayFadeIn = 2.0f;
        public GameObject patchImage = null;

        /// <summary>
        /// A shuffled copy of moviePrefabs that SetNext steps through with movieIndex, wrapping
        /// back to 0.
        /// </summary>
        private ArrayList curMoviePrefabs = new ArrayList();
        private int movieIndex = 0;

        public GameObject progress = null;
        public UIProgressBar progressBar = null;
        public UILabel percent = null;
        public UILabel fileCount = null;

        public float fxFadeInFactor = 3f;
        public float fxFadeOutFactor = 3f;

        public static PatchUI Inst
        {
            get
            {
                return instPatchUI;
            }
        }

        private static PatchUI instPatchUI = null;

        private void Init()
        {
            // Draws without replacement: each pass picks a random element of the remaining list
            // and removes it, so every prefab appears once, in random order. With duplicate
            // entries, Remove drops the first equal one, so the counts are still kept.
            curMoviePrefabs.Clear();

            ArrayList _source = new ArrayList(moviePrefabs);
            for (int i = 0; i < moviePrefabs.Length; i++)
            {
                object _temp = null;
                curMoviePrefabs.Add(_temp = _source[UnityEngine.Random.Range(0, _source.Count)]);
                _source.Remove(_temp);
            }
        }

        public void Show(bool _startOpening)
        {
            Init();

            if (patchImage != null)
            {
                patchImage.SetActive(false);
            }

            if (opening != null && _startOpening == true)
            {
                prevMovie = Fensanix.Util.InstantiatePrefab(opening, transform);
                // The slideshow starts only when the opening's CustomEvent fires.
                prevMovie.GetComponent<CustomEvent>().eventOnEvent += OnEndOpening;
                return;
            }

            StartCoroutine("SetNext");
        }

        public void Hide()
        {
            if (prevMovie != null)
            {
                prevMovie.SetActive(false);
                Destroy(prevMovie);
            }

            // Also stops the slideshow loop and any mesh alpha fades still running.
            StopAllCoroutines();
        }

        /// <summary>
        /// Maps each child MeshRenderer to alpha 0, which is the fade-out target.
        /// </summary>
        private Hashtable CreateZeroAlphaTables(GameObject _go)
        {
            Hashtable _tables = new Hashtable();

            MeshRenderer[] _mrs = _go.GetComponentsInChildren<MeshRenderer>();

            if (_mrs == null)
            {
                return _tables;
            }

            if (_mrs.Length == 0)
            {
                return _tables;
            }

            foreach (var _mr in _mrs)
            {
                _tables.Add(_mr, 0f);
            }

            return _tables;
        }

        /// <summary>
        /// Maps each child MeshRenderer to its current _TintColor alpha. The fade-out speed is
        /// scaled by these values.
        /// </summary>
        private Hashtable CreateCurAlphaTables(GameObject _go)
        {
            Hashtable _tables = new Hashtable();

            MeshRenderer[] _mrs = _go.GetComponentsInChildren<MeshRenderer>();

            if (_mrs == null)
            {
                return _tables;
            }

            if (_mrs.Length == 0)
            {
                return _tables;
            }

            foreach (var _mr in _mrs)
            {
                _tables.Add(_mr, _mr.material.GetColor("_TintColor").a);
            }

            return _tables;
        }

        private IEnumerator SetNext()
        {
            while (true)
            {
                // From the second pass on, the previous movie fades out. The older fadeOut is
                // destroyed first, so at most one fading object is kept.
                if (prevMovie != null)
                {
                    if (fadeOut != null)
                    {
                        Destroy(fadeOut);
                    }

                    fadeOut = prevMovie;
                    TweenAlpha.Begin(fadeOut, fadeTime, 0);
                    // The rate is negative. With fadeTime 2 and fxFadeOutFactor 3 it is -1.5, so a
                    // mesh at alpha 1 loses 1.5 per second and reaches 0 after about 0.67 s. The
                    // comparison stops each mesh once its alpha is at or below 0.
                    StartCoroutine(CoroutineTweenMeshAlpha(fadeOut, -(1f / fadeTime) * fxFadeOutFactor, (_p1, _p2) => _p1 <= _p2, CreateZeroAlphaTables(fadeOut), CreateCurAlphaTables(fadeOut)));
                }

                if (prevMovie != null)
                {
                    // Waits for the fade plus delayFadeIn before the next movie appears. The first
                    // pass skips this wait.
                    yield return new WaitForSeconds(fadeTime + delayFadeIn);
                }

                prevMovie = Fensanix.Util.InstantiatePrefab(curMoviePrefabs[movieIndex++] as GameObject, transform);
                SetFadeIn(prevMovie);

                if (movieIndex >= curMoviePrefabs.Count)
                {
                    movieIndex = 0;
                }

                if(fadeOut != null)
                {
                    // Puts the fading movie's panel one depth above the new one, so it draws on
                    // top while it fades.
                    fadeOut.GetComponent<UIPanel>().depth = prevMovie.GetComponent<UIPanel>().depth + 1;
                }

                yield return new WaitForSeconds(intervalMovies);
            }
        }

        private void SetFadeIn(GameObject _go)
        {
            // Starts the panel at alpha 0 and tweens it to 1 over fadeTime.
            _go.GetComponent<UIPanel>().alpha = 0f;
            TweenAlpha.Begin(_go, fadeTime, 1);

            MeshRenderer[] _mrs = _go.GetComponentsInChildren<MeshRenderer>();

            if (_mrs == null)
            {
                return;
            }

            if (_mrs.Length == 0)
            {
                return;
            }

            Hashtable _targetAlphas = new Hashtable();

            foreach (var _mr in _mrs)
            {
                Color _color = _mr.material.GetColor("_TintColor");

                // Each mesh's original alpha is both its target and the base of its rate. As a
                // result, every mesh takes fadeTime / fxFadeInFactor seconds whatever its alpha,
                // for example 2 / 3 ≈ 0.67 s.
                _targetAlphas.Add(_mr, _color.a);

                _color.a = 0f;
                _mr.material.SetColor("_TintColor", _color);
            }

            StartCoroutine(CoroutineTweenMeshAlpha(_go, (1f / fadeTime) * fxFadeInFactor, (_p1, _p2) => _p1 >= _p2, _targetAlphas, _targetAlphas));
        }

        /// <summary>
        /// Each frame adds deltaTime * _dur * original alpha to every mesh alpha and clamps it to
        /// the target once _comp reports that it has been reached. A mesh with original alpha 0 is
        /// already at its target.
        /// </summary>
        private IEnumerator CoroutineTweenMeshAlpha(GameObject _go, float _dur, Func<float, float, bool> _comp, Hashtable _targetAlphas, Hashtable _orgAlphas)
        {
            MeshRenderer[] _mrs = _go.GetComponentsInChildren<MeshRenderer>();

            if (_mrs == null)
            {
                yield break;
            }

            if (_mrs.Length == 0)
            {
                yield break;
            }

            while (true)
            {
                yield return null;

                int _count = 0;

                foreach (var _mr in _mrs)
                {
                    Color _color = _mr.material.GetColor("_TintColor");

                    float _orgAlpha = (float)_orgAlphas[_mr];
                    float _targetAlpha = (float)_targetAlphas[_mr];

                    // For example, with _dur 1.5, an original alpha of 0.8 and a 0.02 s frame,
                    // this adds 0.024.
                    _color.a += Time.deltaTime * (_dur * _orgAlpha);

                    if (_comp(_color.a, _targetAlpha))
                    {
                        _color.a = _targetAlpha;
                        ++_count;
                    }

                    _mr.material.SetColor("_TintColor", _color);
                }

                // _count restarts every frame, and meshes already clamped count again each frame,
                // so the loop ends once all of them have arrived.
                if (_count >= _mrs.Length)
                {
                    break;
                }
            }
        }

        private void OnEndOpening()
        {
            StartCoroutine("SetNext");
        }

        private void Awake()
        {
            instPatchUI = this;
        }

        public void SetFileCount(int _TotalCount, int _Count)
        {
            // For example, 3 of 10 shows "DownLoading... (3/10)".
            fileCount.text = "DownLoading... (" + _Count.ToString() + "/" + _TotalCount.ToString() + ")";
        }

        public void SetPatch(string _PatchText)
        {
            // Resets the bar and clears the file count at the start of a new phase.
            progressBar.value = 0;
            fileCount.text = string.Empty;
            percent.text = _PatchText;
        }

        public void SetPatchComplete(string _PatchText)
        {
            progressBar.value = 0;
            percent.text = _PatchText;
        }

        public void SetProgress(float _Progress)
        {
            progressBar.value = _Progress;
            // _Progress is a 0 to 1 fraction, so 0.4567 shows "45.67%".
            percent.text = (_Progress * 100).ToString("N2") + "%";
        }
    }
}
