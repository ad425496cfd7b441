/*
 * Moves this object away when the root agent dies and back when it revives. Start hooks the root's
 * death event. OnDied records the world position, hooks HP changes and tweens to dest in local
 * space after the delay. Once HP is above 0 again, OnChangeHP unhooks itself and tweens back to
 * the saved world position with no delay.
 */
using UnityEngine;

namespace Torvaria {
    public class TweenOnDeath : MonoBehaviour {
        public GameObject root = null;
        public float      delay = 0f;
        public float      duration = 0f;
        public iTween.EaseType  easyType = default(iTween.EaseType);
        public Vector3 dest = default(Vector3);
        private Vector3 orgPos = default(Vector3);
        
        void Start() {
            ActionAgent.Get(root)._Stat.eventOnDie += OnDied;
        }

        void OnChangeHP(object[] _params) {
            ActionAgent agent = ActionAgent.Get(root);
            if (agent._Stat.HP > 0) {
                agent._Stat.eventOnChangeHP -= OnChangeHP;
                Rollback();
            }
        }

        void Rollback() {
            iTween.MoveTo(gameObject,
                          iTween.Hash(
                              "time", duration,
                              "position", orgPos,
                              "easetype", easyType));
        }

        void OnDied(object[] _params) {
            Stat stat = (_params[0] as Stat);
            // Removing before adding keeps a single OnChangeHP subscription even if the agent dies
            // again before reviving.
            stat.eventOnChangeHP -= OnChangeHP;
            stat.eventOnChangeHP += OnChangeHP;
            orgPos = transform.position;

            iTween.MoveTo(gameObject,
                          iTween.Hash(
                              "delay", delay,
                              "time", duration,
                              "position", dest,
                              "islocal", true,
                              "easetype", easyType));
        }
    }
}
