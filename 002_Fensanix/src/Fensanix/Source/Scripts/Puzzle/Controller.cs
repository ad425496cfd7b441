/*
 * Turns pointer events delivered by a UserInputProcessor into puzzle selection callbacks on the
 * assigned IInputProcessor. Awake registers the component as a listener and OnDestroy removes it.
 * A press raycasts through puzzleCamera against puzzleItemMask and starts a selection on a hit.
 * Drags report the pointer and each newly hit item, and release ends the selection. lastPickedItem
 * carries the current item between the three handlers and is cleared on each release.
 */
using UnityEngine;

namespace Fensanix {
    /*!
     * \ingroup Fensanix-Puzzle
     * \brief Puzzle controller
     */
    [AddComponentMenu("Fensanix/Puzzle/Controller")]
    public class PuzzleController : UserInputProcessor.MonoBehaviourListener {
        /****************************************************/
        /*! \name Client Input Processor 
         */    
        /***************************************************/
        /// \{
        /*!
         * \brief Puzzle processor
         */   
        public interface IInputProcessor {
            void OnSelectPuzzleItemStart(Camera _camera, GameObject _firstItem);
            void OnSelectPuzzleNewItem(Camera _camera, GameObject _newItem);
            void OnSelectPuzzleItemEnd(Camera _camera, GameObject _lastSelectedItem);
            void OnMovePuzzleItem(Camera _camera, Vector3 _point);
        }
        
        /*!
         * \brief IInputProcessor implementation for MonoBehaviour classes
         */   
        public class MonoBehaviourInputProcessor : MonoBehaviour, IInputProcessor {
            /// <summary>
            /// Empty defaults let a subclass override only the callbacks it needs.
            /// </summary>
            public virtual void OnSelectPuzzleItemStart(Camera _camera, GameObject _firstItem) {}
            public virtual void OnSelectPuzzleNewItem(Camera _camera, GameObject _newItem) {}
            public virtual void OnSelectPuzzleItemEnd(Camera _camera, GameObject _lastSelectedItem) {}
            public virtual void OnMovePuzzleItem(Camera _camera, Vector3 _point) {}
        }
        
        /// <summary>
        /// While this is null, every input handler returns at once and no callback fires;
        /// PuzzleProcessor can replace it at any time.
        /// </summary>
        private IInputProcessor puzzleProcessor;
        /// \}

        /****************************************************/
        /*! \name Accessor 
         */    
        /***************************************************/
        /// \{
        public IInputProcessor PuzzleProcessor {
            get { return puzzleProcessor; }
            set { puzzleProcessor = value; }
        }
        /// \}
        
        /****************************************************/
        /*! \name Setting 
         */    
        /***************************************************/
        /// \{
        public UserInputProcessor userInputProcessor;
        public Camera puzzleCamera;
        public LayerMask puzzleItemMask;
        /// \}
        
        /****************************************************/
        /*! \name Raycast 
         */    
        /***************************************************/
        /// \{
        public GameObject Raycast(Vector3 _point) {
            return Util.Raycast(puzzleCamera, puzzleItemMask, _point);
        }
        /// \}
        
        /****************************************************/
        /*! \name UserInput 
         */    
        /***************************************************/
        /// \{
        private GameObject lastPickedItem;
        
        /// <summary>
        /// A press on nothing leaves lastPickedItem null, so the drags that follow do nothing until
        /// a later press hits an item.
        /// </summary>
        public override void OnInputDown(Vector3 _point) {
            if(puzzleProcessor == null) return;
            lastPickedItem = Raycast(_point);
            if(lastPickedItem == null) return;
            puzzleProcessor.OnSelectPuzzleItemStart(puzzleCamera, lastPickedItem);
        }
        
        public override void OnInputDrag(Vector3 _point) {
            if(puzzleProcessor == null)  return;
            if(lastPickedItem == null) return;
            
            // Pointer movement is reported on every drag step, whether or not a new item is hit.
            puzzleProcessor.OnMovePuzzleItem(puzzleCamera, _point);
            GameObject raycastedItem = Raycast(_point);
            
            if(raycastedItem == null) return;
            if(lastPickedItem == raycastedItem) return;
            
            // The assignment inside the call makes this item the one later drags compare against;
            // dragging over A, B, B, empty space, C gives new-item calls for B and C only.
            puzzleProcessor.OnSelectPuzzleNewItem(puzzleCamera, lastPickedItem = raycastedItem);
        }
        
        public override void OnInputUp(Vector3 _point) {
            if(puzzleProcessor == null) return;
            GameObject raycastedItem = Raycast(_point);
            
            // While a processor is set, every release ends the selection. It passes the last item
            // only when the pointer is released over that same item, and null otherwise, including
            // when the press hit nothing.
            if(raycastedItem != null && raycastedItem == lastPickedItem)
                puzzleProcessor.OnSelectPuzzleItemEnd(puzzleCamera, lastPickedItem);
            else
                puzzleProcessor.OnSelectPuzzleItemEnd(puzzleCamera, null);
            
            lastPickedItem = null;
        }
        /// \}
        
        /****************************************************/
        /*! \name MonoBehaviour Impl 
         */    
        /***************************************************/
        /// \{
        private void Awake() {
            // userInputProcessor must be assigned before Awake, as it is dereferenced here without
            // a check.
            userInputProcessor.AddListener(this);
        }
        
        private void OnDestroy() {
            userInputProcessor.RemoveListener(this);
        }
        /// \}
    }
}
