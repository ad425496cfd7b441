/*
 * Collects data registered by a subclass under each EffectOccurType and calls the abstract Occur
 * for each item when the matching agent event happens. A critical hit taken raises CriDamaged, any
 * other hit taken raises Damaged, and both raise BelowHP. A normal attack dealt raises Hit,
 * OnlyCri when critical, and IncludeSkill; other skills raise only IncludeSkill. CheckCollider
 * entries also need a CollisionOccurance component, added with the first such entry and destroyed
 * with the last. Init must run before New or Delete, since it creates the lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Fensanix.Action
{
    /// <summary>
    /// Boss monster, a skill to be performed after the customized requirements
    /// </summary>
    public abstract class AConditionalOccurance
    {
        protected AActionAgent agent = null;
        /// <summary>
        /// One list per type, created in Init. Indexing a type with no list throws
        /// KeyNotFoundException.
        /// </summary>
        protected Dictionary<EffectOccurType, ArrayList> container = new Dictionary<EffectOccurType, ArrayList>();

        protected abstract void Occur(EffectOccurType _ot, object _data, GameObject _opposite);

        // Custom
        protected void New(EffectOccurType _ot, object _data)
        {
            ArrayList list = container[_ot];

            // The collider component is attached only for the first CheckCollider entry, so one
            // component serves every entry.
            if (_ot == EffectOccurType.CheckCollider && list.Count == 0)
                SetCheckCollider();

            list.Add(_data);
        }

        // Custom
        protected void Delete(EffectOccurType _ot, object _data)
        {
            ArrayList list = container[_ot];
            list.Remove(_data);
            
            // Removing the last CheckCollider entry destroys the collider component;
            // CheckCondition asserts it is present.
            if (_ot == EffectOccurType.CheckCollider && list.Count == 0)
            {
                CollisionOccurance co = GetColliderGameObject().GetComponent<CollisionOccurance>();
                Util.CheckCondition(co != null);
                GameObject.Destroy(co);
            }
        }

        protected virtual void OnInit()
        {

        }

        protected virtual void OnUpdate(object[] _params)
        {
        }

        protected void Init(AActionAgent _agent)
        {
            agent = _agent;
            agent.eventOnDamaged += OnDamaged;
            agent.eventOnHit += OnHit;

            agent.MBEvents.AddEvent(MonoBehaviourEvents.UpdateEvent, OnUpdate);

            // Creates lists for the enum values 0 through 7, cast from integers.
            int eft = 8;
            for (int i = 0; i < eft; i++)
            {
                container.Add((EffectOccurType)i, new ArrayList());
            }

            OnInit();   // custom
        }

        void OnDetectCollision(params object[] _params)
        {
            // Parse params
            Collider collider = _params[0] as Collider;

            // Call Occur
            OccurEvent(EffectOccurType.CheckCollider, collider.gameObject);
        }

        GameObject GetColliderGameObject()
        {
            // Without an AttachedGO, the agent's own object is used. Otherwise the attached
            // object's collider is switched to a trigger and that object is used.
            AttachedGO ago = agent.gameObject.GetComponent<AttachedGO>();
            if (ago == null)
                return agent.gameObject;

            Collider col = ago.data.GetComponent<Collider>();
            Util.CheckCondition(col != null);
            col.isTrigger = true;

            return ago.data;
        }

        // Custom
        public void SetCheckCollider()
        {
            GameObject GO = GetColliderGameObject();
            // Asserts the component is not already present, so it is never added twice.
            Util.CheckCondition(GO.GetComponent<CollisionOccurance>() == null);

            CollisionOccurance co = GO.AddComponent<CollisionOccurance>();
            co.eventOnCollision += OnDetectCollision;
        }

        protected virtual void OccurEvent(EffectOccurType _type, GameObject _opposite)
        {
            // Subclasses may override this to filter or redirect the dispatch.
            OccurNormal(_type, container[_type], _opposite);
        }

        void OccurNormal(EffectOccurType _type, ArrayList _datas, GameObject _opposite)
        {
            // Occur must not call New or Delete for the type being dispatched, because changing an
            // ArrayList during foreach throws InvalidOperationException.
            foreach( object item in _datas )
            {
                Occur(_type, item, _opposite);
            }
        }

        void OnDamaged(params object[] _param)
        {
            // _param[0] is the critical flag and _param[1] the attacker.
            bool cri = (bool)_param[0];
            GameObject attacker = _param[1] as GameObject;

            if (cri)
                OccurEvent(EffectOccurType.CriDamaged, attacker);
            else
                OccurEvent(EffectOccurType.Damaged, attacker);

            OccurEvent(EffectOccurType.BelowHP, attacker);
        }

        void OnHit(params object[] _param)
        {
            bool cri = (bool)_param[0];
            GameObject target = _param[1] as GameObject;
            // _param[2] is the skill data of the hit, which decides between the normal-attack and
            // skill paths.
            AData std = _param[2] as AData;
            
            if ( AActionSemantics.Inst.IsNormalAttack(std) )
            {
                if (cri)
                {
                    OccurEvent(EffectOccurType.Hit, target);
                    OccurEvent(EffectOccurType.OnlyCri, target);
                    OccurEvent(EffectOccurType.IncludeSkill, target);
                }
                else
                {
                    OccurEvent(EffectOccurType.Hit, target);
                    OccurEvent(EffectOccurType.IncludeSkill, target);
                }

                return;
            }

            OccurEvent(EffectOccurType.IncludeSkill, target);
        }
    }
}
