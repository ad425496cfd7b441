using UnityEngine;

namespace Fensanix {
    /*!
     * \ingroup Fensanix-Puzzle
     * \brief Instantiates the puzzle items of a board and hands each instance to the board's item initializers
     */
    [AddComponentMenu("Fensanix/Puzzle/PuzzleBoard")]
    public class PuzzleBoard : MonoBehaviour {
        [System.Serializable]
        public class PuzzleItemData {
            public GameObject prefab;
            public int x;
            public int y;
        }

        /*!
         * \brief Custom set-up of an instantiated item (attach, color, ...)
         */
        public abstract class APuzzleItemInitializer : MonoBehaviour {
            public abstract void Do(PuzzleItemData _pid, GameObject _instance);
        }

        public Vector2 cellSize = Vector2.one;
        public PuzzleItemData[] items;

        private void Start() {
            if(items == null) return;
            APuzzleItemInitializer[] initializers = GetComponents<APuzzleItemInitializer>();
            foreach(PuzzleItemData pid in items) {
                GameObject instance = Instantiate(pid.prefab) as GameObject;
                instance.transform.localPosition = new Vector3(pid.x * cellSize.x, pid.y * cellSize.y, 0f);
                foreach(APuzzleItemInitializer i in initializers) i.Do(pid, instance);
            }
        }
    }
}
