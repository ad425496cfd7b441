/*
 * Defines what an effect instance exposes to the code that applies it. This covers its skill and
 * effect table rows, owner and occurrence target, position, area shape and two ranges, and repeat
 * count with tic interval. It also covers probability, targeting rules, sort values, and
 * hit-effect, custom-effect and projectile visuals. The two enums below are the return types of
 * the remain-type getters.
 */
using System.Collections;
using static Fensanix.ANewGDR;
using UnityEngine;

namespace Fensanix.Action
{
    public enum SkillRemainType1
    {
        None,                                //없음,
        AnimLength,                         //DataSource를 다 재생할 때까지,
        Time,
    }

    public enum SkillRemainType2
    {
        /// <summary>
        /// Once starts at 1, so default(SkillRemainType2), which is 0, matches no named member.
        /// </summary>
        Once = 1,                           //DataSource가 재생될때마다,
        Tic,                                //Tic업 주기로,
    }

    public interface IEffectData
    {
        Vector3 EffPos { get; set; }
        GameObject OccurTarget { get; }

        IHitEffectInfo GetHitEffectInfo();
        
        GameObject GetOwner();

        AData GetSkillTableData();
        AData GetEffectTableData();

        void UpdateOccurType(GameObject _opposite);

        bool HasHitEffectInfo();

        bool IsSelfTarget();
        
        HitEffectPos GetHitEffectPos();

        int GetSort();
        int GetSortLV();
        int GetRepeat();
        float GetTic();     
        EffectAreaType GetAreaType();
        float GetAreaRange1();
        float GetAreaRange2();
        bool ShallAttachHitEffect();                       //히트에펙트 붙여지는 경우,
        /// <summary>
        /// The target is passed in, so an implementation may return a different prefab per hit
        /// object.
        /// </summary>
        GameObject GetHitEffectPrefab(GameObject _target);

        GameObject GetCustomEffectPrefab();                 //이펙트 자체를 대체할때,
        bool IsProjectile();                               //발사체가 필요한 이팩트,

        /// <summary>
        /// ArrayList is untyped, so callers must cast each returned element before using it as a
        /// target.
        /// </summary>
        ArrayList GetValidTargets(ArrayList _src);
        
        bool CheckSkipHit(GameObject _target);
        
        void SetHitEffectExt(GameObject _target);

        void PlayHitSound();

        EffectTargetType GetEffectTarget();
        
        float GetEffectProb();

        int GetID();

        SkillRemainType1 GetSkillRemainType1();
        SkillRemainType2 GetSkillRemainType2();
        float GetSkillRemainValue1();
        float GetSkillRemainValue2();

        bool CheckPlayingData();
        bool IsTargeting();
    }
}
