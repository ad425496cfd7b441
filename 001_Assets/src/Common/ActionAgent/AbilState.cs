/*
 * Applies one of many state changes to the owner by switching on the ability index in Set, and
 * undoes the lasting ones in Release. Invincibility, paralysis, disabled movement and the collider
 * are toggled on and then off. Defense scale is changed by the amount, then by its negation.
 * Aggro, abnormal states, cooldowns, chained effects and the devil trigger gauge are one-shot, and
 * Release leaves them as they are. An applied flag ties each Release to an earlier Set.
 */
using UnityEngine;
using Fensanix;
using Fensanix.Action;

namespace Torvaria
{
    /// <summary>
    /// 대상의 상태를 바꾸는 능력들. (무적, 마비, 기절, 이동 불가, 충돌 제거, 도발, 어그로, 상태이상,
    /// 쿨타임 감소, 받는 피해 감소, 마인화 ...)  유지되는 능력은 Release 에서 되돌린다.
    /// value_1 : 양 (어그로 양, 상태이상 id, 쿨타임 감소 초, 피해 감소 비율 ...)
    /// </summary>
    public class AbilState : ABaseAbility
    {
        /// <summary>
        /// Set marks this true after passing its null check, even for indexes with no case, so
        /// Release runs its switch at most once per Set.
        /// </summary>
        bool applied;

        public AbilState(ActionAgent _owner, EffectData _ed, AbilityIndex _index, int _slot, float[] _values, float _growth)
            : base(_owner, _ed, _index, _slot, _values, _growth)
        {
        }

        /// <summary>
        /// This is the source of provocation and aggro: the casting agent's object, or the effect's
        /// owner object when there is no casting agent.
        /// </summary>
        GameObject Caster
        {
            get { return ed.actionAgent != null ? ed.actionAgent.gameObject : ed.owner; }
        }

        public override void Set()
        {
            if (owner.gameObject == null)
            {
                return;
            }

            switch (index)
            {
                case AbilityIndex.Invincible:
                    owner.Invincible = true;
                    break;
                case AbilityIndex.Paralysis:
                case AbilityIndex.Stun:
                    // Stun and Paralysis share the owner's Paralysis flag, which the Stun abnormal
                    // state in AbnormalStates also writes; releasing any of them sets it false.
                    owner.Paralysis = true;
                    if (index == AbilityIndex.Stun && TextFX.Inst != null)
                    {
                        TextFX.Inst.SetAbnormalState(owner.transform, SkillTable.AbnormalStateType.Stun);
                    }
                    break;
                case AbilityIndex.MoveDisabled:
                    owner.Motor.SetDisabled(true);
                    break;
                case AbilityIndex.RemoveCollider:
                    if (owner.collider != null)
                    {
                        owner.collider.enabled = false;
                    }
                    break;
                case AbilityIndex.DecreaseDamage:
                    // Release passes the negated amount, for example 0.2 now and -0.2 later, so
                    // both calls must see the same value.
                    OwnerStat.SetDefenseScale(values[0]);
                    break;
                case AbilityIndex.Provocation:
                    // 대상이 시전자만 노리게 한다.
                    if (Caster != null)
                    {
                        // Aggro is at least 1 times 1000, so a value of 0.5 gives 1000 and a value
                        // of 3 gives 3000.
                        owner.SetAggro(Caster, Mathf.Max(values[0], 1f) * 1000f);
                        owner.Target = Caster;
                        // An AI also gets the caster as its prior object and is forced into its
                        // action state right away.
                        AIController ai = owner.GetComponent<AIController>();
                        if (ai != null)
                        {
                            ai.PriorObject = ActionAgent.Get(Caster);
                            ai.ForceActionState();
                        }
                    }
                    break;
                case AbilityIndex.AddAggro:
                    if (Caster != null)
                    {
                        owner.SetAggro(Caster, values[0]);
                    }
                    break;
                case AbilityIndex.SetAbnormalState:
                    owner.SetAbnormalState(ed, (int)values[0]);
                    break;
                case AbilityIndex.ReleaseAllAbnormalStates:
                    owner.ClearAbnormalStates();
                    break;
                case AbilityIndex.DecreaseCoolTime:
                    (owner.GetAC() as AActionController).SetCooling(values[0]);
                    break;
                case AbilityIndex.OccurEffect:
                    {
                        int effectID = (int)values[0];
                        if (effectID > 0)
                        {
                            // Chains another effect onto the owner by id; ids of 0 or below are
                            // ignored.
                            ActionAgent.SetAbilities(owner, effectID);
                        }
                    }
                    break;
                case AbilityIndex.DevilTrigger:
                    // The gauge is filled only when the owner is the player character's agent and
                    // has a devil trigger; on any other owner the ability does nothing.
                    if (References.Inst != null && References.Inst.pc != null && References.Inst.pc.Agent == owner && References.Inst.pc._DevilTrigger != null)
                    {
                        References.Inst.pc._DevilTrigger.FillGauge(values[0]);
                    }
                    break;
                default:
                    // 흡수/반사 등은 글자만 띄운다.
                    break;
            }

            applied = true;
        }

        public override void Release()
        {
            // Release does nothing before a successful Set or once the owner's object is gone. It
            // clears applied first, so the same change cannot be reverted twice.
            if (!applied || owner.gameObject == null)
            {
                return;
            }
            applied = false;

            // Only the cases below are reverted; the aggro added by Provocation stays.
            switch (index)
            {
                case AbilityIndex.Invincible:
                    owner.Invincible = false;
                    break;
                case AbilityIndex.Paralysis:
                case AbilityIndex.Stun:
                    owner.Paralysis = false;
                    break;
                case AbilityIndex.MoveDisabled:
                    owner.Motor.SetDisabled(false);
                    break;
                case AbilityIndex.RemoveCollider:
                    if (owner.collider != null)
                    {
                        owner.collider.enabled = true;
                    }
                    break;
                case AbilityIndex.DecreaseDamage:
                    OwnerStat.SetDefenseScale(-values[0]);
                    break;
                case AbilityIndex.Provocation:
                    {
                        AIController ai = owner.GetComponent<AIController>();
                        // Provocation clears the AI's prior object only if it still points at this
                        // caster, so a newer provocation by another caster survives.
                        if (ai != null && ai.PriorObject != null && ai.PriorObject.gameObject == Caster)
                        {
                            ai.PriorObject = null;
                        }
                    }
                    break;
            }
        }
    }
}
