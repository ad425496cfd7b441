/*
 * Tracks threat points per GameObject for one agent and decides which GameObject the agent should
 * target. Points enter through SetAggro, which is fed by damage the agent takes and by positive HP
 * changes of non-friendly agents within sight. A coroutine drains points on a timer and drops
 * entries that reach zero. highestInfo caches the leading entry. Check and CheckTarget keep the
 * current target unless another entry leads it by more than a level-scaled boundary. Init must be
 * called first with the agent. The terminate event unhooks the HP listener and ends the drain
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

namespace Fensanix.Action
{
    public class AggroSystem : InstanceArchive.IInstace
    {
        private AActionAgent agent;
        /// <summary>
        /// Holds AggroInfo entries, with at most one per GameObject, because SetAggro looks an
        /// entry up before adding a new one.
        /// </summary>
        private ArrayList targets = new ArrayList();
        /// <summary>
        /// GameObjects listed here are ignored entirely by SetAggro.
        /// </summary>
        private ArrayList exclusion = new ArrayList();
        /// <summary>
        /// Cached leading entry. It is cleared whenever its entry is removed, and it can lag behind
        /// the scores until UpdateHighest rebuilds it.
        /// </summary>
        private AggroInfo highestInfo = null;
        /// <summary>
        /// The drain coroutine reads this flag only after each wait, so one more pass can run after
        /// termination.
        /// </summary>
        private bool release = false;
        /// <summary>
        /// Accumulated bonus scale, kept at -1 or above. Only a positive value changes gains in
        /// AddAggroPoint.
        /// </summary>
        private float aggroInc = 0f;

        public event Util.BaseDelegate            eventOnSetAggro;

        public ArrayList Targets {
            get { return targets; }
        }

        public void AddExclusion(GameObject _target)
        {
            exclusion.Add(_target);
        }

        public void RemoveExclusion(GameObject _target)
        {
            exclusion.Remove(_target);
        }

        public GameObject Highest {
            get {
                if (highestInfo != null) { return highestInfo.go; }
                return null;
            }
        }

        public void Init(object[] _params)
        {
            agent = _params[0] as AActionAgent;
            agent._Stat.RegisterGlobalEventOnChangeHP(OnChangeHP);
            agent.eventOnDamaged += OnDamaged;
            agent.MBEvents.AddEvent(MonoBehaviourEvents.TerminateEvent, OnTerminate);

            agent.StartCoroutine(CoroutineDiscountAggro());
        }

        private void OnTerminate(object _param)
        {
            agent._Stat.UnregisterGlobalEventOnChangeHP(OnChangeHP);
            
            release = true;
        }

        public void Clear()
        {
            highestInfo = null;
            targets.Clear();
        }

        public bool Contains(GameObject _check)
        {
            foreach (AggroInfo ai in targets)
            {
                if (ai.go == _check)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the cache from scratch. Entries with negative points, or whose object is no
        /// longer actable, are dropped. Of the rest, only entries within _sightRange compete, and
        /// ties keep the earlier entry, so highestInfo can end null even when targets is not empty.
        /// Removals wait for the second loop because the ArrayList cannot change during foreach.
        /// </summary>
        private void UpdateHighest(float _sightRange)
        {
            highestInfo = null;

            ArrayList removes = new ArrayList();

            foreach (AggroInfo ai in targets)
            {
                if (ai.point < 0.0f)
                {
                    removes.Add(ai);
                }
                else
                if ( ! ActionAgentContainer.IsActable(ai.go))
                {
                    removes.Add(ai);
                }
                else
                {
                    Vector3 distance = agent.transform.position - ai.go.transform.position;
                    // Distance exactly equal to the range still counts as in sight.
                    if ( ! (distance.magnitude > _sightRange))
                    {
                        if (highestInfo == null)
                        {
                            highestInfo = ai;
                            continue;
                        }
                    
                        if (highestInfo.point < ai.point)
                        {
                            highestInfo = ai;
                        }
                    }
                }
            }

            foreach (object ai in removes)
            {
                targets.Remove(ai);
            }
        }

        /// <summary>
        /// The cached highest is kept if it is still targetable and in sight. Otherwise the cache
        /// is rebuilt and the agent switches to the new leader when the last target has no entry or
        /// trails by more than the boundary. In every other case _lastTarget is returned unchanged.
        /// </summary>
        private GameObject CheckTarget(GameObject _lastTarget)
        {
            float sightRange = GetSightRange();
            
            // keep highest target
            if (highestInfo != null)
            {
                if (ActionAgentContainer.IsTargetable(highestInfo.go))
                {
                    if (CheckSightRange(highestInfo.go))
                    {
                        return highestInfo.go;
                    }
                }
            }

            UpdateHighest(sightRange);
            
            // find new target
            if (highestInfo != null)
            {
                AggroInfo last = GetInfo(_lastTarget);
                if (last == null)
                {
                    return highestInfo.go;
                }
                
                if (CompHighest(_lastTarget))
                {
                    return highestInfo.go;
                }
            }

            return _lastTarget;
        }

        private AggroInfo GetInfo(GameObject _key)
        {
            foreach (AggroInfo ai in targets)
            {
                if (ai.go == _key)
                {
                    return ai;
                }
            }

            return null;
        }

        /// <summary>
        /// Ignores the cache and sight range and scans every entry, skipping destroyed objects and
        /// those absent from _targets. It returns null when nothing matches, and equal scores keep
        /// the first entry found.
        /// </summary>
        public GameObject GetHighestAggro(ArrayList _targets)
        {
            GameObject ret = null;
            float    point = float.MinValue;
            foreach (AggroInfo ai in targets)
            {
                if (ai.go == null)
                {
                    continue;
                }
                if ( ! _targets.Contains(ai.go))
                {
                    continue;
                }
                if (point < ai.point)
                {
                    point = ai.point;
                    ret = ai.go;
                }
            }
            return ret;
        }

        /// <summary>
        /// Requires _lastTarget to have an entry and highestInfo to be set, which the callers check
        /// first. For example, a boundary factor of 10 at agent level 3 gives a boundary of 30. A
        /// last target at 50 against a leader at 85 switches, since 80 &lt; 85, but against a
        /// leader at 80 it is kept.
        /// </summary>
        private bool CompHighest(GameObject _lastTarget)
        {
            if (_lastTarget == null)
            {
                return false;
            }

            float boundary = AActionSemantics.Inst.GetAggroBoundary() * agent.LV;
            if (GetInfo(_lastTarget).point + boundary >= highestInfo.point)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// With no current target, the cached leader is returned without revalidation. An unknown
        /// current target, an empty cache or a clear lead sends the decision to CheckTarget;
        /// otherwise the current target stays.
        /// </summary>
        public GameObject Check(GameObject _currentTarget)
        {
            if (_currentTarget == null)
            {
                if (highestInfo != null)
                {
                    return highestInfo.go;
                }
                
                return null;
            }

            AggroInfo ci = GetInfo(_currentTarget);
            if (ci == null)
            {
                return CheckTarget(_currentTarget);
            }
            
            if (highestInfo == null || CompHighest(_currentTarget))
            {
                return CheckTarget(_currentTarget);
            }
            
            return _currentTarget;
        }

        /// <summary>
        /// The cache is only promoted when an entry scores strictly more. An entry whose points
        /// fall but stay positive therefore remains cached until UpdateHighest runs.
        /// </summary>
        private void CheckHighest(AggroInfo _target)
        {
            if (highestInfo != null)
            {
                if (highestInfo.point >= _target.point)
                {
                    return;
                }
            }

            highestInfo = _target;
        }

        /// <summary>
        /// Scales add up. For example, two calls with 0.5 give 1.0, doubling each gain. A call with
        /// -2 is clamped to -1, and a later +1.5 then gives 0.5.
        /// </summary>
        public void SetAggroInc(float _scale)
        {
            aggroInc += _scale;
            aggroInc = Mathf.Max(-1f, aggroInc);
        }

        /// <summary>
        /// The bonus also scales negative amounts, so reductions grow with it. The event fires on
        /// every change, including one that leads to removal. The return value tells whether the
        /// entry is still above zero.
        /// </summary>
        private bool AddAggroPoint(AggroInfo _ai, float _add)
        {
            float aggro = _add;
            if (aggroInc > 0)
            {
                aggro += _add * aggroInc;
            }

            _ai.point += aggro;

            if (eventOnSetAggro != null) {
                eventOnSetAggro();
            }

            if (_ai.point > 0.0f)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A new entry starts at 0 points, so a first call with a negative amount adds the entry
        /// and removes it again at once.
        /// </summary>
        public void SetAggro(GameObject _target, float _a)
        {
            if (_target == agent.gameObject)
            {
                return;
            }

            if (exclusion.Contains(_target))
            {
                return;
            }

            if ( ! ActionAgentContainer.IsTargetable(_target)) {
                return;
            }

            AggroInfo ai = GetInfo(_target);
            if (ai == null)
            {
                ai = new AggroInfo(_target);
                targets.Add(ai);
            }

            if (AddAggroPoint(ai, _a))
            {
                CheckHighest(ai);
            }
            else
            {
                if (highestInfo == ai)
                {
                    highestInfo = null;
                }
                targets.Remove(ai);
            }
        }
        
        private float GetSightRange()
        {
            return agent.GetSightRange();
        }

        private bool CheckSightRange(GameObject _target)
        {
            return CheckSightRange(_target, GetSightRange());
        }

        private bool CheckSightRange(GameObject _target, float _sightRange)
        {
            if ((agent.transform.position - _target.transform.position).magnitude >
                _sightRange)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// _params[1] is the attacker. The gain is the configured factor times the agent's
        /// LastDamage, and nothing is added while this agent cannot act.
        /// </summary>
        private void OnDamaged(params object[] _params)
        {
            if ( ! agent.IsActable())
            {
                return;
            }

            GameObject attacker = _params[1] as GameObject;
            
            SetAggro(attacker, AActionSemantics.Inst.GetAggroOnDamage() * agent.LastDamage);
        }
        
        /// <summary>
        /// This is a global HP event, so it fires for any agent. _params[1] is the agent whose HP
        /// changed and _params[2] is the change; only positive changes count. The gain is a fixed
        /// configured amount that does not depend on the size of the change.
        /// </summary>
        private void OnChangeHP(object[] _params)
        {
            GameObject target = (_params[1] as AActionAgent).gameObject;
            
            if (((float)_params[2]) <= 0)
            {
                return;
            }

            if (Identifier.Instance.IsFriend(agent.gameObject.layer, target.layer))
            {
                return;
            }

            // 視覚外の相手がヒールしても無視
            if ( ! CheckSightRange(target))
            {
                return;
            }
            
            SetAggro(target, AActionSemantics.Inst.GetAggroOnHeal());
        }

        /// <summary>
        /// Each tick subtracts a fixed amount from every targetable entry. For example, 12 points
        /// with a decrement of 5 become 7, then 2, then -3, and the entry is removed on the third
        /// tick. Untargetable entries are removed without waiting. Removals clear the cache when
        /// they hit the cached entry.
        /// </summary>
        private IEnumerator CoroutineDiscountAggro()
        {
            while ( ! release)
            {
                yield return new WaitForSeconds(AActionSemantics.Inst.GetAggroDecTime());

                ArrayList removes = new ArrayList();

                foreach (AggroInfo ai in targets)
                {
                    if ( ! ActionAgentContainer.IsTargetable(ai.go))
                    {
                        removes.Add(ai);
                        continue;
                    }
                    
                    ai.point -= AActionSemantics.Inst.GetAggroOnDec();

                    if (ai.point <= 0)
                    {
                        removes.Add(ai);
                    }
                }

                foreach (AggroInfo ai in removes)
                {
                    if (highestInfo == ai)
                    {
                        highestInfo = null;
                    }
                    targets.Remove(ai);
                }
            }
        }
        
        /// <summary>
        /// Points start at 0, and an entry is found by comparing go with GameObject equality.
        /// </summary>
        public class AggroInfo
        {
            public readonly GameObject go;
            public float               point;

            public AggroInfo(GameObject _go)
            {
                go = _go;
            }
        }
    }
}
