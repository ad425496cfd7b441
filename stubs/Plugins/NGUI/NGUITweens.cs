// Stand-in for NGUI (Tasharen): tweens (UITweener, TweenAlpha, TweenColor, TweenPosition, TweenScale) run by the player loop; not NGUI's code.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
    public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
    public enum Trigger { OnClick, OnHover, OnPress, OnHoverTrue, OnHoverFalse, OnPressTrue, OnPressFalse, OnActivate, OnActivateTrue, OnActivateFalse, OnDoubleClick, OnSelect, OnSelectTrue, OnSelectFalse }
    public enum EnableCondition { DoNothing = 0, EnableThenPlay, IgnoreDisabledState }
    public enum DisableCondition { DisableAfterReverse = -1, DoNotDisable = 0, DisableAfterForward = 1 }
}

/// <summary>Moves a factor from 0 to 1 (or back) over duration seconds after delay, each frame in Update; samples the tweened value from it.</summary>
public class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
    public enum Style { Once, Loop, PingPong }

    public static UITweener current;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1f;
    public bool steeperCurves;
    public int tweenGroup;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    GameObject mEventReceiver;
    public string callWhenFinished;

    [NonSerialized] bool mStarted;
    [NonSerialized] float mStartTime;
    [NonSerialized] float mDuration;
    [NonSerialized] float mAmountPerDelta = 1000f;
    [NonSerialized] float mFactor;

    public GameObject eventReceiver { get { return mEventReceiver; } set { mEventReceiver = value; } }
    public float amountPerDelta
    {
        get
        {
            if (duration == 0f) return 1000f;
            if (mDuration != duration) { mDuration = duration; mAmountPerDelta = Mathf.Abs(1f / duration) * Mathf.Sign(mAmountPerDelta); }
            return mAmountPerDelta;
        }
    }
    public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }
    public AnimationOrTween.Direction direction { get { return amountPerDelta < 0f ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; } }

    protected virtual void Start() { Update(); }
    void OnDisable() { mStarted = false; }

    protected void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float time = ignoreTimeScale ? Time.unscaledTime : Time.time;
        if (!mStarted) { delta = 0f; mStarted = true; mStartTime = time + delay; }
        if (time < mStartTime) return;
        mFactor += duration == 0f ? 1f : amountPerDelta * delta;
        if (style == Style.Loop) { if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor); }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f) { mFactor = 1f - (mFactor - Mathf.Floor(mFactor)); mAmountPerDelta = -mAmountPerDelta; }
            else if (mFactor < 0f) { mFactor = -mFactor; mFactor -= Mathf.Floor(mFactor); mAmountPerDelta = -mAmountPerDelta; }
        }
        if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            if (current == this) return;
            UITweener before = current;
            current = this;
            try
            {
                List<EventDelegate> run = onFinished;
                onFinished = new List<EventDelegate>();
                EventDelegate.Execute(run);
                foreach (EventDelegate ed in run) if (ed != null && !ed.oneShot) EventDelegate.Add(onFinished, ed, ed.oneShot);
                if (mEventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) mEventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
            }
            finally { current = before; }
        }
        else Sample(mFactor, false);
    }

    public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }
    public void SetOnFinished(EventDelegate del) { EventDelegate.Set(onFinished, del); }
    public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }
    public void AddOnFinished(EventDelegate del) { EventDelegate.Add(onFinished, del); }
    public void RemoveOnFinished(EventDelegate del) { if (onFinished != null) onFinished.Remove(del); }

    /// <summary>Applies the easing method and curve to the factor and sets the tweened value.</summary>
    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        const float pi2 = Mathf.PI * 2f;
        switch (method)
        {
            case Method.EaseIn: val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val)); if (steeperCurves) val *= val; break;
            case Method.EaseOut: val = Mathf.Sin(0.5f * Mathf.PI * val); if (steeperCurves) { val = 1f - val; val = 1f - val * val; } break;
            case Method.EaseInOut:
                val = val - Mathf.Sin(val * pi2) / pi2;
                if (steeperCurves) { val = val * 2f - 1f; float sign = Mathf.Sign(val); val = 1f - Mathf.Abs(val); val = 1f - val * val; val = sign * val * 0.5f + 0.5f; }
                break;
            case Method.BounceIn: val = Bounce(val); break;
            case Method.BounceOut: val = 1f - Bounce(1f - val); break;
        }
        // An AnimationCurve with no keys makes this stub pass the eased factor on unchanged,
        // whereas NGUI evaluates any non-null curve, and Unity's Evaluate on an empty curve gives
        // 0.
        OnUpdate(animationCurve != null && animationCurve.length > 0 ? animationCurve.Evaluate(val) : val, isFinished);
    }
    static float Bounce(float val)
    {
        if (val < 0.363636f) val = 7.5685f * val * val;
        else if (val < 0.727272f) { val -= 0.545454f; val = 7.5625f * val * val + 0.75f; }
        else if (val < 0.90909f) { val -= 0.818181f; val = 7.5625f * val * val + 0.9375f; }
        else { val -= 0.9545454f; val = 7.5625f * val * val + 0.984375f; }
        return val;
    }

    public void Play() { Play(true); }
    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }
    /// <summary>Enables the tween running forward (0 to 1) or in reverse, from where its factor is.</summary>
    public virtual void Play(bool forward)
    {
        mAmountPerDelta = Mathf.Abs(amountPerDelta);
        if (!forward) mAmountPerDelta = -mAmountPerDelta;
        enabled = true;
        Update();
    }
    /// <summary>Back to the start of its current direction (factor 0 forward, 1 in reverse), delay to run again.</summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = amountPerDelta < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }
    public void Toggle()
    {
        if (mFactor > 0f) mAmountPerDelta = -amountPerDelta;
        else mAmountPerDelta = Mathf.Abs(amountPerDelta);
        enabled = true;
    }
    public virtual void SetStartToCurrentValue() { }
    public virtual void SetEndToCurrentValue() { }
    /// <summary>Sets the tweened value for the eased factor (a bare UITweener, as on a placeholder, tweens nothing).</summary>
    protected virtual void OnUpdate(float factor, bool isFinished) { }

    /// <summary>Gets (or adds) a T on go set to run once over duration from now.</summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = NGUIFind.On<T>(go);
        if (comp != null && comp.tweenGroup != 0)
        {
            comp = null;
            foreach (T t in go.GetComponents<T>()) if (t != null && t.tweenGroup == 0) { comp = t; break; }
        }
        if (comp == null) comp = go.AddComponent<T>();
        if (comp == null) return null;
        // Begin here leaves delay as it was and keeps any earlier onFinished delegates, unlike
        // NGUI, which sets delay to 0 and clears onFinished. So a reused tween can start late and
        // run old finish callbacks.
        comp.mStarted = false;
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
        comp.style = Style.Once;
        comp.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
        comp.mEventReceiver = null;
        comp.callWhenFinished = null;
        comp.enabled = true;
        return comp;
    }
}

/// <summary>Tweens the alpha of the UIRect (widget or panel) on its object.</summary>
public class TweenAlpha : UITweener
{
    [Range(0f, 1f)] public float from = 1f;
    [Range(0f, 1f)] public float to = 1f;
    [NonSerialized] float mAlpha = 1f;

    UIRect Rect()
    {
        UIRect r = NGUIFind.On<UIRect>(gameObject);
        if (r == null) { UIRect[] a = GetComponentsInChildren<UIRect>(true); if (a.Length > 0) r = a[0]; }
        return r;
    }
    public float value
    {
        get { UIRect r = Rect(); return r != null ? r.alpha : mAlpha; }
        set { UIRect r = Rect(); if (r != null) r.alpha = value; mAlpha = value; }
    }
    /// <summary>
    /// Mathf.LerpUnclamped lets an eased factor past 0 or 1 push alpha outside from..to, for
    /// example when an animation curve overshoots. NGUI's TweenAlpha uses Mathf.Lerp, which clamps.
    /// </summary>
    protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.LerpUnclamped(from, to, factor); }
    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }
    public override void SetStartToCurrentValue() { from = value; }
    public override void SetEndToCurrentValue() { to = value; }
}

/// <summary>Tweens the color of the widget (or light, or renderer material) on its object.</summary>
public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;
    [NonSerialized] Color mColor = Color.white;

    public Color value
    {
        // The getter never reads a Renderer's material colour, though the setter writes it. On an
        // object with only a Renderer, Begin starts from the last colour this component set (white
        // at first) rather than the material's colour, as NGUI does.
        get
        {
            UIWidget w = NGUIFind.On<UIWidget>(gameObject);
            if (w != null) return w.color;
            Light l = NGUIFind.On<Light>(gameObject);
            return l != null ? l.color : mColor;
        }
        set
        {
            mColor = value;
            UIWidget w = NGUIFind.On<UIWidget>(gameObject);
            if (w != null) { w.color = value; return; }
            Light l = NGUIFind.On<Light>(gameObject);
            if (l != null) { l.color = value; return; }
            Renderer r = NGUIFind.On<Renderer>(gameObject);
            if (r != null && r.material != null) r.material.color = value;
        }
    }
    protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }
    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = Begin<TweenColor>(go, duration);
        comp.from = comp.value;
        comp.to = color;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }
    public override void SetStartToCurrentValue() { from = value; }
    public override void SetEndToCurrentValue() { to = value; }
}

/// <summary>Tweens the object's local (or world) position.</summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public bool worldSpace;

    public Vector3 value
    {
        get { return worldSpace ? transform.position : transform.localPosition; }
        // The position is always written straight to the transform. NGUI moves an anchored UIRect
        // through its anchors instead when worldSpace is off.
        set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
    }
    protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos) { return Begin(go, duration, pos, false); }
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.worldSpace = worldSpace;
        comp.from = comp.value;
        comp.to = pos;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }
    public override void SetStartToCurrentValue() { from = value; }
    public override void SetEndToCurrentValue() { to = value; }
}

/// <summary>Tweens the object's local scale.</summary>
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;
    public bool updateTable;

    public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }
    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
        // When no UITable is found above the object, updateTable stays on and the search repeats
        // every frame. NGUI turns updateTable off in that case.
        if (updateTable) { UITable t = NGUIFind.Up<UITable>(transform); if (t != null) t.repositionNow = true; }
    }
    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = comp.value;
        comp.to = scale;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }
    public override void SetStartToCurrentValue() { from = value; }
    public override void SetEndToCurrentValue() { to = value; }
}
