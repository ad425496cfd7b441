/*
 * Drives one agent's actions. It checks whether the agent may act, picks or substitutes skill
 * data, and can approach the target through a usable-range helper or a timed dash coroutine. It
 * then waits out any animation delay, starts the action animation and records its cooldown. The
 * helpers created in InitComps report back through events: animation end, damaged-animation end,
 * range reached or cancelled, and knock-down complete. HP loss from the agent's stat can interrupt
 * the current action with a knock-down or a damaged animation, and death cancels all activity.
 * Init must run before any other member, because every helper field starts null.
 */
using UnityEngine;
using System;
using System.Collections;
using Fensanix;
using Fensanix.Action;
using static Fensanix.ANewGDR;

namespace Fensanix.Action
{
    public abstract class AActionController : InstanceArchive.IInstace, Fensanix.Action.IActionController, IEffectOccurence
    {
        /// <summary>
        /// Owner of every helper; taken from the first Init parameter.
        /// </summary>
        protected AActionAgent agent = null;
        EffectOccurence     eo = null;
        ActionAnimProcessor animProc = null;
        protected IMovingAnimation ma = null;
        AI4UsableRange ur = null;
        DownAnimProcessor   downAnimProc = null;
        /// <summary>
        /// Pending delayed animation starts; while it holds any entry, IsAvailable reports
        /// ActionWaiting.
        /// </summary>
        TimeTrigger waitingInstances = null;
        CoolingInstances coolingInstances = null;
        IDefaultActionDatas defActionDatas = null;
        /// <summary>
        /// Skill data of the animation now playing, or null. When it is non-null, Clear, OnDie,
        /// SetDamagedAnim and KnockDown report it through eventOnCancelAction before dropping it.
        /// </summary>
        AData   playingData = null;
        /// <summary>
        /// Taken from the skill data when an action is requested and again when it plays.
        /// CheckSuperArmor reads it to skip hit rotation, and Clear resets it to false.
        /// </summary>
        bool    superArmor = false;
        /// <summary>
        /// One-shot callback from GoToUsableRange; when it is set, OnStartAction calls it instead
        /// of StartAction and then drops it.
        /// </summary>
        Util.BaseDelegateParams deleOnStartAction = null;
        /// <summary>
        /// True only while the dash coroutine of Play(AData, Vector3) runs; during that time
        /// Movable refuses new actions.
        /// </summary>
        bool    goAction = false;
        Coroutine goActionCoroutine = null;

        /// <summary>
        /// Supplies the default skill data used when Play gets no data; fetched once at the end of
        /// Init.
        /// </summary>
        protected abstract IDefaultActionDatas GetDefaultActionDatas();

        /// <summary>
        /// True while animProc tracks an action clip or a damaged clip.
        /// </summary>
        public bool ActionActive { get { return animProc.Active; } }
        public bool Disabled { get; set; }

        public bool    GoAction { get { return goAction; }}
        public ActionAnimProcessor  _ActionAnimProcessor { get { return animProc; } }
        public IMovingAnimation _MovingAnimation { get { return ma; } }
        public bool     DownState { get { return downAnimProc.Active; } }
        public void     InitDownState() { downAnimProc.Stop(); }
        public DownAnimProcessor    _DownAnimProcessor { get { return downAnimProc; } }
        public AData    PlayingData { get { return playingData; } }
        public bool     SuperArmor { get { return superArmor; } }

        public event Util.BaseDelegateParams eventOnStartAction = null;
        public event Util.BaseDelegateParams eventOnEndAction = null;
        public event Util.BaseDelegateParams eventOnCancelAction = null;
        public event Util.BaseDelegateParams eventOnStartKnockDown = null;
        public event Util.BaseDelegateParams eventOnEndKnockDown = null;
        public event Util.BaseDelegateParams eventOnStartDamaged = null;
        public event Util.BaseDelegateParams eventOnEndDamaged = null;

        protected virtual void OnInit(object[] _params)
        {
        }

        public void SetCooling(float _amount)
        {
            coolingInstances.SetCooling(_amount);
        }

        public void CorrectCoolTimeMax(float _delta)
        {
            coolingInstances.CorrectCoolTimeMax(_delta);
        }

        /// <summary>
        /// Converts the skill's base cooltime through coolingInstances without starting a cooldown.
        /// </summary>
        public float CalcCoolTimeMax(AData _data)
        {
            return coolingInstances.CalcCoolTimeMax(AActionSemantics.Inst.GetSkillCooltime(_data));
        }

        public void SetDefaultMovingAnimation()
        {
            ma = agent.AddInstance<MovingAnimation>(agent);
        }

        public void SetMovingAnimation(IMovingAnimation _ma)
        {
            ma = _ma;
        }

        public float GetAnimProgress()
        {
            return animProc.GetAnimProgress();
        }

        public void EnableMovingAnimation(bool _enable)
        {
            ma.SetActive(_enable);
        }

        public bool IsDamaged()
        {
            return animProc.IsDamaged();
        }

        /// <summary>
        /// Expects _params[0] to be the AActionAgent. Agent and stat events are subscribed and
        /// helpers created before the subclass hook runs, and defActionDatas is fetched last, so it
        /// is still null inside OnInit.
        /// </summary>
        public void Init(object[] _params)
        {
            agent = _params[0] as AActionAgent;
            agent.eventOnResetGameObject += OnResetGameObject;
            agent._Stat.eventOnChangeHP += OnChangeHP;
            agent._Stat.eventOnDie += OnDie;
            agent._Stat.eventOnUpdateParam += OnUpdateStatParam;

            InitComps();
            Disabled = false;
            
            OnInit(_params);   // Custom Initialize

            // default auto instances
            defActionDatas = GetDefaultActionDatas();
        }

        void OnResetGameObject(object[] _params)
        {
            Stop();
        }

        /// <summary>
        /// Each helper is registered on the agent with the agent as its init argument. Its events
        /// are wired here so that action end, damage end, range reached or cancelled, and
        /// knock-down complete all flow back into this controller.
        /// </summary>
        void InitComps()
        {
            animProc = agent.AddInstance<ActionAnimProcessor>(agent);
            animProc.eventOnEndAction += OnEndAction;
            animProc.eventOnEndDamaged += OnEndDamaged;
            ur = agent.AddInstance<AI4UsableRange>(agent);
            ur.eventOnAction += OnStartAction;
            ur.eventOnCancelAIUpdate += OnCancelAction;
            downAnimProc = agent.AddInstance<DownAnimProcessor>(agent);
            downAnimProc.eventOnComplete += OnCompleteKnockDown;
            waitingInstances = agent.AddInstance<TimeTrigger>(agent);
            coolingInstances = agent.AddInstance<CoolingInstances>(agent);
            eo = agent.AddInstance<EffectOccurence>(agent);
        }

        /// <summary>
        /// Checks run in a fixed order and the first failing one sets agent.LastError; an agent
        /// that is both paralysed and knocked down reports Paralysis. Reading this property writes
        /// LastError on every refusal.
        /// </summary>
        public bool Movable
        {
            get
            {
                if ( goAction )
                {
                    agent.LastError = AActionAgent.PlayActionError.NotAvailable_ActionAlready;
                    return false;
                }

                if (!agent.IsActable())
                {
                    agent.LastError = AActionAgent.PlayActionError.NotAvailable_Dead;
                    return false;
                }

                if (agent.Motor.IsDisabled())
                {
                    agent.LastError = AActionAgent.PlayActionError.NotAvailable_MotorDisabled;
                    return false;
                }

                if (agent.Paralysis)
                {
                    agent.LastError = AActionAgent.PlayActionError.NotAvailable_Paralysis;
                    return false;
                }

                if (animProc.IsDamaged() == true)
                {
                    agent.LastError = AActionAgent.PlayActionError.NotAvailable_Damaging;
                    return false;
                }

                if (DownState == true)
                {
                    agent.LastError = AActionAgent.PlayActionError.NotAvailable_Knockdown;
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Adds two checks to Movable: queued delayed starts and an active action or damaged clip
        /// both refuse a new action.
        /// </summary>
        public bool IsAvailable()
        {
            if ( !Movable )
                return false;

            // waiting...
            if (waitingInstances.Count > 0)
            {
                agent.LastError = AActionAgent.PlayActionError.NotAvailable_ActionWaiting;
                return false;
            }

            // playing animation
            if (animProc.Active == true)
            {
                agent.LastError = AActionAgent.PlayActionError.NotAvailable_ActionAlready;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the remaining cooldown stored under the skill's cooling ID, so skills with the
        /// same ID read the same entry.
        /// </summary>
        public float GetCurCoolTime(AData _std)
        {
            return coolingInstances.GetCoolTime(AActionSemantics.Inst.GetSkillCooltimeID(_std));
        }

        /// <summary>
        /// A cooling ID of 0 means the skill has no cooldown slot, so nothing is reset and false is
        /// returned.
        /// </summary>
        public bool ResetCoolTime(AData _skillData, float _cooltime)
        {
            int coolingID = AActionSemantics.Inst.GetSkillCooltimeID(_skillData);
            if ( coolingID == 0 )
                return false;

            return coolingInstances.Reset(coolingID, _cooltime);
        }

        /// <summary>
        /// Reports usable when the skill has no cooling ID, or when its remaining cooldown is 0 or
        /// less.
        /// </summary>
        public bool CheckCoolTime(AData _skillData)
        {
            int coolingID = AActionSemantics.Inst.GetSkillCooltimeID(_skillData);
            if (coolingID == 0)
                return true;

            if (coolingInstances.GetCoolTime(coolingID) > 0)
            {
                return false;
            }

            return true;
        }

        protected virtual void OnTryDefaultAction()
        {
        }

        /// <summary>
        /// Lets the subclass react before the provider hands out its next default skill data.
        /// </summary>
        AData GetDefaultActionData()
        {
            OnTryDefaultAction();
            return defActionDatas.GetData();
        }

        /// <summary>
        /// Run action to target 
        /// ex: Run to the monster and Attack at once
        /// </summary>
        /// <param name="_target">Action target</param>
        /// <param name="_data">Action to do</param>
        public bool GoToUsableRange(GameObject _target, AData _data, Util.BaseDelegateParams _onStartAction)
        {
            // Kept for OnStartAction. It is cleared at once if Play refuses, so a later range
            // event cannot call a stale callback.
            deleOnStartAction = _onStartAction;
            if ( !Play(_target, _data) )
            {
                deleOnStartAction = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hook for replacing the requested skill data just before it is used; the base version
        /// returns it unchanged.
        /// </summary>
        protected virtual AData CheckSubstitute(AData _std)
        {
            return _std;
        }

        /// <summary>
        /// AI Action to target
        /// </summary>
        /// <param name="_target"></param>
        public bool Play(GameObject _target)
        {
            // Availability is checked, but not the cooldown of the default data. The range helper
            // is asked to approach the target's agent, and the action itself starts later in
            // OnStartAction.
            if ( !IsAvailable() )
                return false;

            AData data = CheckSubstitute(GetDefaultActionData());
            superArmor = AActionSemantics.Inst.IsSkillSuperArmor(data);
            return ur.TryNewAction(data, ActionAgentContainer.Get(_target));
        }

        public bool Play(GameObject _target, AData _data)
        {
            // Same as the overload above, but with a cooldown check first; a cooling skill sets
            // LastError to Cooling.
            if ( !IsAvailable() )
                return false;

            if (!CheckCoolTime(_data))
            {
                agent.LastError = AActionAgent.PlayActionError.Cooling;
                return false;
            }

            AData data = CheckSubstitute(_data);
            superArmor = AActionSemantics.Inst.IsSkillSuperArmor(data);
            return ur.TryNewAction(data, ActionAgentContainer.Get(_target));
        }

        public bool Play()
        {
            // Starts at once and skips the IsAvailable and cooldown checks of the targeted
            // overloads.
            StartAction(CheckSubstitute(GetDefaultActionData()));
            return true;
        }

        public bool Play(AData _data)
        {
            // Only the cooldown is checked here, not availability.
            if (!CheckCoolTime(_data))
            {
                agent.LastError = AActionAgent.PlayActionError.Cooling;
                return false;
            }

            StartAction(CheckSubstitute(_data));
            return true;
        }

        // 해당 위치로 달려가서 공격
        public bool Play(AData _data, Vector3 _pos)
        {
            if (!CheckCoolTime(_data))
            {
                agent.LastError = AActionAgent.PlayActionError.Cooling;
                return false;
            }

            // The dash runs as a coroutine on the agent's MonoBehaviour, and the handle is kept so
            // StopGoAction can end it early.
            goActionCoroutine = agent.MBEvents.StartCoroutine(CoroutineStartGoAction(CheckSubstitute(_data), _pos));
            return true;
        }

        IEnumerator CoroutineStartGoAction(AData _data, Vector3 _pos)
        {
            goAction = true;
            superArmor = AActionSemantics.Inst.IsSkillSuperArmor(_data);
            AActionSemantics.Inst.TweenGoAction(agent, _pos);

            // The wait is distance divided by dash speed. For example, 6 units away at speed 12
            // waits 0.5 seconds before StartAction runs.
            float interval = (agent.transform.position - _pos).magnitude / AActionSemantics.Inst.GetGoActionSpeed();
            yield return new WaitForSeconds(interval);

            // Both flags are cleared before StartAction, so Movable no longer reports
            // ActionAlready from this dash.
            goAction = false;
            goActionCoroutine = null;
            StartAction(_data);
        }

        /// <summary>
        /// Also works when no dash is running; in that case only the flag is reset.
        /// </summary>
        void StopGoAction()
        {
            if (goActionCoroutine != null)
            {
                agent.MBEvents.StopCoroutine(goActionCoroutine);
                goActionCoroutine = null;
            }
            goAction = false;
        }

        /// <summary>
        /// Callback of waitingInstances; _params[0] is the skill data that StartAction queued.
        /// </summary>
        void OnPlayActionDelayed(object[] _params)
        {
            AData skillData = _params[0] as AData;
            PlayAnimation(skillData);
        }

        /// <summary>
        /// Paralysis is the only check at this step. The range helper is stopped because the
        /// approach phase is over.
        /// </summary>
        bool StartAction(AData _skillData)
        {
            if ( agent.Paralysis )
            {
                agent.LastError = AActionAgent.PlayActionError.NotAvailable_Paralysis;
                return false;
            }

            ur.Stop();

            float delay = AActionSemantics.Inst.GetSkillAnimDelay(_skillData);
            // A positive delay queues the animation and returns true at once. Super armor applies
            // from the start of the wait, not only once the clip plays.
            if ( delay > 0f )
            {
                superArmor = AActionSemantics.Inst.IsSkillSuperArmor(_skillData);
                waitingInstances.Add(delay, OnPlayActionDelayed, _skillData);
                return true;
            }

            return PlayAnimation(_skillData);
        }

        /// <summary>
        /// Plays the clip directly, without the paralysis, delay and range handling of StartAction.
        /// </summary>
        public void ForceAnim(AData _skillData)
        {
            PlayAnimation(_skillData);
        }

        bool PlayAnimation(AData _skillData)
        {
            return PlayAnimation(_skillData,
                AActionSemantics.Inst.GetSkillAnimName(_skillData),
                AActionSemantics.Inst.GetSkillAnimFadeTime(_skillData)
                );
        }

        /// <summary>
        /// A cooldown is recorded only when the cooltime is positive. Such a skill must have a
        /// cooling ID above 0, which CheckCondition asserts with the skill ID in its message.
        /// </summary>
        public void AddCoolingInstance(AData _std)
        {
            float cooltime = AActionSemantics.Inst.GetSkillCooltime(_std);
            if (cooltime > 0f)
            {
                int key = AActionSemantics.Inst.GetSkillCooltimeID(_std);
                Util.CheckCondition(key > 0, AActionSemantics.Inst.GetSkillID(_std) + "(Skill ID) has no cooltime ID.");
                coolingInstances.Add(key, cooltime);
            }
        }

        public void ClearCoolingInstances()
        {
            coolingInstances.Clear();
        }

        public void ForceAnim(AData _skillData, string _animName, float _fadeTime)
        {
            PlayAnimation(_skillData, _animName, _fadeTime);
        }

        /// <summary>
        /// Last step of every start path; it refuses only an agent that cannot act. It stops the
        /// motor, records the data and armor, and starts the clip at the current attack speed. It
        /// then starts the cooldown, tells the default provider the data succeeded, disables the
        /// moving animation, and notifies listeners and the subclass.
        /// </summary>
        bool PlayAnimation(AData _skillData, string _animName, float _fadeTime)
        {
            if (!agent.IsActable())
            {
                agent.LastError = AActionAgent.PlayActionError.NotAvailable_Dead;
                return false;
            }

            agent.Motor.Stop();

            playingData = _skillData;
            superArmor = AActionSemantics.Inst.IsSkillSuperArmor(_skillData);
            animProc.SetAction(_animName, _fadeTime, agent._Stat.GetCurrentAttackSpeed());

            AddCoolingInstance(playingData);

            defActionDatas.OnSucceed(_skillData);

            ma.SetActive(false);

            // Listeners receive the skill data and the agent.
            if (eventOnStartAction != null)
                eventOnStartAction(playingData, agent);

            OnStartedAction();
            return true;
        }

        protected virtual void OnStartedAction()
        {

        }

        protected virtual void OnEndedAction()
        {

        }

        /// <summary>
        /// Also drops any pending GoToUsableRange callback.
        /// </summary>
        void OnCancelAction(params object[] _params)
        {
            deleOnStartAction = null;

            if ( eventOnCancelAction != null )
                eventOnCancelAction(_params);        
        }

        /// <summary>
        /// Raised by the range helper; _params[0] is the skill data it was given.
        /// </summary>
        void OnStartAction(object[] _params)
        {
            // rotate
            if (agent.RotateImmediately && 
                agent.Motor.IsFixed() == false && 
                agent.Target != null)
            {
                // Faces the target before starting, but only when the agent turns instantly, its
                // motor is not fixed, and it has a target.
                AActionAgent.Rotate(agent.transform, agent.Target.transform.position);
            }
                

            if ( deleOnStartAction != null )
            {
                deleOnStartAction(_params);
                deleOnStartAction = null;
                return;
            }

            StartAction(_params[0] as AData);
        }

        public void StopAIUR()
        {
            ur.Stop();
        }

        protected virtual void OnStop()
        {

        }

        /// <summary>
        /// Cancels and clears the current action, then runs the subclass hook.
        /// </summary>
        public void Stop()
        {
            Clear();
            OnStop();
        }

        /// <summary>
        /// A playing action is cancelled first, so listeners hear of it before the state is wiped.
        /// The moving animation comes back only while HP is above 0.
        /// </summary>
        void Clear()
        {
            if (playingData != null)
            {
                OnCancelAction(playingData);
                playingData = null;
            }

            animProc.Stop();
            StopGoAction();

            waitingInstances.Clear();

            if (agent._Stat.HP > 0)
                ma.SetActive(true);

            superArmor = false;        
        }

        /// <summary>
        /// playingData is taken and nulled before Stop, so Clear does not report a finished action
        /// as cancelled; the end event then carries the finished data.
        /// </summary>
        void OnEndAction()
        {
            AData endAction = playingData;
            playingData = null;
            Stop();

            if (eventOnEndAction != null)
                eventOnEndAction(endAction);

            OnEndedAction();
        }

        /// <summary>
        /// Either the current skill's super armor or an iron agent blocks hit rotation.
        /// </summary>
        bool CheckSuperArmor()
        {
            if (superArmor)
                return true;

            if (agent.IsIron())
                return true;

            return false;
        }

        void RotateOnHit(Vector3 _target)
        {
            if (!agent.HitRotation || CheckSuperArmor())
                return;

            ForceRotateOnHit(_target);
        }

        /// <summary>
        /// Turns on the horizontal plane only: zeroing y keeps the agent from tilting toward a hit
        /// point above or below it.
        /// </summary>
        void ForceRotateOnHit(Vector3 _target)
        {
            Vector3 dir = (_target - agent.transform.position);
            dir.y = 0;
            agent.transform.forward = dir.normalized;
        }

        protected virtual void OnStartDamaged()
        {
        }

        protected virtual bool OnSkipDeathAnim()
        {
            return false;
        }

        /// <summary>
        /// Unless the subclass skips the death animation, the current action is cancelled and the
        /// death clip plays. In every case, pending starts, the moving animation and the range
        /// approach are stopped.
        /// </summary>
        void OnDie(params object[] _params)
        {
            if ( !OnSkipDeathAnim() )
            {
                if (playingData != null)
                {
                    OnCancelAction(playingData);
                    playingData = null;
                }

                animProc.SetDie();
            }

            waitingInstances.Clear();
            ma.SetActive(false);
            ur.Stop();
        }

        /// <summary>
        /// Runs the same path as the stat's death event, with null parameters.
        /// </summary>
        public void ForceDie()
        {
            OnDie(null);
        }

        /// <summary>
        /// _params[2] is the HP delta, and only losses that carry effect data are handled. A hit
        /// that leaves HP at 0 or below with a free motor only turns the agent toward the hit. Iron
        /// agents and effects whose table allows no hit reaction are ignored. Otherwise, a
        /// successful knock-down roll takes the place of the damaged animation.
        /// </summary>
        void OnChangeHP(params object[] _params)
        {
            float deltaHP = (float)_params[2];
            if (deltaHP >= 0f)
                return;

            IEffectData ed = _params[0] as IEffectData;
            if (ed == null)
                return;

            if (agent._Stat.HP <= 0f && !agent.Motor.IsFixed())
            {
                ForceRotateOnHit(ed.EffPos);
                return;
            }

            if (agent.IsIron())
                return;

            AData ta = ed.GetEffectTableData();
            if (!AActionSemantics.Inst.IsOccurHit(ta))
                return;

            if (CheckDown(ed))
                return;
            
            RotateOnHit(ed.EffPos);

            SetDamagedAnim(_params);
        }

        /// <summary>
        /// Refused while the agent's animation is paused or when animProc rejects it (knocked down
        /// or already damaged). Otherwise the current action, the pending callback, delayed starts,
        /// the range approach and any dash are cancelled before listeners are told.
        /// </summary>
        void SetDamagedAnim(params object[] _params)
        {
            if (agent.animation != null && agent.animation.IsPause())
                return;

            if (animProc.SetDamaged() == false)
                return;

            if (playingData != null)
            {
                OnCancelAction(playingData);
                playingData = null;
            }

            deleOnStartAction = null;

            // data init
            waitingInstances.Clear();

            ma.SetActive(false);
            ur.Stop();
            StopGoAction();

            OnStartDamaged();

            if (eventOnStartDamaged != null)
                eventOnStartDamaged(_params);
        }

        /// <summary>
        /// The chance is the skill's down rate minus the target's resist. For example, rate 0.5 and
        /// resist 0.2 give 0.3, so a roll of 0.3 or less from 0 to 1 knocks down. A difference of 0
        /// or less never knocks down.
        /// </summary>
        bool CheckDown(IEffectData _ed)
        {
            float rate = AActionSemantics.Inst.GetDownRate(_ed.GetSkillTableData());
            float resist = AActionSemantics.Inst.GetDownResist(agent.TableData);
            float calc = rate - resist;

            if (calc <= 0)
                return false;

            float r = UnityEngine.Random.Range(0f, 1f);
            if (r > calc)
                return false;

            KnockDown(AActionSemantics.Inst.GetDefaultDownTime(), _ed.EffPos);

            return true;
        }

        /// <summary>
        /// Clear resets both the action and damaged state, and re-enables moving for a living
        /// agent, before listeners hear that the damage ended.
        /// </summary>
        void OnEndDamaged()
        {
            Clear();

            if (eventOnEndDamaged != null)
                eventOnEndDamaged(null);
        }

        /// <summary>
        /// Stops every other activity before starting the down animation for the given time; the
        /// rotation still respects super armor.
        /// </summary>
        void KnockDown(float _downTime, Vector3 _effPos)
        {
            if (playingData != null)
            {
                OnCancelAction(playingData);
                playingData = null;
            }

            // data init
            waitingInstances.Clear();

            ma.SetActive(false);
            ur.Stop();
            animProc.Stop();
            StopGoAction();

            RotateOnHit(_effPos);
            downAnimProc.SetDown(_downTime);

            if (eventOnStartKnockDown != null)
                eventOnStartKnockDown(agent);
        }

        /// <summary>
        /// The moving animation returns only if the agent can still act.
        /// </summary>
        void OnCompleteKnockDown()
        {
            if (agent.IsActable())
                ma.SetActive(true);

            if (eventOnEndKnockDown != null)
                eventOnEndKnockDown(agent);
        }

        /// <summary>
        /// After any stat change, the motor speed and the move clip's playback speed follow the
        /// stat's current speed.
        /// </summary>
        void OnUpdateStatParam(params object[] _params)
        {
            float speed = agent._Stat.GetCurrentSpeed();
            agent.Motor.SetSpeed(speed);

            agent.animation.SetAnimSpeed(AActionSemantics.Inst.GetMoveAnimName(), speed);
        }

        /// <summary>
        /// Three overloads pass through to the EffectOccurence helper: by effect ID, by effect
        /// table data, or with ready effect data.
        /// </summary>
        public void SetEffect(AData _skillData, GameObject _opposite, int _effectID)
        {
            eo.SetEffect(_skillData, _opposite, _effectID);
        }

        public void SetEffect(AData _skillData, GameObject _opposite, AData _effectData)
        {
            eo.SetEffect(_skillData, _opposite, _effectData);
        }

        public void SetEffect(IEffectData _ed, GameObject _opposite)
        {
            eo.SetEffect(_ed, _opposite);
        }
    }
}
