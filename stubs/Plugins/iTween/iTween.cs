// Stand-in for iTween (Pixelplacement): headless tweens run by an iTween component on the target, frame by frame; not iTween's code.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each call adds an iTween component to the target that tweens it over the following frames (Update), honouring
/// "time"/"speed"/"delay"/"easetype"/"looptype"/"islocal"/"path" and the "onstart"/"onupdate"/"oncomplete" callbacks
/// (method name, "...target" GameObject, "...params" argument; sent with SendMessage). A new tween of the same kind
/// replaces a running one on the same object. Stop(go) removes them.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuart,
        easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, bounce, easeInBounce, easeOutBounce, easeInOutBounce,
        easeInBack, easeOutBack, easeInOutBack, elastic, easeInElastic, easeOutElastic, easeInOutElastic, punch
    }
    public enum LoopType { none, loop, pingPong }

    /// <summary>
    /// iTween keeps this default in iTween.Defaults.easeType; this stub holds it in a field of
    /// iTween itself, with the same easeOutExpo value.
    /// </summary>
    public static EaseType DefaultEaseType = EaseType.easeOutExpo;

    // ---- state of one tween ----
    public string type, method;
    public float time = 1f, delay;
    public EaseType easeType = DefaultEaseType;
    public LoopType loopType = LoopType.none;
    public bool isRunning, isPaused;
    Hashtable m_Args = new Hashtable();
    float m_Elapsed, m_Waited;
    bool m_Reverse, m_Started, m_Local;
    Vector3 m_From, m_To;
    Vector3[] m_Path;
    Color m_ColorFrom, m_ColorTo;
    Vector4 m_ValueFrom, m_ValueTo;
    int m_ValueKind; // 0 float, 2 Vector2, 3 Vector3, 4 Color

    // ---- public API ----
    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0) { Debug.LogError("Tween Error: Hash requires an even number of arguments!"); return null; }
        for (int i = 0; i < args.Length - 1; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", "to", args); }
    public static void MoveBy(GameObject target, Vector3 amount, float time) { Launch(target, "move", "by", Hash("amount", amount, "time", time)); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, "move", "by", args); }
    public static void RotateTo(GameObject target, Vector3 rotation, float time) { RotateTo(target, Hash("rotation", rotation, "time", time)); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, "rotate", "to", args); }
    public static void RotateAdd(GameObject target, Vector3 amount, float time) { RotateAdd(target, Hash("amount", amount, "time", time)); }
    public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, "rotate", "add", args); }
    public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", "to", args); }
    public static void ShakePosition(GameObject target, Vector3 amount, float time) { ShakePosition(target, Hash("amount", amount, "time", time)); }
    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, "shake", "position", args); }
    /// <summary>
    /// Nothing checks the arguments here. iTween's ValueTo logs an error and starts nothing when
    /// "onupdate", "from" or "to" is missing. Here the tween runs anyway, and when "from" is absent
    /// or a number, an absent "from" or "to" counts as 0 in Begin.
    /// </summary>
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, "value", "to", args); }

    public static void Stop(GameObject target) { Stop(target, false); }
    public static void Stop(GameObject target, bool includechildren)
    {
        if (target == null) return;
        foreach (iTween t in target.GetComponents<iTween>()) t.Dispose();
        if (includechildren) foreach (Transform child in target.transform) Stop(child.gameObject, true);
    }
    public static int Count(GameObject target) { return target == null ? 0 : target.GetComponents<iTween>().Length; }

    /// <summary>Draws nothing (no renderer); kept for the editor path tool.</summary>
    public static void DrawPath(Transform[] path, Color color) { }
    /// <summary>
    /// Like the Transform overload, this draws nothing, where iTween draws the path as a curve with
    /// Gizmos.
    /// </summary>
    public static void DrawPath(Vector3[] path, Color color) { }

    // ---- launching ----
    static void Launch(GameObject target, string type, string method, Hashtable args)
    {
        // A null target is logged and nothing is started; iTween's own Launch calls AddComponent
        // on the target and so fails on null.
        if (target == null) { Debug.LogError("iTween: target is null"); return; }
        var clean = new Hashtable();
        if (args != null)
            foreach (DictionaryEntry e in args)
            {
                object v = e.Value;
                if (v is int || v is double || v is long) v = Convert.ToSingle(v);
                clean[e.Key.ToString().ToLowerInvariant()] = v;
            }
        if (type != "value")
            foreach (iTween old in target.GetComponents<iTween>())
                if (old.type == type) old.Dispose();
        iTween t = target.AddComponent<iTween>();
        t.type = type; t.method = method; t.m_Args = clean;
        t.time = Num(clean, "time", 1f);
        t.delay = Num(clean, "delay", 0f);
        t.easeType = Ease(clean["easetype"]);
        if (clean["looptype"] is LoopType) t.loopType = (LoopType)clean["looptype"];
        else if (clean["looptype"] is string) Enum.TryParse((string)clean["looptype"], true, out t.loopType);
        t.m_Local = clean["islocal"] is bool ? (bool)clean["islocal"] : (type == "scale");
        t.isRunning = true;
    }

    static float Num(Hashtable a, string key, float def) { object v = a[key]; return v == null ? def : Convert.ToSingle(v); }
    static EaseType Ease(object v)
    {
        if (v is EaseType) return (EaseType)v;
        EaseType e;
        if (v is string && Enum.TryParse(((string)v).Trim(), true, out e)) return e;
        return DefaultEaseType;
    }

    void Dispose() { isRunning = false; Destroy(this); }

    // ---- running ----
    void Update()
    {
        if (!isRunning || isPaused) return;
        float dt = m_Args["ignoretimescale"] is bool && (bool)m_Args["ignoretimescale"] ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!m_Started)
        {
            m_Waited += dt;
            if (m_Waited + 1e-5f < delay) return;
            dt = m_Waited - delay;
            Begin();
            if (!isRunning) return;
        }
        m_Elapsed += dt;
        float p = time <= 0f ? 1f : Mathf.Clamp01(m_Elapsed / time);
        Apply(m_Reverse ? 1f - p : p);
        if (type != "value") Callback("onupdate", null);
        if (p < 1f || !isRunning) return;
        switch (loopType)
        {
            case LoopType.loop: m_Elapsed = 0f; break;
            case LoopType.pingPong: m_Elapsed = 0f; m_Reverse = !m_Reverse; break;
            default:
                isRunning = false;
                Callback("oncomplete", null);
                Destroy(this);
                break;
        }
    }

    void Begin()
    {
        m_Started = true;
        Transform tr = transform;
        switch (type)
        {
            case "move":
                m_From = m_Local ? tr.localPosition : tr.position;
                // Only "path" and "movetopath" shape the path here. The "orienttopath",
                // "looktarget" and "lookahead" arguments, which iTween's MoveTo uses to turn the
                // object along the path, are ignored.
                object path = m_Args["path"];
                if (path != null)
                {
                    var pts = new List<Vector3>();
                    foreach (object o in (IEnumerable)path)
                        pts.Add(o is Transform ? (m_Local ? ((Transform)o).localPosition : ((Transform)o).position) : (Vector3)o);
                    if (!(m_Args["movetopath"] is bool) || (bool)m_Args["movetopath"])
                        if (pts.Count == 0 || pts[0] != m_From) pts.Insert(0, m_From);
                    m_Path = pts.ToArray();
                    m_To = m_Path[m_Path.Length - 1];
                }
                else if (method == "by") m_To = m_From + Vec(m_Args["amount"], Vector3.zero);
                else m_To = Target(m_Args["position"], m_From, t => m_Local ? t.localPosition : t.position);
                break;
            case "rotate":
                m_From = m_Local ? tr.localEulerAngles : tr.eulerAngles;
                if (method == "add") m_To = m_From + Vec(m_Args["amount"], Vector3.zero);
                else
                {
                    m_To = Target(m_Args["rotation"], m_From, t => m_Local ? t.localEulerAngles : t.eulerAngles);
                    m_To = new Vector3(m_From.x + Mathf.DeltaAngle(m_From.x, m_To.x), m_From.y + Mathf.DeltaAngle(m_From.y, m_To.y), m_From.z + Mathf.DeltaAngle(m_From.z, m_To.z));
                }
                break;
            case "scale":
                m_From = tr.localScale;
                m_To = Target(m_Args["scale"], m_From, t => t.localScale);
                break;
            case "shake":
                m_From = m_Local ? tr.localPosition : tr.position;
                m_To = Target(m_Args["amount"], Vector3.zero, t => t.position);
                break;
            case "value":
                object from = m_Args["from"], to = m_Args["to"];
                if (from is Color) { m_ValueKind = 4; m_ColorFrom = (Color)from; m_ColorTo = (Color)to; }
                else if (from is Vector3) { m_ValueKind = 3; m_ValueFrom = (Vector3)from; m_ValueTo = (Vector3)to; }
                else if (from is Vector2) { m_ValueKind = 2; m_ValueFrom = (Vector2)from; m_ValueTo = (Vector2)to; }
                else { m_ValueKind = 0; m_ValueFrom = new Vector4(Num(m_Args, "from", 0f), 0, 0, 0); m_ValueTo = new Vector4(Num(m_Args, "to", 0f), 0, 0, 0); }
                break;
        }
        object speed = m_Args["speed"];
        if (speed != null && Convert.ToSingle(speed) > 0f)
        {
            float dist = type == "value" ? (m_ValueKind == 4 ? 1f : (m_ValueTo - m_ValueFrom).magnitude) : Vector3.Distance(m_From, m_To);
            if (m_Path != null) { dist = 0f; for (int i = 1; i < m_Path.Length; i++) dist += Vector3.Distance(m_Path[i - 1], m_Path[i]); }
            time = dist / Convert.ToSingle(speed);
        }
        Callback("onstart", null);
    }

    /// <summary>The target value: explicit Vector3/Transform, else the "x"/"y"/"z" keys over the current value.</summary>
    Vector3 Target(object v, Vector3 current, Func<Transform, Vector3> ofTransform)
    {
        if (v is Transform) return ofTransform((Transform)v);
        if (v is Vector3) return (Vector3)v;
        if (v is Vector2) return (Vector2)v;
        return new Vector3(Num(m_Args, "x", current.x), Num(m_Args, "y", current.y), Num(m_Args, "z", current.z));
    }
    static Vector3 Vec(object v, Vector3 def) { return v is Vector3 ? (Vector3)v : v is Vector2 ? (Vector3)(Vector2)v : def; }

    void Apply(float p)
    {
        float e = Evaluate(easeType, p);
        Transform tr = transform;
        switch (type)
        {
            case "move":
                Vector3 pos = m_Path != null ? OnPath(m_Path, e) : Vector3.LerpUnclamped(m_From, m_To, e);
                if (m_Local) tr.localPosition = pos; else tr.position = pos;
                break;
            case "rotate":
                Vector3 rot = Vector3.LerpUnclamped(m_From, m_To, e);
                if (m_Local) tr.localEulerAngles = rot; else tr.eulerAngles = rot;
                break;
            case "scale":
                tr.localScale = Vector3.LerpUnclamped(m_From, m_To, e);
                break;
            case "shake":
                float k = 1f - p;
                Vector3 off = p >= 1f ? Vector3.zero : new Vector3(UnityEngine.Random.Range(-m_To.x, m_To.x) * k, UnityEngine.Random.Range(-m_To.y, m_To.y) * k, UnityEngine.Random.Range(-m_To.z, m_To.z) * k);
                if (m_Local) tr.localPosition = m_From + off; else tr.position = m_From + off;
                break;
            case "value":
                object value;
                if (m_ValueKind == 4) value = Color.LerpUnclamped(m_ColorFrom, m_ColorTo, e);
                else
                {
                    Vector4 v = m_ValueFrom + (m_ValueTo - m_ValueFrom) * e;
                    value = m_ValueKind == 3 ? (object)(Vector3)v : m_ValueKind == 2 ? (object)(Vector2)v : v.x;
                }
                Callback("onupdate", value);
                return;
        }
    }

    /// <summary>Catmull-Rom spline through the points, t in 0..1 over the whole path.</summary>
    static Vector3 OnPath(Vector3[] pts, float t)
    {
        if (pts.Length == 1) return pts[0];
        int sections = pts.Length - 1;
        int i = Mathf.Min(Mathf.FloorToInt(Mathf.Clamp01(t) * sections), sections - 1);
        if (t < 0f || t > 1f) i = t < 0f ? 0 : sections - 1;
        float u = t * sections - i;
        // The end sections reuse the first and last points as outer control points, whereas iTween
        // extrapolates an extra control point beyond each end, so the curve near the ends can
        // differ from iTween's.
        Vector3 a = pts[Math.Max(0, i - 1)], b = pts[i], c = pts[i + 1], d = pts[Math.Min(pts.Length - 1, i + 2)];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
    }

    void Callback(string key, object valueArg)
    {
        object name = m_Args[key];
        if (name == null) return;
        object targetObj = m_Args[key + "target"];
        GameObject target = targetObj is GameObject ? (GameObject)targetObj : targetObj is Component ? ((Component)targetObj).gameObject : gameObject;
        if (target == null) return;
        object arg = valueArg ?? m_Args[key + "params"];
        // A callback given as an Action or Action<object> is invoked here, where iTween only takes
        // a method name string and logs an error for anything else.
        if (name is string) target.SendMessage((string)name, arg, SendMessageOptions.DontRequireReceiver);
        else if (name is Action<object>) ((Action<object>)name)(arg);
        else if (name is Action) ((Action)name)();
    }

    // ---- easing (Penner's equations), t in 0..1 ----
    public static float Evaluate(EaseType ease, float t)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case EaseType.linear: return t;
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return -t * (t - 2f);
            case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeOutCubic: { float f = t - 1f; return f * f * f + 1f; }
            case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
            case EaseType.easeInQuart: return t * t * t * t;
            case EaseType.easeOutQuart: { float f = t - 1f; return 1f - f * f * f * f; }
            case EaseType.easeInOutQuart: { if (t < 0.5f) return 8f * t * t * t * t; float f = t - 1f; return 1f - 8f * f * f * f * f; }
            case EaseType.easeInQuint: return t * t * t * t * t;
            case EaseType.easeOutQuint: { float f = t - 1f; return 1f + f * f * f * f * f; }
            case EaseType.easeInOutQuint: { if (t < 0.5f) return 16f * t * t * t * t * t; float f = t - 1f; return 1f + 16f * f * f * f * f * f; }
            case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case EaseType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
            case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case EaseType.easeInOutExpo:
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f);
            case EaseType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
            case EaseType.easeOutCirc: { float f = t - 1f; return Mathf.Sqrt(1f - f * f); }
            case EaseType.easeInOutCirc: return t < 0.5f ? 0.5f * (1f - Mathf.Sqrt(1f - 4f * t * t)) : 0.5f * (Mathf.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
            case EaseType.spring: return t >= 1f ? 1f : (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
            case EaseType.easeInBounce: return 1f - Bounce(1f - t);
            case EaseType.bounce:
            case EaseType.easeOutBounce: return Bounce(t);
            case EaseType.easeInOutBounce: return t < 0.5f ? 0.5f * (1f - Bounce(1f - 2f * t)) : 0.5f * Bounce(2f * t - 1f) + 0.5f;
            case EaseType.easeInBack: return t * t * ((s + 1f) * t - s);
            case EaseType.easeOutBack: { float f = t - 1f; return f * f * ((s + 1f) * f + s) + 1f; }
            case EaseType.easeInOutBack:
            {
                const float s2 = s * 1.525f;
                float f = 2f * t;
                if (f < 1f) return 0.5f * f * f * ((s2 + 1f) * f - s2);
                f -= 2f; return 0.5f * (f * f * ((s2 + 1f) * f + s2) + 2f);
            }
            case EaseType.easeInElastic: return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
            case EaseType.elastic:
            case EaseType.easeOutElastic: return t <= 0f || t >= 1f ? t : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * 2f * Mathf.PI / 0.3f) + 1f;
            case EaseType.easeInOutElastic:
                if (t <= 0f || t >= 1f) return t;
                return t < 0.5f ? -0.5f * Mathf.Pow(2f, 20f * t - 10f) * Mathf.Sin((20f * t - 11.125f) * Mathf.PI / 4.5f)
                                : Mathf.Pow(2f, -20f * t + 10f) * Mathf.Sin((20f * t - 11.125f) * Mathf.PI / 4.5f) * 0.5f + 1f;
            case EaseType.punch: return t <= 0f || t >= 1f ? 0f : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * 2f * Mathf.PI / 0.3f);
        }
        return t;
    }
    static float Bounce(float t)
    {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
    }
}
