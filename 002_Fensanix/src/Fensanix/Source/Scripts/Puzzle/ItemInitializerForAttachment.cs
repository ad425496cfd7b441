using UnityEngine;

namespace Fensanix {
    /*!
     * \ingroup Fensanix-Puzzle
     * \brief Attach puzzle item into parent transform after instantiated by PuzzleBoard
     */
    [AddComponentMenu("Fensanix/Puzzle/ItemInitializerForAttachment")]
    public class PuzzleItemInitializerForAttachment : PuzzleBoard.APuzzleItemInitializer {
        public Transform parent;
        
        /// <summary>
        /// The item data is not used. The instance is only re-parented under parent.
        /// </summary>
        public override void Do(PuzzleBoard.PuzzleItemData _pid, GameObject _instance) {
            Util.AttachToParent(parent, _instance.transform);
        }
    }
}
