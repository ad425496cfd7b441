/*
 * Fires the devil action automatically once the gauge fills, unless disabled. A coroutine, guarded
 * by the set flag so only one runs at a time, waits a fixed delay and then polls for a targetable
 * enemy within CUR_MaxType2 + 0.5 before calling OnSetDevil. OnSetDevil retries every second while
 * the agent's state blocks actions, and the devil flag prevents a second activation until
 * OnEndDevil clears it.
 */
using UnityEngine;
using System.Collections;
using Fensanix;
using Fensanix.Action;

namespace Torvaria
{
    public class AutoDevilTrigger : DevilTrigger
    {
        public bool disable;
        /// <summary>
        /// True from a successful SetAction until OnEndDevil; blocks repeat activation.
        /// </summary>
        bool devil=false;
        bool set=false;

        protected override void OnFullGauge()
        {
            base.OnFullGauge();

            if(disable)
                return;

            AutoSet();
        }

        private IEnumerator CoroutineCheckAutoSet()
        {
            set = true;
            yield return new WaitForSeconds(Define.Value.GaugeEventAutoUseDelayed);
            while(true)
            {
                // While paused the search is polled every 0.5 s instead of each frame; the loop
                // exits only when an enemy is found.
                if(InfoAgent.IsPause==false)
                {
                    bool find_enemy = false;
                    Collider[] cols = Physics.OverlapSphere (agent.transform.position, Define.Value.CUR_MaxType2 + 0.5f,
                        Util.ToLayerMask( Define.LayerName.Enemy ));
                    foreach(Collider col in cols)
                    {
                        ActionAgent targetAgent = ActionAgent.Get(col.gameObject);
                        if(targetAgent==null || targetAgent.IsTargetable()==false) continue;
                        find_enemy = true;
                        break;
                    }
                    if(find_enemy)
                        break;
                    yield return null;
                }
                else
                {
                    yield return new WaitForSeconds(0.5f);
                }
            }
            set = false;
            OnSetDevil(null);
        }

        public void AutoSet()
        {
            if(set) return;
            agent.StartCoroutine(CoroutineCheckAutoSet());
        }

        void OnSetDevil(object[] _params)
        {
            if(devil)
                return;
            if(!agent.IsActable())
                return;
            // combo doesn't reset when agent is on skill state ...
            // so retry after a second
            if(!agent.CheckStateForAction())
            {
                MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(1.0f, new Util.BaseDelegateParams(OnSetDevil), null);
                return;
            }

            // The AI is forced into its action state whether or not SetAction returns data; only a
            // non-null result enters devil mode.
            if(SetAction()!=null)
            {
                SetDevil();
                agent.GetComponent<AIController>().ForceActionState();
                devil = true;
            }
            else
            {
                agent.GetComponent<AIController>().ForceActionState();
            }

            if(agent.IsAlly())
                AutoServantUltimateSkill.SetUSFX(agent);
        }

        protected override void OnEndDevil()
        {
            base.OnEndDevil();

            // When disabled, the devil flag is left as it was.
            if(disable)
                return;
            devil = false;
        }
    }
}
