// Stand-in for the Unity engine (UnityEngine): legacy Animation, Animator and curves, driven by the player loop's clock; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1, BasedOnClipBounds = 2, BasedOnUserBounds = 3 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2, BasedOnRenderers = 1 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public sealed class AnimationEvent
    {
        public float time;
        public string functionName = "";
        public string stringParameter = "";
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
        public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;
        public AnimationState animationState { get; internal set; }
        public AnimatorStateInfo animatorStateInfo { get; internal set; }
        public bool isFiredByLegacy { get { return animationState != null; } }
        public bool isFiredByAnimator { get { return animationState == null; } }
        [Obsolete] public string data { get { return stringParameter; } set { stringParameter = value; } }
    }

    public class Motion : Object { }

    public sealed class AnimationClip : Motion
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
        public AnimationClip() { }
        public float length { get; internal set; }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
        public bool humanMotion { get { return false; } }
        public bool empty { get { return length <= 0f; } }
        public Bounds localBounds { get; set; }
        public AnimationEvent[] events
        {
            get { return m_Events.ToArray(); }
            set { m_Events.Clear(); if (value != null) m_Events.AddRange(value); m_Events.Sort((a, b) => a.time.CompareTo(b.time)); }
        }
        public void AddEvent(AnimationEvent evt) { if (evt == null) return; m_Events.Add(evt); m_Events.Sort((a, b) => a.time.CompareTo(b.time)); }
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            // Only the clip length grows, to the time of the curve's last key; the curve itself is
            // not stored, unlike Unity, where SetCurve adds it to the clip.
            if (curve != null && curve.length > 0) length = Mathf.Max(length, curve[curve.length - 1].time);
        }
        public void ClearCurves() { }
        public void EnsureQuaternionContinuity() { }
        /// <summary>
        /// Empty here; Unity poses the object as the clip would at that time.
        /// </summary>
        public void SampleAnimation(GameObject go, float time) { }
        internal List<AnimationEvent> EventList { get { return m_Events; } }

        internal static void Fire(GameObject go, AnimationEvent e)
        {
            bool got = false;
            if (go.activeInHierarchy)
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.m_Destroyed) continue;
                    foreach (MethodInfo m in Messages.Candidates(mb.GetType(), e.functionName))
                    {
                        ParameterInfo[] ps = m.GetParameters();
                        object arg = null;
                        if (ps.Length == 1)
                        {
                            Type pt = ps[0].ParameterType;
                            if (pt == typeof(AnimationEvent)) arg = e;
                            else if (pt == typeof(string)) arg = e.stringParameter;
                            else if (pt == typeof(float)) arg = e.floatParameter;
                            else if (pt == typeof(int)) arg = e.intParameter;
                            else if (pt.IsEnum) arg = Enum.ToObject(pt, e.intParameter);
                            else if (typeof(Object).IsAssignableFrom(pt)) arg = pt.IsInstanceOfType(e.objectReferenceParameter) ? e.objectReferenceParameter : null;
                            else continue;
                        }
                        got = true;
                        Messages.Invoke(mb, m, arg);
                        break;
                    }
                }
            if (!got && e.messageOptions == SendMessageOptions.RequireReceiver)
                Debug.LogError("AnimationEvent '" + e.functionName + "' on animation has no receiver! Are you missing a component?");
        }
    }

    public sealed class AnimationState
    {
        internal Animation m_Anim;
        internal bool m_Enabled;
        public AnimationState() { }
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public float normalizedTime { get { float l = length; return l > 0f ? time / l : 0f; } set { time = value * length; } }
        public float normalizedSpeed { get { float l = length; return l > 0f ? speed / l : 0f; } set { speed = value * length; } }
        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; if (value && weight <= 0f) weight = 1f; }
        }
        /// <summary>
        /// These do nothing here, so each state still drives the whole object; in Unity they limit
        /// the state to the given transforms.
        /// </summary>
        public void AddMixingTransform(Transform mix) { }
        public void AddMixingTransform(Transform mix, bool recursive) { }
        public void RemoveMixingTransform(Transform mix) { }
        internal WrapMode Effective
        {
            get
            {
                WrapMode w = wrapMode != WrapMode.Default ? wrapMode : m_Anim != null ? m_Anim.wrapMode : WrapMode.Default;
                return w == WrapMode.Default ? WrapMode.Once : w;
            }
        }
    }

    /// <summary>Legacy animation: states advance with Time.deltaTime; Once stops and rewinds at the end, ClampForever holds.</summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        readonly List<AnimationState> m_Queued = new List<AnimationState>();
        bool m_AutoPlayed;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }
        public AnimationCullingType cullingType { get; set; }
        [Obsolete] public bool animateOnlyIfVisible { get; set; }
        public Bounds localBounds { get; set; }

        public AnimationState this[string name] { get { return State(name, true); } }
        public bool isPlaying { get { return m_States.Any(s => s.m_Enabled); } }
        public bool IsPlaying(string name) { AnimationState s = State(name, false); return s != null && s.m_Enabled; }
        public int GetClipCount() { return m_States.Count; }
        public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }

        AnimationState State(string name, bool create)
        {
            if (name == null) return null;
            foreach (AnimationState s in m_States) if (s.name == name) return s;
            if (create && m_GameObject != null && m_GameObject.m_Placeholder)
                return Add(new AnimationClip { name = name, length = Placeholders.ClipLength }, name);
            return null;
        }
        AnimationState Add(AnimationClip c, string name)
        {
            AnimationState s = m_States.FirstOrDefault(x => x.name == name);
            if (s == null) { s = new AnimationState { m_Anim = this, name = name }; m_States.Add(s); }
            s.clip = c;
            s.wrapMode = c != null ? c.wrapMode : WrapMode.Default;
            return s;
        }
        public void AddClip(AnimationClip clip, string newName) { if (clip != null) Add(clip, newName); }
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame) { AddClip(clip, newName, firstFrame, lastFrame, false); }
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame)
        {
            if (clip == null) return;
            // A sub-clip gets only a name, frame rate, wrap mode and a length from the frame
            // range. For example, frames 30 to 90 at 60 per second give one second. addLoopFrame
            // is ignored and no curves are copied, unlike Unity, which builds the new clip from
            // those frames.
            var sub = new AnimationClip { name = newName, frameRate = clip.frameRate, wrapMode = clip.wrapMode, length = Mathf.Max(0f, (lastFrame - firstFrame) / clip.frameRate) };
            Add(sub, newName);
        }
        public void RemoveClip(AnimationClip clip) { m_States.RemoveAll(s => s.clip == clip); }
        public void RemoveClip(string clipName) { m_States.RemoveAll(s => s.name == clipName); }
        public AnimationClip GetClip(string name) { AnimationState s = State(name, true); return s != null ? s.clip : null; }

        public bool Play() { return Play(PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode)
        {
            if (clip == null) return false;
            if (State(clip.name, false) == null) Add(clip, clip.name);
            return Play(clip.name, mode);
        }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState s = State(animation, true);
            if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!\nPlease attach an animation clip with the name '" + animation + "' to this animation."); return false; }
            foreach (AnimationState o in m_States) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.m_Enabled = false; o.time = 0f; }
            m_Queued.Clear();
            s.m_Enabled = true;
            s.weight = 1f;
            return true;
        }
        public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
        public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
        /// <summary>
        /// fadeLength is ignored and the state starts at full weight at once; Unity fades it in
        /// over fadeLength seconds while the other states fade out.
        /// </summary>
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
        public void Blend(string animation) { Blend(animation, 1f, 0.3f); }
        public void Blend(string animation, float targetWeight) { Blend(animation, targetWeight, 0.3f); }
        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            AnimationState s = State(animation, true);
            // The weight jumps to targetWeight at once and fadeLength is ignored; Unity moves the
            // weight there over fadeLength seconds.
            if (s == null) return;
            s.m_Enabled = targetWeight > 0f;
            s.weight = targetWeight;
        }
        public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
        public AnimationState PlayQueued(string animation, QueueMode queue) { return PlayQueued(animation, queue, PlayMode.StopSameLayer); }
        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
        {
            AnimationState s = State(animation, true);
            if (s == null) return null;
            if (queue == QueueMode.PlayNow || !isPlaying) { Play(animation, mode); return s; }
            m_Queued.Add(s);
            return s;
        }
        public AnimationState CrossFadeQueued(string animation) { return PlayQueued(animation); }
        /// <summary>
        /// Each of these overloads drops fadeLength and queues a plain play; Unity cross-fades into
        /// the queued state.
        /// </summary>
        public AnimationState CrossFadeQueued(string animation, float fadeLength) { return PlayQueued(animation); }
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { return PlayQueued(animation, queue); }
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode) { return PlayQueued(animation, queue, mode); }
        public void Stop() { foreach (AnimationState s in m_States) { s.m_Enabled = false; s.time = 0f; } m_Queued.Clear(); }
        public void Stop(string name) { AnimationState s = State(name, false); if (s != null) { s.m_Enabled = false; s.time = 0f; } }
        public void Rewind() { foreach (AnimationState s in m_States) s.time = 0f; }
        public void Rewind(string name) { AnimationState s = State(name, false); if (s != null) s.time = 0f; }
        /// <summary>
        /// Empty here; Unity applies the current states to the object right away.
        /// </summary>
        public void Sample() { }
        public void SyncLayer(int layer) { }

        internal override void EngineEnable()
        {
            if (m_AutoPlayed || !playAutomatically || clip == null) return;
            m_AutoPlayed = true;
            Play();
        }
        internal override void EngineUpdate()
        {
            float dt = Time.deltaTime;
            foreach (AnimationState s in m_States.ToArray())
            {
                if (!s.m_Enabled) continue;
                float prev = s.time, len = s.length;
                s.time += dt * s.speed;
                if (s.clip != null && s.clip.EventList.Count > 0 && len > 0f) FireEvents(s, prev, s.time, len);
                WrapMode w = s.Effective;
                if ((w == WrapMode.Once) && (s.speed >= 0f ? s.time >= len : s.time <= 0f))
                {
                    s.m_Enabled = false;
                    s.time = 0f;
                }
            }
            if (m_Queued.Count > 0 && !isPlaying)
            {
                AnimationState next = m_Queued[0];
                m_Queued.RemoveAt(0);
                next.time = 0f;
                next.m_Enabled = true;
                next.weight = 1f;
            }
        }
        void FireEvents(AnimationState s, float from, float to, float len)
        {
            if (to <= from) return;
            bool loop = s.Effective == WrapMode.Loop || s.Effective == WrapMode.PingPong;
            foreach (AnimationEvent e in s.clip.EventList.ToArray())
            {
                e.animationState = s;
                if (from == 0f && e.time == 0f) AnimationClip.Fire(m_GameObject, e);
                if (!loop) { if (e.time > from && e.time <= to) AnimationClip.Fire(m_GameObject, e); continue; }
                float k = Mathf.Floor((from - e.time) / len) + 1f;
                for (int n = 0; n < 100 && e.time + k * len <= to; n++, k++) AnimationClip.Fire(m_GameObject, e);
            }
        }

        internal override void AfterClone(Component src, Func<object, object> copy)
        {
            foreach (AnimationState s in ((Animation)src).m_States)
            {
                AnimationState n = Add(s.clip, s.name);
                n.wrapMode = s.wrapMode; n.speed = s.speed; n.layer = s.layer; n.blendMode = s.blendMode;
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        public int fullPathHash { get; internal set; }
        public int nameHash { get { return fullPathHash; } }
        public int shortNameHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public float speedMultiplier { get; internal set; }
        public int tagHash { get; internal set; }
        public bool loop { get; internal set; }
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == shortNameHash || h == fullPathHash; }
        public bool IsTag(string tag) { return Animator.StringToHash(tag) == tagHash; }
    }
    public struct AnimatorTransitionInfo
    {
        public int fullPathHash { get; internal set; }
        public int nameHash { get; internal set; }
        public int userNameHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) { return false; }
        public bool IsUserName(string name) { return false; }
    }
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> m_Over = new Dictionary<string, AnimationClip>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimationClip this[string name] { get { AnimationClip c; m_Over.TryGetValue(name, out c); return c; } set { m_Over[name] = value; } }
        public AnimationClip this[AnimationClip clip] { get { return clip == null ? null : this[clip.name]; } set { if (clip != null) this[clip.name] = value; } }
    }
    public class Avatar : Object
    {
        public bool isValid { get { return true; } }
        public bool isHuman { get { return false; } }
    }

    /// <summary>Mecanim animator: parameters are kept; Play/CrossFade switch the current state, whose time runs with the clock.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
        readonly HashSet<int> m_Known = new HashSet<int>();
        readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        string m_State = "";
        float m_Time;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public bool hasRootMotion { get { return false; } }
        public bool isHuman { get { return false; } }
        public bool isInitialized { get { return true; } }
        public bool isOptimizable { get { return false; } }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool fireEvents { get; set; } = true;
        public bool logWarnings { get; set; } = true;
        public bool stabilizeFeet { get; set; }
        /// <summary>
        /// Fixed at one layer, whatever the controller holds; Unity reports the controller's layer
        /// count.
        /// </summary>
        public int layerCount { get { return 1; } }
        /// <summary>
        /// Root motion values are fixed at zero and identity here; Unity reports the motion from
        /// the last evaluation.
        /// </summary>
        public Vector3 deltaPosition { get { return Vector3.zero; } }
        public Quaternion deltaRotation { get { return Quaternion.identity; } }
        public Vector3 velocity { get { return Vector3.zero; } }
        public float playbackTime { get; set; }

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
                return (int)h;
            }
        }

        public void SetBool(string name, bool value) { m_Params[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { m_Params[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { object v; return m_Params.TryGetValue(id, out v) && v is bool && (bool)v; }
        public void SetFloat(string name, float value) { m_Params[StringToHash(name)] = value; }
        /// <summary>
        /// dampTime and deltaTime are ignored and the value is set at once; Unity moves the
        /// parameter toward it over dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public void SetFloat(int id, float value) { m_Params[id] = value; }
        public void SetFloat(int id, float value, float dampTime, float deltaTime) { m_Params[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { object v; return m_Params.TryGetValue(id, out v) && v is float ? (float)v : 0f; }
        public void SetInteger(string name, int value) { m_Params[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { m_Params[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { object v; return m_Params.TryGetValue(id, out v) && v is int ? (int)v : 0; }
        /// <summary>
        /// A trigger is stored as a bool here and stays set until ResetTrigger; in Unity, a
        /// transition that uses a trigger clears it.
        /// </summary>
        public void SetTrigger(string name) { SetBool(name, true); }
        public void SetTrigger(int id) { SetBool(id, true); }
        public void ResetTrigger(string name) { SetBool(name, false); }
        public void ResetTrigger(int id) { SetBool(id, false); }
        public bool IsParameterControlledByCurve(string name) { return false; }
        public bool IsParameterControlledByCurve(int id) { return false; }

        public float GetLayerWeight(int layerIndex) { float w; return m_LayerWeights.TryGetValue(layerIndex, out w) ? w : layerIndex == 0 ? 1f : 0f; }
        public void SetLayerWeight(int layerIndex, float weight) { m_LayerWeights[layerIndex] = weight; }
        public string GetLayerName(int layerIndex) { return layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex; }
        /// <summary>
        /// Only "Base Layer" is found; Unity looks the name up among the controller's layers.
        /// </summary>
        public int GetLayerIndex(string layerName) { return layerName == "Base Layer" ? 0 : -1; }

        float Length
        {
            get
            {
                if (runtimeAnimatorController != null)
                    foreach (AnimationClip c in runtimeAnimatorController.animationClips)
                        if (c != null && c.name == m_State) return c.length;
                return Placeholders.ClipLength;
            }
        }
        public bool HasState(int layerIndex, int stateID)
        {
            if (m_GameObject != null && m_GameObject.m_Placeholder) return true;
            if (m_Known.Contains(stateID)) return true;
            return runtimeAnimatorController != null && runtimeAnimatorController.animationClips.Any(c => c != null && (StringToHash(c.name) == stateID || StringToHash("Base Layer." + c.name) == stateID));
        }
        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            string n = stateName ?? "";
            if (n.StartsWith("Base Layer.")) n = n.Substring("Base Layer.".Length);
            // Any state name is accepted and remembered, so HasState then finds it; Unity logs a
            // warning when the controller has no such state.
            m_Known.Add(StringToHash(n));
            m_Known.Add(StringToHash("Base Layer." + n));
            if (n != m_State || !float.IsNegativeInfinity(normalizedTime)) m_Time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * Length;
            m_State = n;
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            string n = runtimeAnimatorController != null ? runtimeAnimatorController.animationClips.Where(c => c != null).Select(c => c.name).FirstOrDefault(c => StringToHash(c) == stateNameHash) : null;
            Play(n ?? ("#" + stateNameHash), layer, normalizedTime);
            if (n == null) m_Known.Add(stateNameHash);
        }
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity) { Play(stateName, layer, float.IsNegativeInfinity(fixedTime) ? fixedTime : fixedTime / Mathf.Max(Length, 1e-6f)); }
        /// <summary>
        /// transitionDuration is ignored and the state switches at once, so IsInTransition stays
        /// false; Unity blends into the state over that time.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName, -1, float.NegativeInfinity); }
        public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName, layer, normalizedTime); }
        public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateNameHash, layer, normalizedTime); }
        public void CrossFadeInFixedTime(string stateName, float transitionDuration, int layer = -1, float fixedTime = 0f) { PlayInFixedTime(stateName, layer, fixedTime); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float len = Length;
            // loop is fixed at false and speed at one here; Unity reports the state's own looping
            // and speed.
            return new AnimatorStateInfo
            {
                m_Name = m_State, shortNameHash = StringToHash(m_State), fullPathHash = StringToHash("Base Layer." + m_State),
                normalizedTime = len > 0f ? m_Time / len : 0f, length = len, speed = 1f, speedMultiplier = 1f, loop = false
            };
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return default(AnimatorStateInfo); }
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return default(AnimatorTransitionInfo); }
        public bool IsInTransition(int layerIndex) { return false; }
        public AnimationInfo[] GetCurrentAnimationClipState(int layerIndex) { return new AnimationInfo[0]; }
        public void Rebind() { m_State = ""; m_Time = 0f; }
        public void Update(float deltaTime) { m_Time += deltaTime * speed; }
        public void StartPlayback() { }
        public void StopPlayback() { }
        public void StartRecording(int frameCount) { }
        public void StopRecording() { }
        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, int targetBodyPart, object weightMask, float startNormalizedTime) { }
        internal override void EngineUpdate() { if (m_State.Length > 0) m_Time += Time.deltaTime * speed; }
    }
    public struct AnimationInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public int tangentMode;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; tangentMode = 0; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; tangentMode = 0; }
    }

    [Serializable]
    public class AnimationCurve
    {
        List<Keyframe> m_Keys = new List<Keyframe>();
        public AnimationCurve(params Keyframe[] keys) { if (keys != null) { m_Keys.AddRange(keys); Sort(); } }
        public AnimationCurve() { }
        public Keyframe[] keys { get { return m_Keys.ToArray(); } set { m_Keys = new List<Keyframe>(value ?? new Keyframe[0]); Sort(); } }
        public Keyframe this[int index] { get { return m_Keys[index]; } }
        public int length { get { return m_Keys.Count; } }
        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;
        void Sort() { m_Keys.Sort((a, b) => a.time.CompareTo(b.time)); }
        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
        public int AddKey(Keyframe key)
        {
            if (m_Keys.Any(k => k.time == key.time)) return -1;
            m_Keys.Add(key); Sort();
            return m_Keys.IndexOf(key);
        }
        public int MoveKey(int index, Keyframe key) { m_Keys.RemoveAt(index); return AddKey(key); }
        public void RemoveKey(int index) { m_Keys.RemoveAt(index); }
        /// <summary>
        /// Empty here, so the tangents keep their values; Unity recomputes the key's tangents to
        /// smooth the curve.
        /// </summary>
        public void SmoothTangents(int index, float weight) { }
        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0) return 0f;
            if (n == 1) return m_Keys[0].value;
            float first = m_Keys[0].time, last = m_Keys[n - 1].time, span = last - first;
            if (span > 0f)
            {
                if (time > last && (postWrapMode == WrapMode.Loop)) time = first + Mathf.Repeat(time - first, span);
                else if (time > last && postWrapMode == WrapMode.PingPong) time = first + Mathf.PingPong(time - first, span);
                if (time < first && (preWrapMode == WrapMode.Loop)) time = first + Mathf.Repeat(time - first, span);
                else if (time < first && preWrapMode == WrapMode.PingPong) time = first + Mathf.PingPong(time - first, span);
            }
            if (time <= first) return m_Keys[0].value;
            if (time >= last) return m_Keys[n - 1].value;
            int i = 1;
            while (m_Keys[i].time < time) i++;
            Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
            float dt = k1.time - k0.time, t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            return (2 * t3 - 3 * t2 + 1) * k0.value + (t3 - 2 * t2 + t) * k0.outTangent * dt + (-2 * t3 + 3 * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
        }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tan = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tan), new Keyframe(timeEnd, valueEnd, tan, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));
        }
    }
}
