using System.Collections.Generic;
using UnityEngine;

namespace Torvaria
{
    /// <summary>
    /// 전투 화면에 붙는 후처리 연출들을 모아 두었다가 전투가 끝나면 거둔다
    /// </summary>
    public class PostEffectManager : MonoBehaviour
    {
        readonly List<GameObject> effects = new List<GameObject>();

        public void Add(GameObject _fx)
        {
            if (_fx == null) return;
            effects.Add(_fx);
        }

        /// <summary>
        /// Destroys each tracked effect that is still alive and empties the list. It then destroys
        /// every child of this transform, whether or not it was added.
        /// </summary>
        public void Release()
        {
            foreach (GameObject fx in effects)
            {
                if (fx != null) Destroy(fx);
            }
            effects.Clear();

            // Destroy takes effect at the end of the frame, so childCount does not shrink while
            // this loop runs.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }
    }
}
