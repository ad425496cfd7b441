/*
 * Drives an agent's combo attacks, move orders and skill substitution on top of AActionController.
 * The combo state object is created on the agent in OnInit, and it is reset whenever the agent
 * starts being damaged or its action stops. NextCombo plays the next step unless combos are being
 * skipped or the agent's state forbids action, then reports the combo count from before the play
 * to listeners. Skills carrying a trigger id are swapped for a randomly weighted alternative
 * before use.
 */
using UnityEngine;
using Fensanix;
using Fensanix.Action;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    public class ActionController : AActionController
    {
        /// <summary>
        /// When true, NextCombo does nothing; it is cleared again on init and on each
        /// default-action attempt.
        /// </summary>
        bool skipCombo= false;
        public bool SkipCombo
        {
            set
            {
                skipCombo = value;
            }
            get
            {
                return skipCombo;
            }
        }

        public event Util.BaseDelegateInt eventOnNextCombo;

        ComboDatas cd;
        public ComboDatas _ComboDatas
        {
            get
            {
                return cd;
            }
        }
        public int ComboCount
        {
            get
            {
                return cd.ComboCount;
            }
        }
        protected override IDefaultActionDatas GetDefaultActionDatas()
        {
            return cd;
        }

        protected override bool OnSkipDeathAnim()
        {
            ActionAgent actionAgent = agent as ActionAgent;
            // A zero death_skill entry means the death animation is never skipped; otherwise
            // skipping depends on the stat's DeathAction being 1.
            if(actionAgent.TableData.GetValueInt(CharacterTableKey.death_skill)==0)
                return false;

            Stat stat = agent._Stat as Stat;
            return (stat.DeathAction == 1) ? true : false;
        }
        protected override void OnInit(object[] _params)
        {
            // Combo state is attached to the agent with the init parameters and also serves as the
            // default action data returned by GetDefaultActionDatas.
            cd = agent.AddInstance<ComboDatas>(_params);
            SkipCombo = false;
        }
        protected override void OnTryDefaultAction ()
        {
            SkipCombo = false;
        }

        public void NextCombo()
        {
            if(skipCombo)
                return;

            ActionAgent actionAgent = agent as ActionAgent;
            if(!actionAgent.CheckStateForAction())
                return;

            // The count is read before Play, so listeners receive the value as it was before this
            // step ran.
            int comboCount = cd.ComboCount;
            Play();
            if ( eventOnNextCombo != null )
                eventOnNextCombo(comboCount);
        }

        protected override void OnStartDamaged()
        {
            cd.Reset();
        }

        protected override void OnStop()
        {
            cd.Reset();
        }

        public bool Go(Vector3 _dest)
        {
            if( !IsAvailable() )
                return false;

            Stop();
            // The y component is dropped so the agent turns only horizontally; a destination
            // straight above or below gives a zero vector after Normalize, which the magnitude
            // test skips so forward is never set to zero.
            Vector3 diffVector = _dest - agent.transform.position;
            diffVector.y = 0.0f;
            diffVector.Normalize();
            if(diffVector.magnitude > 0.0f)
                agent.transform.forward = diffVector.normalized;

            agent.Motor.SetDestination(_dest);

            return true;
        }

        protected override void OnStartedAction()
        {
            ActionAgentHelper.ShowTrailFX(agent.gameObject);
        }

        protected override void OnEndedAction()
        {
            // Trail FX stays visible when the agent still has PlayingData after this action ends.
            if(agent.PlayingData==null)
                ActionAgentHelper.HideTrailFX(agent.gameObject);
        }

        protected override AData CheckSubstitute(AData _org)
        {
            int substituteID = _org.GetValueInt(SkillTableKey.trigger_id);
            if(substituteID==0)
                return _org;

            float rand = Random.Range(0.0f, 1.0f);
            float acc = 0.0f;
            AData substituteData = GameDataRepository.Inst.GetSkillTriggerData(substituteID);
            // The trigger row stores pairs: the value at odd index i is a skill id and the value
            // at i+1 is its ratio. Ratios are summed as a roulette; e.g. ratios 0.3 and 0.7 with
            // rand 0.5 pass the first pair (acc 0.3) and pick the second (acc 1.0).
            for( int i=1;i<=SkillTriggerKey.count_values;i+=2 )
            {
                string value_ratio = SkillTriggerKey.value + Define.String.ArraySep + (i+1);
                acc += substituteData.GetValueSingle(value_ratio);
                if(rand < acc)
                {
                    string value = SkillTriggerKey.value + Define.String.ArraySep + i;
                    return GameDataRepository.Inst.GetSkillTableData((int)substituteData.GetValueSingle(value));
                }
            }
            // Reached only when rand is not below the sum of all ratios, for example when the
            // ratios add up to less than 1.
            throw new System.Exception();
        }
    }
}
