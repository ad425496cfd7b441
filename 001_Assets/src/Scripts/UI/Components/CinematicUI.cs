/*
 * Switches the HUD into cinematic mode. StartCinematic hides game info, the joystick and attached
 * UI, shows start, plays the opposite tween backward, and deactivates that tween's object after
 * its duration. A call made while the component is inactive or disabled is queued and replayed in
 * OnEnable. EndCinematic drops any queued start and restores the UI only when start is active.
 */
using UnityEngine;

namespace Torvaria
{
    public class CinematicUI : MonoBehaviour
    {
        public GameObject start;
        public GameObject end;
        public GameObject joystick;
        public GameObject attachedUI;
        
        public UITweener opposite;
        
#region private fields
        
        private bool queueStart;
        
#endregion
        
        public void StartCinematic()
        {
            if (gameObject.activeInHierarchy == false || enabled == false)
            {
                Debug.Log("queue");
                queueStart = true;
                return;
            }
            
            References2D.Inst.gameInfo.SetActive(false);
            joystick.SetActive(false);
            attachedUI.SetActive(false);
            
            OnStartCinematic();
        }
        
        private void OnEnable()
        {
            if (queueStart == false)
            {
                return;
            }
            
            StartCinematic();
            // StartCinematic runs first while the object is active, so it does not queue again;
            // the flag is cleared afterwards.
            queueStart = false;
        }
        
        public void EndCinematic()
        {
            queueStart = false;
         
            if (start.activeSelf == false)
            {
                return;
            }
         
            end.SetActive(true);
            attachedUI.SetActive(true);
            joystick.SetActive(true);
        }
        
        void OnStartCinematic()
        {
            start.SetActive(true);
            
            opposite.Play(false);
            StartCoroutine(CoroutineDisableOpposite());
        }
        
        System.Collections.IEnumerator CoroutineDisableOpposite()
        {
            yield return new WaitForSeconds(opposite.duration);
            opposite.gameObject.SetActive(false);
            opposite.Toggle();
        }
    }
}
