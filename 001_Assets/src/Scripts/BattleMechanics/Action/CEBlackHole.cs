/*
 * Pulls opposing, non-fixed targetable agents toward its center and applies the owner's effect to
 * them. After an optional delay, each frame runs while the owner is actable and life remains. It
 * first snaps captured objects to minRadius, then scans maxRadius for new targets. Each new target
 * is recorded in applier so it is handled once. Targets outside minRadius are tweened inward and
 * hit after hitTime. Targets already inside are hit together at once. Tweened targets join sucks
 * only when their tween-end callback arrives, so they are not dragged by both the tween and
 * CheckSucks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fensanix;
using Fensanix.Action;

namespace Torvaria
{
	// 反重力技能
    public class CEBlackHole : ABaseCustomEffect
    {
        public float delay;
        public Vector3 start; // 起始位置，相對於目標位置
        public float duration; // 反重力持續時間 (有超時 或 碰到時則消失)
        public float minRadius; // 吸至最近的距離(後，在碰撞)
        public float maxRadius; // 吸引半徑
        public iTweenEx.BaseProp powerProp; // 吸引力
        public float hitTime;

        float life;
        /// <summary>
        /// Keys are targets already captured; a recorded target is skipped for the rest of this
        /// instance's life.
        /// </summary>
        Hashtable applier = new Hashtable();
        /// <summary>
        /// Objects held at minRadius every frame by CheckSucks.
        /// </summary>
        ArrayList sucks = new ArrayList();

        protected override void OnInit()
        {
            // The offset is turned into the owner's facing, so start (0,0,2) places the hole two
            // units in front of the owner.
            if(start.magnitude > 0f)
            {
                transform.position += Quaternion.LookRotation(eff.GetOwner().transform.forward) * start;
            }
            life = duration;
        }

        void Start()
        {
            StartCoroutine("CoroutinUpdate");
        }

        IEnumerator CoroutinUpdate()
        {
            if(delay > 0f)
                yield return new WaitForSeconds(delay);
            for(;;)
            {
                if(!ActionAgent.IsActable(eff.GetOwner()))
                    yield break;
                CheckSucks();
                CheckTarget();
                life -= Time.deltaTime;
                if(life <= 0f)
                    yield break;
                yield return null;
            }
        }

        void CheckSucks()
        {
            foreach(GameObject s in sucks)
            {
                Vector3 toSelf = s.transform.position - transform.position;
                float dis = toSelf.magnitude;
                // E.g. distance 5 and minRadius 1 move the object 4 units inward, landing exactly
                // at distance 1 in a single frame.
                float left = dis - minRadius;
                if(left <= 0f)
                    continue; // 以及在最小距離
                Vector3 move = (transform.position - s.transform.position).normalized * left;
                Vector3 pos = s.transform.position + move;
                s.transform.position = pos;
            }
        }

        void SuckIn(GameObject _target)
        {
            // The forwarder calls OnEndSuckIn with the target when the tween finishes.
            GameObject obj = MessageForwarder.Create(gameObject, "OnEndSuckIn", _target);
            Vector3 toSelf = _target.transform.position - transform.position;
            float dis = toSelf.magnitude;
            float left = dis - minRadius;
            Vector3 move = (transform.position - _target.transform.position).normalized * left;
            Vector3 pos = _target.transform.position + move;
            iTweenEx.Macro.MoveTo(_target, powerProp, pos, false, obj, "Do", null);
            StartCoroutine(CoroutineHit(_target));
        }

        IEnumerator CoroutineHit(GameObject _target)
        {
            if(hitTime > 0f)
                yield return new WaitForSeconds(hitTime);
            // The target may have died or become untargetable during hitTime.
            if(ActionAgent.IsTargetable(_target))
                ActionEffectManager.Instance.ApplyEffectImmediately(eff, transform, _target);
        }

        void OnEndSuckIn(GameObject _target)
        {
            sucks.Add(_target);
        }

        void CheckTarget()
        {
            ArrayList list = new ArrayList();
            Collider[] cols = Physics.OverlapSphere(transform.position, maxRadius, (int)Fensanix.Identifier.Instance.GetAllLayerMask());
            foreach(Collider col in cols)
            {// 檢查目標集合
                GameObject target = col.gameObject;
                if(applier.Contains(target))
                    continue; // 已記錄的目標不套用
                if(!ActionAgent.IsTargetable(target))
                    continue;
                // Fixed-motor targets are not recorded in applier either, so they are checked
                // again each frame.
                if(ActionAgent.Get(target).Motor.IsFixed())
                    continue;
                if(!Fensanix.Identifier.Instance.IsOpposition(eff.GetOwner().layer, target.layer))
                    continue;
                // Farther than minRadius: tween in and hit later; otherwise hit in this frame's
                // batch and held in place immediately.
                if((transform.position - target.transform.position).magnitude > minRadius)
	                SuckIn(target);
	            else
	                list.Add(target);
                applier.Add(target, target);
            }
            ActionEffectManager.Instance.ApplyEffectImmediately(eff, transform, list);
            sucks.AddRange(list);
        }
        
        void OnDrawGizmos()
        {
            Gizmos.color = new Color(1, 0, 0, 1);
            Gizmos.DrawWireSphere(transform.position, minRadius);
            Gizmos.DrawWireSphere(transform.position, maxRadius);
        }
    }
}
