/*
 * When the ultimate gauge fills and disable is off, starts a coroutine on the agent that waits a
 * configured delay. It then checks each unpaused frame for a targetable enemy collider inside a
 * sphere. Once one is found, it forces the skill through the AI controller. The set flag keeps
 * only one such coroutine alive. If the agent is actable but not yet ready, the use is retried
 * every second. Allied agents also get a text effect and a camera follow target that is handed
 * back after two seconds.
 */
using UnityEngine;
using System.Collections;

using Fensanix;

namespace Torvaria
{

    public class AutoServantUltimateSkill : ServantUltimateSkill
    {
        /// <summary>
        /// When true, the base full-gauge handling still runs but no automatic use is started.
        /// </summary>
        public bool disable = false;
        /// <summary>
        /// True from the coroutine's start until an enemy is found, so repeated AutoSet calls do
        /// not stack coroutines.
        /// </summary>
        bool set = false;

        protected override void OnFullGauge()
        {
            base.OnFullGauge();
            if(disable)
                return;
            AutoSet();
        }

        IEnumerator CoroutineCheckAutoSet()
        {
            set = true;
            yield return new WaitForSeconds(Define.Value.GaugeEventAutoUseDelayed);
            for(;;)
            {
                if(!InfoAgent.IsPause)
                {
                    bool find = false;
                    // Search radius is twice CUR_MaxType2 plus a small margin; e.g. 3 gives 6.1.
                    Collider[] cols = Physics.OverlapSphere(agent.transform.position, Define.Value.CUR_MaxType2 * 2f + 0.1f, Util.ToLayerMask(Define.LayerName.Enemy));
                    foreach(Collider col in cols)
                    {
                        ActionAgent targetAgent = ActionAgent.Get(col.gameObject);
                        if(targetAgent == null || !targetAgent.IsTargetable())
                            continue;
                        find = true;
                        break;
                    }
                    if(find)
                        break;
					yield return null;
                }
                else
                    yield return new WaitForSeconds(0.5f);
            }
            // Cleared before the use so a later full gauge can start a new check.
            set = false;
            OnUseSkill(null);
        }

        public void AutoSet()
        {
            if(set)
                return;
            agent.StartCoroutine(CoroutineCheckAutoSet());
        }

        static void OnRestoreFTC(object[] _params)
        {
            Transform transform = _params[0] as Transform;
            if(transform == null)
                return;
            // Restores only if the camera still follows this transform; if another target took the
            // camera meanwhile, it is left alone.
            if(transform != References.Inst.ftc.target)
                return;
            ActionAgent agent = NewBattleInputSystem.Selected;
            if(agent == null)
                return;
            if(agent.gameObject == null)
                return;
            References.Inst.ftc.target = agent.transform;
        }

        public static void SetUSFX(ActionAgent _t)
        {
            References2D.Inst.usTexAnim.ShowText(_t, References2D.Inst.usTexAnim.simpleFX, References2D.Inst.centerEffects);
            References.Inst.ftc.target = _t.transform;
            MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(2f, new Util.BaseDelegateParams(OnRestoreFTC), _t.transform);
        }

        void OnUseSkill(object[] _params)
        {
            if(!agent.IsActable())
                return;
            if(!agent.CheckStateForAction())
            {
                // Not ready yet: call again in one second; the chain ends once the agent is no
                // longer actable.
                MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(1f, new Util.BaseDelegateParams(OnUseSkill), null);
                return;
            }
            agent.GetComponent<AIController>().ForceUltimateSkill();
            if(agent.IsAlly())
                SetUSFX(agent);
            UsedSkill();
        }
	}
    
}
