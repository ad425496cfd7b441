/*
 * A single shared instance, created once by Create (which also sets physics gravity), turns effect
 * data into world effects. _CreateEffect rolls the effect's probability, then either spawns a
 * custom effect prefab, applies a nonprojectile effect at once around its occurrence target, or
 * launches one projectile or a fan of them, each given this manager. Area application gathers
 * colliders with an overlap sphere and narrows them to a rectangle, half-rectangle, circle or
 * half-circle. ApplyToTarget then filters by side, sets abilities, hit visuals and knockback, and
 * records each hit in the exclusion list. Static helpers expose the rectangle geometry, offsets
 * and gizmo drawing.
 */
using System.Collections;
using UnityEngine;

namespace Fensanix.Action
{
    public class ActionEffectManager : IActionEffectApplier
    {
        /// <summary>
        /// Set only by Create, so Instance is null until Create has run.
        /// </summary>
        private static ActionEffectManager instAEM = null;

        public static ActionEffectManager Instance {
            get { return instAEM; }
        }

        /// <summary>
        /// Raised once per affected target after its hit visual and knockback, with the effect, the
        /// target and the spawned hit object, which may be null.
        /// </summary>
        public static event Util.BaseDelegateParams eventOnSetTargetEffect;
        /// <summary>
        /// Raised after every ApplyEffect call, whether or not anything was hit.
        /// </summary>
        public event Util.BaseDelegateParams    eventOnApplyEffect;

        public bool CreateEffect(IEffectData _effectData)
        {
            return CreateEffect(_effectData, null);
        }

        public bool CreateEffect(IEffectData _effectData, ArrayList _exclusion)
        {
            return _CreateEffect(_effectData, _exclusion);
        }

        /// <summary>
        /// The scale is fixed at 1 here and passed both to the area routines and to the event.
        /// Rectangle and Semirectangle take the rectangle path, and every other area type,
        /// including Semicircle, goes through the circle path.
        /// </summary>
        public void ApplyEffect(IEffectData _eff, Transform _effectTransform, ArrayList _exclusion)
        {
            float scale = 1.0f;
            EffectAreaType areaType = _eff.GetAreaType();
            if ( areaType == EffectAreaType.Rectangle
              || areaType == EffectAreaType.Semirectangle )
            {
                ApplyEffectRectangle(_eff, _effectTransform,
                                     scale, _exclusion);
            }
            else
            {
                ApplyEffectCircle(_eff, _effectTransform,
                                  scale, _exclusion);
            }
            
            if (eventOnApplyEffect != null) {
                eventOnApplyEffect(new object[]{_eff, _effectTransform, scale});
            }
        }

        public void ApplyEffectImmediately(IEffectData _effectData,
                                           Transform _effectTransform,
                                           GameObject _target)
        {
            System.Collections.ArrayList candidate = new System.Collections.ArrayList();
            candidate.Add(_target);

            // The target is wrapped in a one-element list so the list overload can handle both
            // forms.
            ApplyEffectImmediately(_effectData, _effectTransform, candidate);
        }

        public void ApplyEffectImmediately(IEffectData _effectData,
                                           Transform _effectTransform,
                                           System.Collections.ArrayList _candidate)
        {
            // No area test is made and no exclusion list is passed, so targets hit here are not
            // recorded for later calls.
            ApplyToTarget(_effectData,
                          _candidate,
                          _effectTransform,
                          null);
        }

        /// <summary>
        /// A probability of 1 or more always fires. Otherwise the effect fires when the random draw
        /// does not exceed it: 0.3 fires on a draw of 0.25 but not on 0.4. A custom prefab takes
        /// precedence over the projectile setting. False comes only from a failed roll or from
        /// CreateProjectile.
        /// </summary>
        private bool _CreateEffect(IEffectData _data, ArrayList _exclusion)
        {
            /* 確率に基づき発動 */
            float prob = _data.GetEffectProb();
            if (prob < 1f)
            {
                if (prob < UnityEngine.Random.Range(0f, 1f))
                {
                    return false;
                }
            }

            if (_data.GetCustomEffectPrefab() != null)
            {
                CreateCustomEffect(_data);
                return true;
            }

            /* 非飛翔体はその場 */
            if ( ! _data.IsProjectile())
            {
                SetNonprojectile(_data.OccurTarget.transform, _data, _exclusion);
                return true;
            }

            return CreateProjectile(_data);
        }

        public static Plane[] CalcRectangle(Transform _pivot,
                                            float _width, float _height,
                                            bool _semi)
        {
            return CalcRectangle(_pivot.position, _pivot.forward, _pivot.right,
                                 _width, _height,
                                 _semi);
        }

        /// <summary>
        /// _width and _height are half-extents. For example, with position at the origin, forward
        /// +z, width 2 and height 3, the area is x in [-2,2] and z in [-3,3], or z in [0,3] when
        /// _semi is set. Each plane normal points inward, so a point inside is on the positive side
        /// of all four. No plane limits the axis perpendicular to forward and right.
        /// </summary>
        public static Plane[] CalcRectangle(Vector3 _position, Vector3 _forward, Vector3 _right,
                                            float _width, float _height,
                                            bool _semi)
        {
            Vector3 effectPos = _position;

            Vector3 top = effectPos + _forward * _height;
            Vector3 bottom;
            if (_semi) {
                bottom = effectPos;
            }
            else {
                bottom = effectPos - _forward * _height;
            }
            Vector3 right = effectPos + _right  * _width;
            Vector3 left  = effectPos - _right  * _width;
            
            Plane pTop    = new Plane(-_forward, top);
            Plane pBottom = new Plane(_forward, bottom);
            Plane pRight  = new Plane(-_right, right);
            Plane pLeft   = new Plane(_right, left);

            return new Plane[]{pTop, pBottom, pRight, pLeft};
        }

        /// <summary>
        /// A point passes a plane when it is on the inner side, or when moving it radius along the
        /// inward normal brings it there. So a collider centre 0.5 beyond the top edge with radius
        /// 1 still counts as inside.
        /// </summary>
        public static bool InsideRectangle(Plane[] rectangle, Vector3 pos, float radius)
        {
            foreach (Plane p in rectangle)
            {
                if (p.GetSide(pos))
                {
                    continue;
                }

                Vector3 r = pos + p.normal * radius;

                if ( ! p.GetSide(r))
                {
                    return false;
                }
            }

            return true;
        }

        private static GameObject InstantiateVisualEffect(Transform t, GameObject prefab)
        {
            return InstantiateVisualEffect(t, prefab, new Vector3(0, 0, 0), 1f);
        }
        
        /// <summary>
        /// The object is spawned at t's position plus offset, with t's rotation. A scale other than
        /// 1 multiplies the start speed, start size, gravity modifier and local scale of every
        /// child particle system.
        /// </summary>
        private static GameObject InstantiateVisualEffect(Transform t, GameObject prefab,
                                                          Vector3 offset,
                                                          float scale)
        {
            GameObject ret = Object.Instantiate(prefab,
                                                t.position + offset,
                                                t.rotation)
                as GameObject;

            if (scale != 1f)
            {
                foreach (ParticleSystem p in ret.GetComponentsInChildren<ParticleSystem>())
                {
                    p.startSpeed *= scale;
                    p.startSize *= scale;
                    p.gravityModifier *= scale;
                    p.transform.localScale *= scale;
                }
            }
            return ret;
        }
        
        private void SetNonprojectile(Transform _efffectTransform, IEffectData _data, ArrayList _exclusion)
        {
            ApplyEffect(_data, _efffectTransform, _exclusion);
        }

        /// <summary>
        /// For a targeting effect, the result collapses to one collider: the agent's target if it
        /// is inside the sphere, otherwise the hit collider nearest to that target. The result is
        /// empty when the agent has no target or nothing was hit. Non-targeting effects get every
        /// hit on the identifier's layers.
        /// </summary>
        private Collider[] OverlapSphere(IEffectData _eff, Vector3 _pos, float _radius)
        {
            Collider[] colls = Physics.OverlapSphere(_pos, _radius,
                                                     (int)Identifier.Instance.GetAllLayerMask());

            if (_eff.IsTargeting())
            {
                AActionAgent agent = _eff.GetOwner().
                    GetComponent<ActionAgentContainer>().Agent;
                Util.CheckCondition(agent != null);

                if (agent.Target != null)
                {
                    foreach (Collider c in colls)
                    {
                        if (c.gameObject == agent.Target)
                        {
                            return new Collider[]{agent.Target.GetComponent<Collider>()};
                        }
                    }
                    
                    float min       = float.MaxValue;
                    Collider target = null;
                    foreach (Collider c in colls)
                    {
                        float val = (agent.Target.transform.position - c.transform.position).magnitude;
                        if (val < min)
                        {
                            min    = val;
                            target = c;
                        }
                    }
                    
                    if (target != null)
                    {
                        return new Collider[]{target};
                    }
                }

                return new Collider[0];
            }

            return colls;
        }

        /// <summary>
        /// The pivot is pushed forward by its collider's world-bounds z half-extent, so areas start
        /// near the front face. Without a collider the plain position is used.
        /// </summary>
        public static Vector3 GetForwardPos(Transform _pivot)
        {
            Vector3 result = _pivot.position;
            if (_pivot.collider != null)
            {
                result += _pivot.forward * _pivot.collider.bounds.extents.z;
            }
            return result;
        }
        
        public static ArrayList GetInsideRectangle(Collider[] _targets,
                                                   Transform _pivot,
                                                   float _width, float _height,
                                                   bool _semi,
                                                   ArrayList _exclusion)
        {
            return GetInsideRectangle(_targets,
                                      GetForwardPos(_pivot), _pivot.forward, _pivot.right,
                                      _width, _height,
                                      _semi,
                                      _exclusion);
        }

        /// <summary>
        /// Draws a box of 2*width by the given cube height by 2*height, centred on the pivot in the
        /// pivot's local space. By default it is 10 units tall and white.
        /// </summary>
        public static void DrawWireCubeWithRectArgs(float _width, float _height,
                                                    Transform _pivot)
        {
            DrawWireCubeWithRectArgs(_width, _height, _pivot, 10f, Color.white);
        }

        public static void DrawWireCubeWithRectArgs(float _width, float _height,
                                                    Transform _pivot,
                                                    float _cubeHeight,
                                                    Color _color)
        {
            Gizmos.color  = _color;
            Gizmos.matrix = _pivot.localToWorldMatrix;
            Gizmos.DrawWireCube(Vector3.zero,
                                new Vector3(_width * 2f,
                                            _cubeHeight,
                                            _height * 2f));
        }
        
        /// <summary>
        /// Each collider is tested by its bounds centre, with its x extent as the radius. Excluded
        /// objects are skipped here but are not added to the exclusion list.
        /// </summary>
        public static ArrayList GetInsideRectangle(Collider[] _targets,
                                                   Vector3 _pos, Vector3 _forward, Vector3 _right,
                                                   float _width, float _height,
                                                   bool _semi,
                                                   ArrayList _exclusion)
        {
            ArrayList ret = new ArrayList();

            Plane[] rect = CalcRectangle(_pos, _forward, _right,
                                         _width, _height, _semi);
            foreach (Collider hit in _targets)
            {
                if (InsideRectangle(rect,
                                    hit.bounds.center,
                                    hit.bounds.extents.x))
                {
                    if (_exclusion != null)
                    {
                        if (_exclusion.Contains(hit.gameObject))
                        {
                            continue;
                        }
                    }
                    ret.Add(hit.gameObject);
                }
            }

            return ret;
        }
        
        public static ArrayList GetInsideRectangle(LayerMask _layerMask,
                                                   Transform _pivot,
                                                   float _width, float _height,
                                                   bool _semi,
                                                   ArrayList _exclusion)
        {
            return GetInsideRectangle(_layerMask,
                                      GetForwardPos(_pivot), _pivot.forward, _pivot.right,
                                      _width, _height,
                                      _semi,
                                      _exclusion);
        }
        
        public static ArrayList GetInsideRectangle(LayerMask _layerMask,
                                                   Vector3 _pos, Vector3 _forward, Vector3 _right,
                                                       float _width, float _height,
                                                       bool _semi,
                                                   ArrayList _exclusion)
        {
            // The sphere radius is the rectangle's half-diagonal: width 3 and height 4 give 5,
            // which reaches every corner of the full rectangle around _pos.
            float range = Mathf.Sqrt(_width * _width + _height * _height);
            Collider[] hits = Physics.OverlapSphere(_pos, range, (int)_layerMask);
            if (hits.Length == 0)
            {
                return new ArrayList();
            }

            return GetInsideRectangle(hits, _pos, _forward, _right,
                                      _width, _height,
                                      _semi,
                                      _exclusion);
        }

        /// <summary>
        /// The sphere radius is 1.5 times the larger dimension. For example, width 2 and height 4
        /// give 6 at scale 1, beyond the half-diagonal of about 4.47. A targeting effect may
        /// already have narrowed the hits to one collider before the rectangle test.
        /// </summary>
        private void ApplyEffectRectangle(IEffectData _eff,
                                          Transform _effectTransform,
                                          float _scale,
                                          ArrayList _exclusion)
        {
            float width     = _eff.GetAreaRange1();
            float height    = _eff.GetAreaRange2();

            float range     = (width > height) ? width : height;

            Collider[] hits = OverlapSphere(_eff, GetForwardPos(_effectTransform), range * _scale * 1.5f);

            if (hits.Length == 0)
            {
                return;
            }
            
            bool semi = false;
            if (_eff.GetAreaType() == EffectAreaType.Semirectangle)
            {
                semi = true;
            }

            ArrayList target = GetInsideRectangle(hits,
                                                  _effectTransform,
                                                  width * _scale, height * _scale,
                                                  semi,
                                                  _exclusion);
            if (target.Count == 0)
            {
                return;
            }

            ApplyToTarget(_eff, target, _effectTransform, _exclusion);

            return;
        }
        
        /// <summary>
        /// AreaRange1 is the radius. Semicircle hands off to its own filter, and every other
        /// non-rectangle type takes each non-excluded collider in the sphere.
        /// </summary>
        private void ApplyEffectCircle(IEffectData _eff,
                                       Transform _effectTransform,
                                       float _scale,
                                       ArrayList _exclusion)
        {
            float range     = _eff.GetAreaRange1();

            Collider[] colls = OverlapSphere(_eff, GetForwardPos(_effectTransform), range * _scale);
            if (colls.Length == 0)
            {
                return;
            }

            if (_eff.GetAreaType() == EffectAreaType.Semicircle)
            {
                ApplyEffectSemicircle(_eff, colls, _effectTransform, _exclusion);
                return;
            }

            ArrayList target  = new ArrayList();
            
            foreach (Collider c in colls)
            {
                if (_exclusion != null)
                {
                    if (_exclusion.Contains(c.gameObject))
                    {
                        continue;
                    }
                }

                target.Add(c.gameObject);
            }

            if (target.Count == 0)
            {
                return;
            }

            ApplyToTarget(_eff, target, _effectTransform, _exclusion);
        }

        /// <summary>
        /// The sphere is centred at the forward position, but the cutting plane passes through the
        /// effect transform itself. Colliders are judged by their transform position, and only
        /// those in front of the plane are kept.
        /// </summary>
        private void ApplyEffectSemicircle(IEffectData _eff,
                                           Collider[] _colls,
                                           Transform _effectTransform,
                                           ArrayList _exclusion)
        {
            ArrayList target  = new ArrayList();
            
            Plane plane = new Plane(_effectTransform.forward, _effectTransform.position);
            foreach (Collider c in _colls)
            {
                if (_exclusion != null)
                {
                    if (_exclusion.Contains(c.gameObject))
                    {
                        continue;
                    }
                }
                if (plane.GetSide(c.transform.position))
                {
                    target.Add(c.gameObject);
                }
            }

            if (target.Count == 0)
            {
                return;
            }

            ApplyToTarget(_eff, target, _effectTransform, _exclusion);
        }
        
        /// <summary>
        /// The offset is the height offset plus a horizontal push from the target toward the owner
        /// by the target's z extent. The direction is normalised before y is zeroed, so that push
        /// shrinks when the two differ in height.
        /// </summary>
        public static Vector3 GetColliderOffset(GameObject _owner, GameObject _target)
        {
            Vector3 ret1 = GetHeightOffset(_owner, _target);
            Vector3 ret2 = (_owner.transform.position - _target.transform.position).normalized *
                _target.collider.bounds.extents.z;
            ret2.y = 0;

            return ret1 + ret2;
        }

        /// <summary>
        /// The offset is 67% of the shorter of the two collider heights, or of the target's height
        /// when the owner has no collider. For example, a target 3 tall with an owner 2 tall gives
        /// 1.34. The target must have a collider.
        /// </summary>
        public static Vector3 GetHeightOffset(GameObject _owner, GameObject _target)
        {
            Util.CheckCondition(_target.collider != null);
            float height = _target.collider.bounds.size.y;
            if (_owner.collider == null || _owner.collider.bounds.size.y > height)
            {
                return new Vector3(0f, height * 0.67f, 0f);
            }
            return new Vector3(0f, _owner.collider.bounds.size.y * 0.67f, 0f);
        }

        private static Vector3 GetHeightOffset(IEffectData _eff, GameObject _target)
        {
            // A Ground hit position places the hit effect at the target's base.
            if (_eff.HasHitEffectInfo() && _eff.GetHitEffectPos() == HitEffectPos.Ground)
            {
                return new Vector3(0f, 0f, 0f);
            }
            return GetHeightOffset(_eff.GetOwner(), _target);
        }

        /// <summary>
        /// Agents use their own scale, and any other object uses 1.
        /// </summary>
        private static float GetDamageEffectScale(GameObject _target)
        {
            AActionAgent agent = ActionAgentContainer.Get(_target);
            if (agent == null)
            {
                return 1f;
            }
            return agent.GetDamageEffectScale();
        }

        private static GameObject SetHitEffect(IEffectData _eff, GameObject _target)
        {
            GameObject effect = null;

            GameObject prefab = _eff.GetHitEffectPrefab(_target);
            if (prefab != null)
            {
                Vector3 offset = GetHeightOffset(_eff, _target);
                float   scale = GetDamageEffectScale(_target);
                effect  = InstantiateVisualEffect(_target.transform,
                                                  prefab,
                                                  offset,
                                                  scale);
                // Parenting makes the visual follow the target as it moves.
                if (_eff.ShallAttachHitEffect())
                {
                    effect.transform.parent = _target.transform;
                }
            }

            // エフェクトで何かしたいとき用。
            _eff.SetHitEffectExt(_target);

            return effect;
        }

        private static void SetKnockback(IEffectData _eff, GameObject _target)
        {
            _eff.GetOwner().GetComponent<ActionAgentContainer>().Agent.Knockback(_target, _eff);
        }

        /// <summary>
        /// The order is hit visual first, then knockback, then the static event.
        /// </summary>
        public static void SetTargetEffect(IEffectData _eff, GameObject _target)
        {
            GameObject hit = SetHitEffect(_eff, _target);
            SetKnockback(_eff, _target);

            if (eventOnSetTargetEffect != null) {
                eventOnSetTargetEffect(new object[]{_eff, _target, hit});
            }
        }

        /// <summary>
        /// The target must carry an ActionAgentContainer with an agent.
        /// </summary>
        private void SetAbilities(IEffectData _eff, GameObject _target)
        {
            AActionAgent agent = _target.GetComponent<ActionAgentContainer>().Agent;
            Util.CheckCondition(agent != null);
            agent.SetAbilities(_eff);
        }

        /// <summary>
        /// The effect position is recorded, then the effect filters the candidates. Each candidate
        /// is checked by target type; types not named in the switch pass through. A skip-hit test
        /// comes next, then abilities are applied before visuals. Every applied target joins
        /// _exclusion so later calls sharing it skip that target. The hit sound plays once per call
        /// when at least one target was applied.
        /// </summary>
        private bool ApplyToTarget(IEffectData            _eff,
                                   ArrayList              _targets,
                                   Transform              _effectTransform,
                                   ArrayList              _exclusion)
        {
            _eff.EffPos = _effectTransform.position;

            ArrayList target = _eff.GetValidTargets(_targets);
            int applied = 0;

            foreach (GameObject c in target)
            {
                // A continue inside this switch moves on to the next target, not out of the
                // switch.
                switch (_eff.GetEffectTarget())
                {
                    case EffectTargetType.Friend:
                        if (Identifier.Instance.IsFriend(_eff.GetOwner().layer, c.layer) == false)
                        {
                            continue;
                        }
                        break;
                    case EffectTargetType.Hostile:
                        if (Identifier.Instance.IsOpposition(_eff.GetOwner().layer, c.layer) == false)
                        {
                            continue;
                        }
                        break;
                    case EffectTargetType.Self:
                        if (_eff.GetOwner() != c)
                        {
                            continue;
                        }
                        break;
                }

                if (_eff.CheckSkipHit(c))
                {
                    continue;
                }

                SetAbilities(_eff, c);
                SetTargetEffect(_eff, c);

                if (_exclusion != null)
                {
                    _exclusion.Add(c);
                }
                applied++;
            }

            if (applied == 0)
            {
                return false;
            }

            _eff.PlayHitSound();

            return true;
        }

        /// <summary>
        /// The prefab is spawned at the occurrence target's position and rotation, and the effect
        /// data is handed to its ABaseCustomEffect.
        /// </summary>
        private void CreateCustomEffect(IEffectData _data)
        {
            Transform t = _data.OccurTarget.transform;
            Util.InstantiatePrefab(_data.GetCustomEffectPrefab(),
                                   t.position, t.rotation).
                                           GetComponent<ABaseCustomEffect>().Init(_data);
        }
        
        /// <summary>
        /// The shot starts from the projectile parent if one is set, otherwise from the owner. It
        /// is pitched toward the vertical centre of the owner's target by the angle between the
        /// flattened and the true direction. The angle is negated when the target is higher,
        /// because a positive turn about the right axis tilts forward downward. _degree then adds
        /// yaw about world up. A custom offset moves the start point and replaces the spawn
        /// rotation, while Init still receives the aimed direction.
        /// </summary>
        private bool InstantiateProjectile(IEffectData _data, float _degree)
        {
            GameObject owner = _data.GetOwner();
            Vector3 startPos = owner.transform.position;

            IHitEffectInfo info = _data.GetHitEffectInfo();
            if (info.GetProjectileParent() != null)
            {
                startPos = info.GetProjectileParent().position;
            }

            float degree = 0f;
            GameObject target = owner.GetComponent<ActionAgentContainer>().Agent.Target;
            if (target != null)
            {
                Vector3 targetPos = target.transform.position;

                Collider targetCollider = target.GetComponent<Collider>();
                if (targetCollider != null)
                {
                    targetPos.y += targetCollider.bounds.extents.y;
                }

                Vector3 startPos2 = startPos;
                
                Vector3 targetdir = (targetPos - startPos2).normalized;
                Vector3 groundTargetdir = targetdir;
                groundTargetdir.y = 0.0f;
                groundTargetdir.Normalize();

                degree = Vector3.Angle(groundTargetdir, targetdir);

                if (startPos2.y < targetPos.y)
                {
                    degree = -degree;
                }
            }

            Vector3 directionAdjust = Quaternion.AngleAxis(degree, owner.transform.right) *
                owner.transform.forward;

            Vector3 dir = Quaternion.Euler(0f, _degree, 0f) * directionAdjust;
            Quaternion instRotaion = Quaternion.LookRotation(dir);

            if (info.HasCustomOffset())
            {
                startPos += Quaternion.LookRotation(owner.transform.forward) *
                    info.GetCustomOffset();

                instRotaion = Quaternion.LookRotation(info.GetCustomOffsetDir());
            }

            return Util.InstantiatePrefab(info.GetProjectilePrefab(),
                                          startPos,
                                          instRotaion).
                                          GetComponent<AActionEffectProjectile>().Init(_data,
                                                                            dir,
                                                                            this);
        }

        /// <summary>
        /// After the delay, the spawn is abandoned if the owner is gone or the effect data reports
        /// it is no longer playing.
        /// </summary>
        private IEnumerator CoroutineInstantiateProjectile(float _delay,
                                                           float _degree,
                                                           IEffectData _data)
        {
            if (_delay > 0f)
            {
                yield return new WaitForSeconds(_delay);
            }

            if (_data.GetOwner() == null)
            {
                yield break;
            }

            if (_data.CheckPlayingData() == false)
            {
                yield break;
            }
            
            InstantiateProjectile(_data, _degree);
        }


        /// <summary>
        /// Shots are spread evenly across the arc. For example, 3 shots over 60 degrees start at
        /// -30 with a step of 30, giving -30, 0 and 30 at delays 0, interval and twice interval.
        /// The result is true before any delayed spawn happens. A count of 1 or less spawns a
        /// single shot at once with no yaw.
        /// </summary>
        private bool CreateProjectile(IEffectData _data)
        {
            IHitEffectInfo info = _data.GetHitEffectInfo();
            int projCount = info.GetProjectileCount();

            if (projCount > 1)
            {
                float degree = info.GetProjectileDegree();
                float startDegree = -(degree / 2f);
                float shiftDegree = degree / (projCount - 1);
                float interval    = info.GetProjectileInterval();

                for(int i = 0; i < projCount; ++i)
                {
                    _data.GetOwner().GetComponent<ActionAgentContainer>().Agent.MBEvents.StartCoroutine(
                        CoroutineInstantiateProjectile(i * interval,
                                                       startDegree + shiftDegree * i,
                                                       _data)
                        );
                }

                return true;
            }
            return InstantiateProjectile(_data, 0f);
        }

        /// <summary>
        /// Must be called only once, which CheckCondition verifies. It also sets Physics.gravity
        /// for the whole scene.
        /// </summary>
        internal static void Create(Vector3 _gravity)
        {
            Util.CheckCondition(instAEM == null);
            instAEM = new ActionEffectManager();

            Physics.gravity = _gravity;
        }
    }
}
