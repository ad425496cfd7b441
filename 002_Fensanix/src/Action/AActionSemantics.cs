/*
 * Abstract game rule provider reached through the static Inst. Controllers and processors ask it
 * for skill table values, animation names and fade times, ranges, down rates and effect data
 * instead of reading tables themselves. One instance is held at a time, and it is assigned through
 * the internal setter. It must be set before ActionAnimProcessor.Init, which reads clip names from
 * it. Aggro values are optional overrides.
 */
using System;
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Fensanix.Action
{
    public abstract class AActionSemantics
    {
        /// <summary>
        /// Backing field of Inst; null until assigned.
        /// </summary>
        static AActionSemantics instAActionSemantics = null;

        public abstract float GetGoActionSpeed();
        public abstract void TweenGoAction(AActionAgent _agent, Vector3 _pos);
        public abstract AData GetSkillTableData(int _id);
        public abstract AData GetEffectTableData(int _id);
        public abstract int GetNumEffectTableDatas();
        public abstract int GetEffectTableDataID(AData _std, int _index);
        public abstract int GetEffectTiming(AData _std, int _index);
        public abstract IEffectData CreateEffectData(AActionAgent _agent, AData _std, AData _etd);
        public abstract IEffectData CreateEffectData(AActionAgent _agent, AData _std, AData _etd, IHitEffectInfo _hei);

        public abstract float       GetDefaultDownTime();
        public abstract EffectOccurType GetOccurType(AData _td);
        /// <summary>
        /// Takes the agent's table data as object. AActionController subtracts it from GetDownRate
        /// to get the knock-down chance of each hit.
        /// </summary>
        public abstract float GetDownResist(object _td);
        public abstract float       GetComboUsableRangeMax(AActionAgent _agent, int _comboCount);
        public abstract Vector3     GetURPos(IAI4UsableRange _ur);
        public abstract float       GetUsableRangeMin(AActionAgent _agent, AData _std);
        public abstract float       GetUsableRangeMax(AActionAgent _agent, AData _std);
        public abstract float       GetSkillOccurTypeValue(AData _std);
        public abstract bool        IsPassiveSkill(AData _std);
        public abstract int         GetSkillID(AData _std);
        /// <summary>
        /// AActionController treats a result of 0 as no cooldown slot: CheckCoolTime passes and
        /// ResetCoolTime returns false.
        /// </summary>
        public abstract int         GetSkillCooltimeID(AData _std);
        public abstract float       GetSkillCooltime(AData _std);
        public abstract string      GetSkillAnimName(AData _std);
        public abstract float       GetSkillAnimFadeTime(AData _std);
        /// <summary>
        /// With a value above 0, AActionController queues the animation for that many seconds
        /// instead of playing it at once.
        /// </summary>
        public abstract float       GetSkillAnimDelay(AData _std);
        public abstract bool        IsSkillSuperArmor(AData _std);
        public abstract bool        IsNormalAttack(AData _std);
        public abstract float       GetDownRate(AData _std);
        public abstract int         GetMaxSkillEffect();
        public abstract int         GetSkillEffectID(AData _skillTable, int _effectIndex);
        public abstract float       GetSkillEffectProb(AData _skillTable, int _effectIndex);
        /// <summary>
        /// A false result stops a damaging effect from causing a damaged animation or a knock-down
        /// roll.
        /// </summary>
        public abstract bool        IsOccurHit(AData _effectTable);

        public abstract string      GetDamagedAnimName();
        public abstract float       GetDamagedFadeTime();
        public abstract string      GetDeathAnimName();
        public abstract float       GetDeathFadeTime();
        public abstract string      GetIdleAnimName();
        public abstract float       GetIdleFadeTime();
        public abstract string      GetMoveAnimName();
        public abstract float       GetMoveFadeTime();
        public abstract string      GetDownStartAnimName();
        public abstract string      GetDownAnimName();
        public abstract string      GetDownEndAnimName();
        public abstract float       GetDownTime();

        public abstract bool        CheckTerrain(Vector3 _pos);
        public abstract bool        CheckCollider(Vector3 _pos);

        public static AActionSemantics Inst { get { return instAActionSemantics; } internal set { instAActionSemantics = value; } }

        /// <summary>
        /// Each aggro value is 0 unless a subclass overrides it.
        /// </summary>
        public virtual float       GetAggroOnHeal() { return 0f; }
        public virtual float       GetAggroOnDamage() { return 0f; }
        public virtual float       GetAggroDecTime() { return 0f; }
        public virtual float       GetAggroOnDec() { return 0f; }
        public virtual float       GetAggroBoundary() { return 0f; }
        public virtual float       GetAggroAwakeCheckInterval() { return 0f; }
    }
}
