/*
 * Keeps the live effect instances for one agent and attaches the subclass's OnUpdate to that
 * agent's update event when Init runs. Subclasses create instances through New and use CheckSort
 * to decide whether an incoming effect may replace an existing instance of the same sort.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Fensanix.Action
{
    public abstract class AFiniteEffects : InstanceArchive.IInstace
    {
        protected ArrayList instances = new ArrayList();

        public abstract BaseEffectInstance New(IEffectData _eff, List<IAbility> _abils);

        public virtual void Remove(BaseEffectInstance _bi)
        {
            instances.Remove(_bi);
        }

        public bool Contains(BaseEffectInstance _bi)
        {
            return instances.Contains(_bi);
        }
        
        public void Init(object[] _params)
        {
            // Init expects exactly one parameter, the owning agent.
            Util.CheckCondition(_params.Length == 1);
            (_params[0] as AActionAgent).MBEvents.
                AddEvent(MonoBehaviourEvents.UpdateEvent, OnUpdate);
        }
        
        protected abstract void OnUpdate(object[] _params);

        /// <summary>
        /// A sort of 0 skips the check. Otherwise only the first instance with the same sort is
        /// examined. For example, if the existing instance is level 3, an incoming level 2 returns
        /// false, while an incoming level 3 or higher removes it and returns true.
        /// </summary>
        protected bool CheckSort(IEffectData _eff)
        {
            int sort = _eff.GetSort();
            if (sort == 0)
            {
                return true;
            }

            foreach (BaseEffectInstance b in instances)
            {
                if (b.sort == sort)
                {
                    int lv = _eff.GetSortLV();
                    if (b.sortLV > lv)
                    {
                        return false;
                    }

                    // Breaking right after Remove matters, because changing the ArrayList during
                    // foreach would invalidate the enumerator.
                    Remove(b);
                    break;
                }
            }

            return true;
        }

        protected void Reset(BaseEffectInstance _bi)
        {
            foreach (IAbility a in _bi.abils)
            {
                a.Reset();
            }
        }

        public bool Remove(int _effID)
        {
            foreach (BaseEffectInstance b in instances)
            {
                if (b.effectData.GetID() == _effID)
                {
                    // Returning immediately keeps the enumeration from continuing over a list that
                    // has just changed.
                    Remove(b);
                    return true;
                }
            }
            return false;
        }
    }
}
