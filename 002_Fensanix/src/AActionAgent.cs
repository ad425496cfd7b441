/*
 * Abstract base for an actor that performs actions. It binds a Unity GameObject and a
 * MonoBehaviourEvents host, which Assign must set before anything uses them. Subclasses supply the
 * actor's state and rules through the abstract members. The base class routes component lookups to
 * CompGO, and coroutines and instance creation to the host. On a hit, Hit checks IsActable,
 * resolves the action data, gathers the effect table entries whose timing matches the hit, passes
 * each to the IActionController from GetAC, and then runs the OnHit hook.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Fensanix.Action
{

    /// アクションを実行する主体
	public abstract class AActionAgent : IEffectOccurence, IMBEventsContainer
	{
        public UnityEngine.GameObject gameObject;
        /// <summary>
        /// Optional object for component lookups. When it is null, CompGO falls back to gameObject.
        /// </summary>
        public UnityEngine.GameObject compGO;
        /// <summary>
        /// Set only by Assign. AddInstance and StartCoroutine call through it, so they fail with a
        /// null reference if Assign has not run.
        /// </summary>
        protected MonoBehaviourEvents mbes;

        /// 向いている方向をアクションの度に直す必要があるかのフラグ
        public abstract bool RotateImmediately{ get; }

        public abstract IActionController GetAC();

        public abstract bool IsActable();

        public abstract bool IsTargetable();

        public abstract LayerMask ActionTargetLayerMask{ get; }

        public abstract IAnimation animation{ get; }

        public abstract IActionMotor Motor{ get; }

        public abstract IStat _Stat{ get; }

        public abstract ANewGDR.AData TableData{ get; }

        public abstract ANewGDR.AData PlayingData{ get; }

        public abstract int LV{ get; }

        public abstract float LastDamage{ get; }

        public abstract bool PC{ get; set; }

        public abstract GameObject Target{ get; set; }

        public abstract bool HitRotation{ get; set; }

        public abstract bool Invincible{ get; set; }

        public abstract bool Paralysis{ get; set; }

        public abstract bool IsAttackable(int _layer);

        public abstract bool IsIron();

        public abstract float GetSightRange();



        public abstract BaseEffectInstance SetAbilities(IEffectData _ed);

        public abstract void ReleaseAbilities(BaseEffectInstance _bi);

        public abstract void ReleaseAbilities(int _effID);

        public abstract void Knockback(GameObject _target, IEffectData _ed);

        public abstract ANewGDR.AData GetActionData(IHitEffectInfo _hei);

        public abstract bool Go(Vector3 _dest);


        public event Util.BaseDelegateParams eventOnResetGameObject;
        /// <summary>
        /// Runs the subclass hook first and then the subscribers with the new object. It does not
        /// change gameObject itself; that is left to Assign or to the handlers.
        /// </summary>
        public void ResetGameObject(GameObject _new)
        {
            OnResetGameObject();
            if (eventOnResetGameObject != null) eventOnResetGameObject(_new);
        }

        protected virtual void OnResetGameObject() { }


        /// <summary>
        /// These always read from gameObject, even when compGO is set. The generic GetComponent
        /// methods below use CompGO instead.
        /// </summary>
        public Transform    transform  { get { return gameObject.transform;} }
        public Collider     collider   { get { return gameObject.collider;} }
        public Rigidbody    rigidbody  { get { return gameObject.rigidbody;} }

        public MonoBehaviourEvents  MBEvents { get { return mbes;} }


        public void    Assign(MonoBehaviourEvents _mbes, GameObject _go)
        {
            mbes = _mbes;
            gameObject = _go;
        }

        public T    AddInstance<T>(params object [] _initParams) where T : InstanceArchive.IInstace, new()
        {
            return mbes.AddInstance<T>(_initParams);
        }

        public T GetComponent<T>() where T : Component { return CompGO.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return CompGO.GetComponentInChildren<T>(); }
        public T[] GetComponents<T>() where T : Component { return CompGO.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return CompGO.GetComponentsInChildren<T>(); }

        public GameObject CompGO { get { return (compGO == null) ? gameObject : compGO; } }

        public void StartCoroutine(IEnumerator _e)
        {
            mbes.StartCoroutine(_e);
        }



        /// <summary>
        /// Turns _dest to face the target in full 3D, including pitch. For example, from (0,0,0)
        /// toward (3,0,4) the distance is 5 and forward becomes (0.6,0,0.8). A target 0.1 units
        /// away or closer leaves the rotation unchanged, which avoids normalizing a near-zero
        /// vector.
        /// </summary>
        public static void    Rotate(Transform _dest, Vector3 _targetPos)
        {
            Vector3 dv = _targetPos - _dest.position;
            if(dv.magnitude > 0.1f) {
                _dest.forward = dv.normalized;
            }
        }

        /// <summary>
        /// The base scale is 1. Subclasses may override it to scale damage effects.
        /// </summary>
        public virtual float    GetDamageEffectScale()
        {
            return 1;
        }

        public enum     PlayActionError
        {
            None,

NotAvailable_Dead,

            NotAvailable_NoCollider,
            NotAvailable_MotorDisabled,
            NotAvailable_Paralysis,
            NotAvailable_Damaging,
            NotAvailable_Knockdown,
            NotAvailable_ActionAlready,
            NotAvailable_ActionWaiting,

            Cooling,

            NoEventAction,
            CancelByUsableRangeLogic,
        }

        /// <summary>
        /// Plain storage that this class never writes. Callers record the reason an action could
        /// not be played.
        /// </summary>
        public PlayActionError  LastError { get; set; }


        public enum NotifyEventID
        {
            Damaged,
            Hit,
        }

        public event Util.BaseDelegateParams  eventOnDamaged;
        public event Util.BaseDelegateParams  eventOnHit;

        void    CallEventFunc(Util.BaseDelegateParams _eft, params object [] _param)
        {
            if(_eft != null) _eft(_param);
        }

        /// <summary>
        /// Passes the whole parameter array to the matching event, or does nothing if it has no
        /// subscribers. Ids without a case are ignored.
        /// </summary>
        public void NotifyEvent(NotifyEventID _event, params object [] _param)
        {
            switch(_event)
            {
                case NotifyEventID.Damaged: CallEventFunc(eventOnDamaged, _param); break;
                case NotifyEventID.Hit: CallEventFunc(eventOnHit, _param); break;
            }
        }



        public void    SetEffect(ANewGDR.AData _skillData, GameObject _opposite, int _effectID)
        {
            GetAC().SetEffect(_skillData, _opposite, _effectID);
        }

        public void SetEffect(ANewGDR.AData _skillData, GameObject _opposite, ANewGDR.AData _effectData)
        {
            GetAC().SetEffect(_skillData, _opposite, _effectData);
        }

        public void    SetEffect(IEffectData _ed, GameObject _opposite)
        {
            GetAC().SetEffect(_ed, _opposite);
        }



        protected virtual void    OnHit(ANewGDR.AData _std, IHitEffectInfo _hei)
        {
        }

        /// <summary>
        /// Nothing happens when the agent is not actable. Effects are applied before OnHit runs, so
        /// the hook sees the post-effect state.
        /// </summary>
        public void    Hit(IHitEffectInfo _hei)
        {
            if( ! IsActable() )return;

            ANewGDR.AData std = GetActionData(_hei);

            SetEffect(std, _hei);

            OnHit(std, _hei);
        }

        /// <summary>
        /// Effect slots are numbered from 1 up to the table count, inclusive. An id of 0 marks an
        /// empty slot. For example, slots with ids {5,0,7} and timings {1,-,2}, queried at timing
        /// 1, yield only effect 5. An id that resolves to no data fails the condition check.
        /// </summary>
        System.Collections.ArrayList    GetSkillEffectDatas(ANewGDR.AData _std, int _timing)
        {
            System.Collections.ArrayList    effDatas = new System.Collections.ArrayList();

            for(int i=1; i<=AActionSemantics.Inst.GetNumEffectTableDatas(); i++)
            {
                int    id = AActionSemantics.Inst.GetEffectTableDataID(_std, i);

                if(id == 0) continue;
                
                if(AActionSemantics.Inst.GetEffectTiming(_std, i) == _timing)
                {
                    ANewGDR.AData    ed = AActionSemantics.Inst.GetEffectTableData(id);

                    Util.CheckCondition(ed != null, "Invalid effect ID. ID: " + id);
            
                    effDatas.Add(ed);
                }
            }

            return effDatas;
        }

        void    SetEffect(ANewGDR.AData _std, IHitEffectInfo _hei)
        {
            foreach(ANewGDR.AData ed in GetSkillEffectDatas(_std, _hei.GetTiming()))
            {
                // Each effect is built from this agent, the action data, the table entry and the
                // hit info, and is set with no opposite object.
                GetAC().SetEffect(AActionSemantics.Inst.CreateEffectData(this, _std, ed, _hei), null);
            }
        }

        /// <summary>
        /// Checks components on gameObject in a fixed order: legacy Animation, then ATimelineAnim,
        /// then Animator. If none is found it returns a DummyAnimation, so callers never receive
        /// null.
        /// </summary>
        protected IAnimation  GetAnimation()
        {
            Animation    a = gameObject.GetComponent<Animation>();
            if(a != null) return new LegacyAnimation(a);

            ATimelineAnim    ta = gameObject.GetComponent<ATimelineAnim>();
            if(ta != null) return ta;

            Animator    m = gameObject.GetComponent<Animator>();
            if(m != null) return new MecanimAnimation(m);

            return new DummyAnimation();
        }
		
	}
}
