/*
 * Loads nextSceneName on the first left mouse click once waiting ends. The wait flag is cleared by
 * Go, which Start passes to Util.WaitForStart together with delay.
 */
using UnityEngine;

namespace Fensanix {
    /*!
     * \ingroup Fensanix-Util
     * Load scene after click
     */
    [AddComponentMenu("Fensanix/Util/SimpleSceneChanger")]
    public class SimpleSceneChanger : MonoBehaviour {
        public string nextSceneName;
        public float delay;
        
        private bool wait = true;
        
        private void Go() {
            wait = false;   
        }
        
        private void Start() {
            StartCoroutine(Util.WaitForStart(delay, new Util.BaseDelegate(Go)));
        }
        
        void Update () {
            if(wait) return;
            // GetMouseButtonDown(0) is true only in the frame the primary button is pressed.
            if(Input.GetMouseButtonDown(0)) {
                LoadNextLevel();
            }
        }
        
        private void LoadNextLevel() {
            Application.LoadLevel(nextSceneName);
        }
    }
}
