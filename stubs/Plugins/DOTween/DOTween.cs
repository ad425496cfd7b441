// Stand-in for DOTween (Demigiant): a small headless tween engine run once per frame by the player loop; not DOTween's code.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic,
        /// <summary>
        /// DOTween's Flash eases and its custom-curve option have no members here, so only these
        /// curves exist.
        /// </summary>
        InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
    }
    public enum LoopType { Restart, Yoyo, Incremental }
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A running tween: Lerps from the getter's value at start (after the delay) to the end value over the duration.</summary>
    public class Tween
    {
        internal float m_Duration, m_Delay, m_Elapsed, m_Waited;
        internal Ease m_Ease = DOTween.defaultEaseType;
        internal int m_Loops = 1, m_LoopsDone;
        internal LoopType m_LoopType;
        internal bool m_Started, m_Paused, m_UnscaledTime;
        internal Action m_Begin;
        internal Action<float> m_Apply;
        internal TweenCallback m_OnComplete, m_OnUpdate, m_OnStart;
        internal object m_Target;
        public bool active { get; internal set; } = true;
        public object target { get { return m_Target; } }
        public bool IsPlaying() { return active && !m_Paused; }
        public bool IsComplete() { return !active && m_LoopsDone >= m_Loops && m_Loops > 0; }
        public void Pause() { m_Paused = true; }
        public void Play() { m_Paused = false; }
        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete) { if (!m_Started) Begin(); m_Apply(DOTween.Evaluate(m_Ease, 1f)); m_LoopsDone = m_Loops; }
            active = false;
            if (complete && m_OnComplete != null) m_OnComplete();
        }
        /// <summary>
        /// Unlike DOTween, where Complete has no effect on a tween with infinite loops, this stub
        /// sets such a tween to its end value, kills it and calls OnComplete.
        /// </summary>
        public void Complete() { Kill(true); }
        void Begin() { m_Started = true; m_Begin(); if (m_OnStart != null) m_OnStart(); }

        internal void Step(float dt)
        {
            if (!active || m_Paused) return;
            if (!m_Started)
            {
                m_Waited += dt;
                if (m_Waited + 1e-5f < m_Delay) return;
                dt = m_Waited - m_Delay;
                Begin();
            }
            m_Elapsed += dt;
            float p = m_Duration <= 0f ? 1f : Mathf.Clamp01(m_Elapsed / m_Duration);
            bool back = m_LoopType == LoopType.Yoyo && (m_LoopsDone % 2) == 1;
            m_Apply(DOTween.Evaluate(m_Ease, back ? 1f - p : p));
            if (m_OnUpdate != null) m_OnUpdate();
            if (p < 1f) return;
            m_LoopsDone++;
            // An Incremental loop here re-reads the getter at each restart but keeps the same end
            // value, so every loop after the first stays at the end value, unlike DOTween, which
            // adds the first loop's change again on each loop.
            if (m_Loops < 0 || m_LoopsDone < m_Loops) { m_Elapsed = 0f; if (m_LoopType == LoopType.Incremental) m_Begin(); return; }
            active = false;
            if (m_OnComplete != null) m_OnComplete();
        }
    }
    public class Tweener : Tween { }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static bool s_Hooked;

        public static Tweener To<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration)
        {
            var t = new Tweener { m_Duration = duration };
            T from = default(T);
            Func<T, T, float, T> lerp = Lerp<T>();
            t.m_Begin = () => from = getter();
            t.m_Apply = e => setter(lerp(from, endValue, e));
            return Add(t);
        }
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in s_Tweens.ToArray()) if (t.active && Equals(t.m_Target, targetOrId)) { t.Kill(complete); n++; }
            return n;
        }
        public static int KillAll(bool complete = false) { int n = 0; foreach (Tween t in s_Tweens.ToArray()) if (t.active) { t.Kill(complete); n++; } return n; }
        public static int TotalPlayingTweens() { int n = 0; foreach (Tween t in s_Tweens) if (t.IsPlaying()) n++; return n; }

        static Tweener Add(Tweener t)
        {
            if (!s_Hooked) { s_Hooked = true; Engine.FrameStarted += Update; }
            s_Tweens.Add(t);
            return t;
        }
        static void Update()
        {
            foreach (Tween t in s_Tweens.ToArray())
            {
                UnityEngine.Object o = t.m_Target as UnityEngine.Object;
                if (t.m_Target is UnityEngine.Object && !o) { t.active = false; continue; }
                try { t.Step(t.m_UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime); } catch (Exception e) { t.active = false; Debug.LogException(e); }
            }
            s_Tweens.RemoveAll(t => !t.active);
        }

        static Func<T, T, float, T> Lerp<T>()
        {
            object f;
            if (typeof(T) == typeof(float)) f = (Func<float, float, float, float>)((a, b, e) => a + (b - a) * e);
            else if (typeof(T) == typeof(Vector3)) f = (Func<Vector3, Vector3, float, Vector3>)Vector3.LerpUnclamped;
            else if (typeof(T) == typeof(Vector2)) f = (Func<Vector2, Vector2, float, Vector2>)Vector2.LerpUnclamped;
            else if (typeof(T) == typeof(Color)) f = (Func<Color, Color, float, Color>)Color.LerpUnclamped;
            else if (typeof(T) == typeof(Quaternion)) f = (Func<Quaternion, Quaternion, float, Quaternion>)Quaternion.SlerpUnclamped;
            else if (typeof(T) == typeof(int)) f = (Func<int, int, float, int>)((a, b, e) => (int)Math.Round(a + (b - a) * e));
            else f = (Func<T, T, float, T>)((a, b, e) => e >= 1f ? b : a);
            return (Func<T, T, float, T>)f;
        }

        /// <summary>Eased progress for t in 0..1; Out = mirror of In, InOut = In then Out.</summary>
        public static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Unset) ease = defaultEaseType;
            if (ease == Ease.Linear) return t;
            int family = ((int)ease - 2) / 3, kind = ((int)ease - 2) % 3;
            Func<float, float> In = x => EaseIn(family, x);
            switch (kind)
            {
                case 0: return In(t);
                case 1: return 1f - In(1f - t);
                // InOutBack here joins the In curve with its mirror at the same overshoot, while
                // DOTween scales the overshoot by 1.525 for InOutBack, so the two curves differ.
                default: return t < 0.5f ? 0.5f * In(2f * t) : 1f - 0.5f * In(2f - 2f * t);
            }
        }
        static float EaseIn(int family, float x)
        {
            switch (family)
            {
                case 0: return 1f - Mathf.Cos(x * Mathf.PI / 2f);
                case 1: return x * x;
                case 2: return x * x * x;
                case 3: return x * x * x * x;
                case 4: return x * x * x * x * x;
                case 5: return x <= 0f ? 0f : Mathf.Pow(2f, 10f * (x - 1f));
                case 6: return 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - x * x));
                case 7: return x <= 0f || x >= 1f ? x : -Mathf.Pow(2f, 10f * (x - 1f)) * Mathf.Sin((x - 1.075f) * 2f * Mathf.PI / 0.3f);
                case 8: return x * x * (2.70158f * x - 1.70158f);
                default:
                    float y = 1f - x;
                    if (y < 1f / 2.75f) return 1f - 7.5625f * y * y;
                    if (y < 2f / 2.75f) { y -= 1.5f / 2.75f; return 1f - (7.5625f * y * y + 0.75f); }
                    if (y < 2.5f / 2.75f) { y -= 2.25f / 2.75f; return 1f - (7.5625f * y * y + 0.9375f); }
                    y -= 2.625f / 2.75f; return 1f - (7.5625f * y * y + 0.984375f);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_Delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.m_Loops = loops; t.m_LoopType = loopType; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.m_UnscaledTime = isIndependentUpdate; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.m_Target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.m_OnUpdate = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.m_OnStart = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) { return DOTween.To(() => target.position, v => target.position = v, endValue, duration).SetTarget(target); }
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) { return DOTween.To(() => target.localPosition, v => target.localPosition = v, endValue, duration).SetTarget(target); }
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) { return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration).SetTarget(target); }
        public static Tweener DOScale(this Transform target, float endValue, float duration) { return target.DOScale(new Vector3(endValue, endValue, endValue), duration); }
        /// <summary>
        /// Rotation lerps the Euler angles read from the transform component by component, so going
        /// from 350 to 10 degrees turns 340 degrees the long way round, unlike DOTween's default
        /// rotate mode, which takes the shortest route.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) { return DOTween.To(() => target.eulerAngles, v => target.eulerAngles = v, endValue, duration).SetTarget(target); }
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
    }
}
