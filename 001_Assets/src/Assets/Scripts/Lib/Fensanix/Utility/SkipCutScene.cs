/*
 * Lets the player skip a cutscene by releasing input. Awake registers this object with the
 * UserInputProcessor on the same GameObject, and Start removes it again after durCutScene seconds,
 * so only input during that window can skip. On an input-up, OnInputUp activates the listed
 * objects, forces the camera animations and spawn events to their end, runs every skip processor
 * and then unregisters.
 */
using UnityEngine;
using System.Collections;
using Fensanix;

namespace Torvaria
{
    [RequireComponent(typeof(UserInputProcessor))]
    public class SkipCutScene : UserInputProcessor.MonoBehaviourListener
    {
        public float durCutScene = 10.0f;
        public CameraPathAnimator camPathAnimator;
        public CameraAnimation camAnim;
        public ABaseEventOnSpawn[] eventsOnSpawn; 
        public GameObject[] setActive;
        public ASkipProcessor[] skipProcessors; 

        private void Awake()
        {
            GetComponent<UserInputProcessor>().AddListener(this); 
        }

        private IEnumerator Start()
        {
            yield return new WaitForSeconds(durCutScene);
            GetComponent<UserInputProcessor>().RemoveListener(this); 
        }

        public override void OnInputUp(Vector3 _point)
        {
            // StopAllCoroutines acts on the shared MonoBehaviourFunctions instance, so it stops
            // every coroutine running there, not just the ones this cutscene started.
            MonoBehaviourFunctions.Inst.StopAllCoroutines();

            foreach (GameObject go in setActive)
            {
                go.SetActive(true);
            }

            if (camAnim != null)
            {
                camAnim.ForceEnd();
            }

            if (camPathAnimator != null)
            {
                camPathAnimator.Seek(1.0f);
            }

            foreach (ABaseEventOnSpawn e in eventsOnSpawn)
            {
                e.ForceEnd();
            }

            // Unlike the other arrays, skipProcessors is checked for null, so it may be left
            // unassigned.
            if (skipProcessors != null)
            {
                foreach (ASkipProcessor asp in skipProcessors)
                {
                    asp.Do(); 
                }
            }
            // Unregistering here means later input-ups do nothing, even before the Start timer
            // runs out.
            GetComponent<UserInputProcessor>().RemoveListener(this); 
        }
    }
}
