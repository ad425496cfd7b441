/*
 * Destroys its GameObject when a countdown ends, unless an extension is queued. Start begins a
 * coroutine that waits time seconds. When it fires, the oldest pending extension supplies the next
 * wait and a new coroutine starts. Update counts every queued extension down by the frame time and
 * drops those that reach zero.
 */
using UnityEngine;
using System.Collections;

namespace Fensanix {
    /*!
     * \ingroup Fensanix-Util
     * \brief GameObject self destroyer
     */
    [AddComponentMenu("Fensanix/Util/TimeBomb")]
    public class TimeBomb : MonoBehaviour {
        public float time;
        
        private ArrayList extendedTimes = new ArrayList();

        class ExtendedTime { public float time; public ExtendedTime(float _t) {time = _t;} }
        
        public void ExtendTime(float _time) {
            extendedTimes.Add(new ExtendedTime(_time));
        }
        
        private IEnumerator CoroutineBomb() {
            yield return new WaitForSeconds(time);
            
            if(extendedTimes.Count > 0) {
                // The remaining time is used, so extensions run from when they were requested. For
                // example, with time 3 and ExtendTime(5) called at 1s, about 3 seconds remain at
                // 3s, and destruction comes near 6s.
                time = (extendedTimes[0] as ExtendedTime).time;
                extendedTimes.RemoveAt(0);
                StartBomb();
            } else {
                this.gameObject.SetActive(false);
                Object.Destroy(this.gameObject);
            }
        }
        
        private void StartBomb() {
            StartCoroutine(CoroutineBomb());
        }
        
        private void Start() {
            StartBomb();
        }
        
        private void Update() {
            ArrayList removes = new ArrayList();
            foreach(ExtendedTime et in extendedTimes) {
                et.time -= Time.deltaTime;
                if(et.time <= 0)
                    removes.Add(et);
            }
            foreach(ExtendedTime et in removes)
                extendedTimes.Remove(et);
        }
    }
}
