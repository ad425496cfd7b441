/*
 * Moves a spawned skill projectile each frame and applies its effect to whatever it hits. Init
 * picks one of two modes from the first projectile entry: a normal projectile that flies straight,
 * homes on a target or follows an arc, or a meteor that falls at a fixed velocity until it touches
 * terrain. The chosen behaviour is stored in two delegates, updator for movement and
 * collisionChecker for hit tests, which Update calls after checking whether the remaining range is
 * used up. Hits go through the IActionEffectApplier, then sound and effect prefabs are spawned and
 * the object is destroyed unless it pierces.
 */
using UnityEngine;
using System.Collections;
using Fensanix;
using Fensanix.Action;

namespace Torvaria
{
	public class ActionEffectProjectile : AActionEffectProjectile
	{
        /// <summary>
        /// Layers removed from the target mask after SetTargetLayer chooses it.
        /// </summary>
        public LayerMask ignoreLayers;
        public GameObject hitSound;
		public GameObject hitEffect;   // 폭발하면서 생성될 이펙트, 프리팹
        LayerMask targetLayer;
        public bool guidedMissile=false; // 유도탄 여부
        /// <summary>
        /// Raised with this game object from Destroy; expiry through CheckAttackRange does not
        /// raise it.
        /// </summary>
        public event Util.BaseDelegateGO eventOnDestroy;

        /// <summary>
        /// Radius of the hit-test sphere, also drawn as a gizmo.
        /// </summary>
        float radius;
        Util.BaseDelegate updator;
        Util.BaseDelegate collisionChecker;
        GameObject target;

        /// <summary>
        /// Parameters for the arc: time runs from 0 toward 1 along startPos to endPos, and coef
        /// converts seconds into that fraction.
        /// </summary>
        class TrajectoryValues
        {
            public float time = 0.0f;
            public float coef = 0.0f;
            public Vector3 startPos = new Vector3();
            public Vector3 endPos = new Vector3();
        }
        TrajectoryValues tvs;

        void SetTargetLayer()
        {
            // Target type 1 aims at the side opposite the owner, 3 at the owner's own side, and
            // any other value at all layers.
            int targetType = effectData.skillEffectData.GetValueInt(SkillEffectKey.target);
            if( targetType == 1 )
            {
                if(Identifier.Instance.IsEnemy(effectData.owner.layer))
                    targetLayer = Identifier.Instance.GetAllyLayerMask();
                else
                    targetLayer = Identifier.Instance.GetEnemyLayerMask();
            }
            else if( targetType == 3 )
            {
                if(Identifier.Instance.IsEnemy(effectData.owner.layer))
                    targetLayer = Identifier.Instance.GetEnemyLayerMask();
                else
                    targetLayer = Identifier.Instance.GetAllyLayerMask();
            }
            else
            {
                targetLayer = Identifier.Instance.GetAllLayerMask();
            }

            // Clearing the ignored bits after selection keeps them out whichever branch ran.
            targetLayer.value = targetLayer.value & (~ignoreLayers.value); 
        }
        float remainingAttackRange;
        IActionEffectApplier aea;
        EffectData effectData;

        Vector3 speed;
        void CreateTrajectoryValues()
        {
            tvs = new TrajectoryValues();
            tvs.startPos = transform.position;
            // Without a target the arc ends one projectile length ahead along the current facing.
            tvs.endPos = (target!=null) ? target.transform.position : tvs.startPos + transform.forward * effectData.hitEffectInfo.projectile[0].length;
            // coef is speed divided by path length, so the flight lasts length/speed seconds; e.g.
            // speed 10 over 20 units gives coef 0.5 and time reaches 1 after 2 seconds. The random
            // offsets below are added after this, so they do not change the duration.
            tvs.coef = effectData.hitEffectInfo.projectile[0].speed/(tvs.endPos-tvs.startPos).magnitude;
            tvs.time = 0.0f;

            if(effectData.hitEffectInfo.projectile[0].trajectoryRandomPosX > 0.0f)
            {
                float offset = UnityEngine.Random.Range(-effectData.hitEffectInfo.projectile[0].trajectoryRandomPosX, effectData.hitEffectInfo.projectile[0].trajectoryRandomPosX);
                // Offsets are taken along the casting agent's right and forward axes, not the
                // projectile's.
                tvs.endPos += effectData.actionAgent.transform.right * offset;
            }
            if(effectData.hitEffectInfo.projectile[0].trajectoryRandomPosZ > 0.0f)
            {
                float offset = UnityEngine.Random.Range(-effectData.hitEffectInfo.projectile[0].trajectoryRandomPosZ, effectData.hitEffectInfo.projectile[0].trajectoryRandomPosZ);
                tvs.endPos += effectData.actionAgent.transform.forward * offset;
            }

            updator = new Util.BaseDelegate(UpdateTrajectory);
        }
        void SetProjectile(Vector3 _dir)
        {
            float velocity = effectData.hitEffectInfo.projectile[0].speed;
            // A positive speed is required because it sets both the straight-line velocity and the
            // arc coefficient.
            Util.CheckCondition( velocity > 0.0f );
            speed = _dir * velocity;
            remainingAttackRange = effectData.hitEffectInfo.projectile[0].length;
            SetTargetLayer();
            collisionChecker = new Util.BaseDelegate(CheckCollision);

            // A positive trajectory height switches movement from UpdateBase to UpdateTrajectory;
            // collision checking stays the same.
            if(effectData.hitEffectInfo.projectile[0].trajectoryHeight > 0.0f)
                CreateTrajectoryValues();
        }

        void SetMeteor(EffectData.ProjectileInfo.Meteor _meteor)
        {
            // Meteors must not pierce, because their hits depend on ProcessAfterApplyEffect
            // destroying the object.
            Util.CheckCondition( effectData.hitEffectInfo.projectile[0].pierce == false );
            speed = _meteor.velocity;
            // With 1000 units of range, a meteor expires only after travelling that far, so in
            // practice it ends on terrain contact.
            remainingAttackRange = 1000.0f;
            targetLayer = Util.ToLayerMask( Define.LayerName.Terrain );
            // Meteors test against terrain only, skip the agent filter and apply an untargeted
            // effect.
            collisionChecker = new Util.BaseDelegate(CheckCollisionImmediately);
        }

        public override bool Init(IEffectData _eff, Vector3 _dir, IActionEffectApplier _aea)
        {
            aea = _aea;
            effectData = _eff as EffectData;
            // The target is read once here and used by both homing and arc movement.
            target = (effectData.actionAgent as ActionAgent).Target;
            radius = effectData.hitEffectInfo.projectile[0].radius;
            // The default mover is set before SetProjectile, which may replace it with
            // UpdateTrajectory.
            updator = new Util.BaseDelegate(UpdateBase);
            EffectData.ProjectileInfo projectileInfo = effectData.hitEffectInfo.projectile[0];
            if(projectileInfo.meteor==null || projectileInfo.meteor.Length==0)
                SetProjectile(_dir);
            else
                SetMeteor(projectileInfo.meteor[0]);

            return true;
        }

        /// <summary>
        /// Colliders already hit by a piercing projectile, so each is affected at most once.
        /// </summary>
        ArrayList infectees = new ArrayList();

        bool CheckAttackRange()
        {
            if(tvs!=null)
            {
                // On an arc the range is the unused fraction of the path, so the projectile
                // expires once time passes 1.
                remainingAttackRange = 1.0f - tvs.time;
            }
            else
            {
                remainingAttackRange -= speed.magnitude * Time.deltaTime;  
            }

            if(remainingAttackRange < 0.0f)
            {
                // An expiring arc spawns the trajectory hit effect at its end point.
                if(tvs!=null && effectData.hitEffectInfo.projectile[0].trajectoryHitEffectPath!=string.Empty)
                {
                    GameObject go = Resources.Load<GameObject>(effectData.hitEffectInfo.projectile[0].trajectoryHitEffectPath);
                    Object.Instantiate(go, tvs.endPos,  new Quaternion());
                }
                // Immediate destruction is why Update returns right after a true result, before
                // movement or collision run.
                Object.DestroyImmediate (gameObject);
                return true;
            }

            return false;
        }

        void Destroy()
        {
            if(eventOnDestroy!=null)
                eventOnDestroy(gameObject);

            // Deactivating first hides the object at once, since Object.Destroy takes effect only
            // after the current frame.
            gameObject.SetActive(false);
            Object.Destroy (gameObject);
        }

        void ProcessAfterApplyEffect()
        {
            if (hitSound!=null)
            {
                Object.Instantiate(hitSound, transform.position, transform.rotation);
            }

            if (hitEffect!=null)
            {
                // hitEffect takes priority; the trajectory hit effect is used only for arcs when
                // no hitEffect prefab is set.
                Object.Instantiate(hitEffect, transform.position, transform.rotation);    
            }
            else if(tvs!=null && effectData.hitEffectInfo.projectile[0].trajectoryHitEffectPath!=string.Empty)
            {
                GameObject go = Resources.Load<GameObject>(effectData.hitEffectInfo.projectile[0].trajectoryHitEffectPath);
                Object.Instantiate(go, tvs.endPos,  new Quaternion());
            }

            // Non-piercing projectiles end on their first hit.
            if(!effectData.hitEffectInfo.projectile[0].pierce)
                Destroy();
        }

        void Collide(Collider _collider)
        {
            // Skipping known colliders keeps a piercing projectile from reapplying its effect
            // every frame it overlaps the same collider.
            if(infectees.Contains(_collider))
                return;
            aea.ApplyEffectImmediately(effectData, transform, _collider.gameObject);
            ProcessAfterApplyEffect();
            infectees.Add(_collider);
        }

        // guided missile에서 사용
        void DestroyGuidedMissile()
        {
            ProcessAfterApplyEffect();
            // ProcessAfterApplyEffect destroys only non-piercing projectiles, so the piercing case
            // is destroyed here; either way the missile is removed.
            if(effectData.hitEffectInfo.projectile[0].pierce)
                Destroy();
        }

        Collider[] OverlapSphere ()
        {
            return OverlapSphere(true);
        }
        Collider[] OverlapSphere (bool _checkAgent)
        {
            ArrayList al = new ArrayList();
            Collider[] cols = Physics.OverlapSphere(transform.position, radius, (int)targetLayer);
            // Without the agent check the raw overlap result is returned, which meteors use to
            // detect terrain.
            if(!_checkAgent)
                return cols;
            foreach(Collider col in cols)
            {
                ActionAgent aa = ActionAgent.Get(col.gameObject);
                if(aa==null) continue; // Ignore Terrain, Trigger...
                if(!aa.IsTargetable()) continue; // 현재의 failSafe. 무적인 놈들한테 이펙트 안터지게.
                al.Add(col);
            }
            return al.ToArray(typeof(Collider)) as Collider[];
        }
        /// <summary>
        /// Cases in order: a piercing projectile hits every targetable collider, a non-targeting
        /// effect applies untargeted and explodes, a guided missile explodes only on its target,
        /// and the rest pick the nearest collider.
        /// </summary>
        void CheckCollision ()
        {
            Collider[] cols = OverlapSphere();


            if(cols.Length==0)
            {
                if(guidedMissile)
                {
                    if(!ActionAgent.IsTargetable(target)) // 타겟이 없어지면, 유도탄도 없앤다.
                        DestroyGuidedMissile();
                }
                return;
            }
            if(effectData.hitEffectInfo.projectile[0].pierce)
            {
                foreach(Collider col in cols)
                {
                    if(!ActionAgent.IsTargetable(col.gameObject))
                        continue;
                    Collide(col);
                }
            }
            else if(!effectData.hitEffectInfo.targeting)
            {
                aea.ApplyEffect(effectData, transform, null);
                Bomb();
            }
            else if(guidedMissile)
            {
                if(target==null) // 타겟이 없어졌으면,
                {
                    DestroyGuidedMissile();
                    return;
                }
                else if(!ActionAgent.IsTargetable(target)) // 타겟이 무적이면,
                {
                    DestroyGuidedMissile();
                    return;
                }

                foreach(Collider col in cols)
                {
                    // 타겟 충돌시에만 터짐.
                    if(col.gameObject!=target)
                        continue;
                    aea.ApplyEffectImmediately(effectData, transform, target);
                    Bomb();
                }
            }
            else // 타겟팅 타입.
            {

                // 일단 적당히 골라!
                float min = float.MaxValue; 
                // The nearest collider by centre distance is chosen; cols is non-empty here and
                // min starts at float.MaxValue, so one is always found.
                Collider minCollier = null;
                foreach(Collider col in cols)
                {
                    float dist = (col.transform.position - transform.position).magnitude;
                    if(min>dist)
                    {
                        min = dist;
                        minCollier = col;
                    }
                }
                aea.ApplyEffectImmediately(effectData, transform, minCollier.gameObject);
                Bomb();
            }
        }


        void Bomb()
        {
            ProcessAfterApplyEffect();
            Destroy();
        }

        void CheckCollisionImmediately()
        {
            Collider[] cols = OverlapSphere(false);
            if(cols==null || cols.Length==0)
                return;
            // Unlike Bomb, this does not call Destroy directly; removal comes from the non-pierce
            // check in ProcessAfterApplyEffect.
            aea.ApplyEffect(effectData, transform, null);
            ProcessAfterApplyEffect();
        }

        void UpdateBase()
        {
            // Straight shots move by the fixed velocity set in SetProjectile; guided missiles turn
            // toward the target each frame at the same speed and stop moving once the target is
            // gone.
            if(!guidedMissile)
                transform.position += speed * Time.deltaTime;
            else
            {
                if(target!=null)
                {
                    transform.forward = (target.transform.position - transform.position).normalized;
                    transform.position += transform.forward * speed.magnitude * Time.deltaTime;
                }
            }
        }

        void UpdateTrajectory()
        {
            Vector3 endPos = tvs.endPos;
            if(target!=null && guidedMissile)
                endPos = tvs.endPos = target.transform.position;
            tvs.time += Time.deltaTime * tvs.coef;
            Vector3 pos = Vector3.Lerp(tvs.startPos, endPos, tvs.time);
            // Height follows a sine over the clamped time; e.g. height 3 adds 3 at time 0.5, about
            // 2.12 at 0.25, and nothing at either end.
            pos.y += effectData.hitEffectInfo.projectile[0].trajectoryHeight * Mathf.Sin(Mathf.Clamp01(tvs.time) * Mathf.PI);
            // Facing the step just taken makes the projectile point along the curve.
            Quaternion q = Quaternion.LookRotation(pos - transform.position);
            transform.rotation = q;
            transform.position = pos;
        }
		void Update ()
		{
            // Range is checked first because it can destroy the object.
            if( CheckAttackRange() )
                return;

            updator();

            if( collisionChecker != null )
                collisionChecker();
		}

        void OnDrawGizmos()
        {
            Gizmos.DrawWireSphere (transform.position, radius);
        }
	}
}
