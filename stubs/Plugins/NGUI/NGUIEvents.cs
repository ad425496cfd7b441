// Stand-in for NGUI (Tasharen): EventDelegate, UICamera's event state with a headless tap/press driver, and a text dump of the screen (NGUIDump); not NGUI's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>A call to a method: either a C# callback or a target component + method name (+ parameters), as a scene wires a button.</summary>
[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [Serializable]
    public class Parameter
    {
        public UnityEngine.Object obj;
        public string field;
        [NonSerialized] object mValue;
        [NonSerialized] public Type expectedType = typeof(void);

        public Parameter() { }
        public Parameter(UnityEngine.Object obj, string field) { this.obj = obj; this.field = field; }
        public Parameter(object val) { mValue = val; }

        /// <summary>A set value, else obj's field/property named 'field', else obj itself.</summary>
        public object value
        {
            get
            {
                if (mValue != null) return mValue;
                if (obj != null && !string.IsNullOrEmpty(@field))
                {
                    Type t = obj.GetType();
                    const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                    PropertyInfo p = t.GetProperty(@field, f);
                    if (p != null) return p.GetValue(obj, null);
                    FieldInfo fi = t.GetField(@field, f);
                    if (fi != null) return fi.GetValue(obj);
                }
                return obj;
            }
            set { mValue = value; }
        }
        public Type type { get { object v = value; return v != null ? v.GetType() : expectedType == typeof(void) ? typeof(void) : expectedType; } }
    }

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    [SerializeField] Parameter[] mParameters;
    public bool oneShot;
    Callback mCachedCallback;
    bool mRawDelegate;

    public EventDelegate() { }
    public EventDelegate(Callback call) { Set(call); }
    public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

    public MonoBehaviour target { get { return mTarget; } set { mTarget = value; mCachedCallback = null; mRawDelegate = false; mParameters = null; } }
    public string methodName { get { return mMethodName; } set { mMethodName = value; mCachedCallback = null; mRawDelegate = false; mParameters = null; } }
    public Parameter[] parameters
    {
        get
        {
            if (mParameters == null && mTarget != null && !string.IsNullOrEmpty(mMethodName))
            {
                MethodInfo m = FindMethod(mTarget.GetType(), mMethodName, -1);
                if (m != null) mParameters = m.GetParameters().Select(p => new Parameter { expectedType = p.ParameterType }).ToArray();
            }
            return mParameters ?? (mParameters = new Parameter[0]);
        }
    }
    public bool isValid { get { return (mRawDelegate && mCachedCallback != null) || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); } }
    public bool isEnabled
    {
        get
        {
            if (mRawDelegate && mCachedCallback != null) return true;
            if (mTarget == null) return false;
            return mTarget.enabled;
        }
    }

    public void Set(Callback call)
    {
        Clear();
        if (call == null) return;
        MonoBehaviour mb = call.Target as MonoBehaviour;
        if (ReferenceEquals(mb, null)) { mRawDelegate = true; mCachedCallback = call; }
        else { mTarget = mb; mMethodName = call.Method.Name; mCachedCallback = call; }
    }
    public void Set(MonoBehaviour target, string methodName) { Clear(); mTarget = target; mMethodName = methodName; }
    public void Clear() { mTarget = null; mMethodName = null; mRawDelegate = false; mCachedCallback = null; mParameters = null; }

    static MethodInfo FindMethod(Type type, string name, int argCount)
    {
        const BindingFlags f = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        MethodInfo first = null;
        for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(f | BindingFlags.DeclaredOnly))
            {
                if (m.Name != name || m.IsGenericMethodDefinition) continue;
                int n = m.GetParameters().Length;
                if (argCount < 0 ? n == 0 : n == argCount) return m;
                if (first == null) first = m;
            }
        return first;
    }
    static object Convert(object v, Type t)
    {
        if (t == typeof(void) || t.IsInstanceOfType(v)) return v;
        if (v == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
        if (v is Component && t == typeof(GameObject)) return ((Component)v).gameObject;
        if (v is GameObject && typeof(Component).IsAssignableFrom(t)) return ((GameObject)v).GetComponent(t);
        if (t.IsEnum) return v is string ? Enum.Parse(t, (string)v, true) : Enum.ToObject(t, v);
        if (v is IConvertible && typeof(IConvertible).IsAssignableFrom(t)) return System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        return v;
    }

    /// <summary>Calls the method; false if there is nothing to call. Exceptions are logged (thrown when Engine.ThrowExceptions).</summary>
    public bool Execute()
    {
        if (mRawDelegate && mCachedCallback != null) { mCachedCallback(); return true; }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
        // a copy made by Instantiate keeps its delegate's old target: call the copy's own method instead
        if (mCachedCallback != null && ReferenceEquals(mCachedCallback.Target, mTarget)) { mCachedCallback(); return true; }
        Parameter[] ps = mParameters;
        MethodInfo m = FindMethod(mTarget.GetType(), mMethodName, ps != null ? ps.Length : -1);
        if (m == null) { Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType()); return false; }
        ParameterInfo[] pis = m.GetParameters();
        var args = new object[pis.Length];
        for (int i = 0; i < pis.Length; i++)
            args[i] = Convert(ps != null && i < ps.Length ? ps[i].value : (pis[i].HasDefaultValue ? pis[i].DefaultValue : null), pis[i].ParameterType);
        try { m.Invoke(m.IsStatic ? null : mTarget, args); }
        catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }   // its own stack kept
        return true;
    }

    public override string ToString()
    {
        if (mTarget != null) return mTarget.GetType().Name + "/" + mMethodName;
        return mRawDelegate && mCachedCallback != null ? mCachedCallback.Method.Name : "[delegate]";
    }
    public override bool Equals(object obj)
    {
        if (obj == null) return !isValid;
        Callback cb = obj as Callback;
        if (cb != null)
        {
            if (cb.Equals(mCachedCallback)) return true;
            MonoBehaviour mb = cb.Target as MonoBehaviour;
            return !ReferenceEquals(mb, null) && mTarget == mb && mMethodName == cb.Method.Name;
        }
        EventDelegate ed = obj as EventDelegate;
        if (ed == null) return false;
        if (ReferenceEquals(ed, this)) return true;
        if (mRawDelegate || ed.mRawDelegate) return mCachedCallback != null && mCachedCallback.Equals(ed.mCachedCallback);
        return mTarget == ed.mTarget && mMethodName == ed.mMethodName;
    }
    public override int GetHashCode() { return 0; }

    // ---- lists ----
    /// <summary>Runs every delegate of the list in order; one-shot ones are removed after running.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count;)
        {
            EventDelegate del = list[i];
            if (del != null)
            {
                try { del.Execute(); }
                catch (Exception e) when (!Engine.ThrowExceptions) { Debug.LogException(e); }
                if (i >= list.Count) break;
                if (list[i] != del) continue;
                if (del.oneShot) { list.RemoveAt(i); continue; }
            }
            ++i;
        }
    }
    public static bool IsValid(List<EventDelegate> list)
    {
        if (list != null) foreach (EventDelegate d in list) if (d != null && d.isValid) return true;
        return false;
    }
    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        var d = new EventDelegate(callback);
        list.Clear();
        list.Add(d);
        return d;
    }
    public static void Set(List<EventDelegate> list, EventDelegate del) { if (list != null) { list.Clear(); list.Add(del); } }
    public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null) return null;
        foreach (EventDelegate d in list) if (d != null && d.Equals(callback)) return d;
        var ed = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(ed);
        return ed;
    }
    public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev != null && ev.oneShot); }
    public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
    {
        if (list == null || ev == null) return;
        if (ev.mRawDelegate || ev.mTarget == null || string.IsNullOrEmpty(ev.mMethodName)) { if (ev.mCachedCallback != null) Add(list, ev.mCachedCallback, oneShot); return; }
        foreach (EventDelegate d in list) if (d != null && d.Equals(ev)) return;
        var copy = new EventDelegate(ev.mTarget, ev.mMethodName) { oneShot = oneShot, mCachedCallback = ev.mCachedCallback };
        if (ev.mParameters != null) copy.mParameters = ev.mParameters.ToArray();
        list.Add(copy);
    }
    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; i++) if (list[i] != null && list[i].Equals(callback)) { list.RemoveAt(i); return true; }
        return false;
    }
    public static bool Remove(List<EventDelegate> list, EventDelegate ev)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; i++) if (list[i] != null && list[i].Equals(ev)) { list.RemoveAt(i); return true; }
        return false;
    }

    /// <summary>Headless driver: calls methodName with args on the first script of go that has it, as a scene's EventDelegate would. False if none has it.</summary>
    public static bool Fire(GameObject go, string methodName, params object[] args)
    {
        if (go == null) return false;
        int n = args != null ? args.Length : 0;
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
        {
            if (FindMethod(mb.GetType(), methodName, n) == null) continue;
            var ed = new EventDelegate(mb, methodName);
            ed.mParameters = (args ?? new object[0]).Select(a => new Parameter(a)).ToArray();
            return ed.Execute();
        }
        return false;
    }
}

/// <summary>NGUI's event system. Headless: no rays; Tap/Press/Release send the messages a touch of an object sends.</summary>
[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
    public enum ControlScheme { Mouse, Touch, Controller }
    public enum ClickNotification { None, Always, BasedOnDelta }
    public enum EventType { World_3D, UI_3D, World_2D, UI_2D }

    public class MouseOrTouch
    {
        public Vector2 pos, lastPos, delta, totalDelta;
        public Camera pressedCam;
        public GameObject last, current, pressed, dragged;
        public float pressTime, clickTime;
        public ClickNotification clickNotification = ClickNotification.Always;
        public bool touchBegan = true, pressStarted, dragStarted;
        public float deltaTime { get { return Time.unscaledTime - pressTime; } }
        public bool isOverUI { get { return current != null; } }
    }

    public static List<UICamera> list = new List<UICamera>();
    public static UICamera current;
    public static Camera currentCamera;
    public static MouseOrTouch currentTouch;
    public static int currentTouchID = -100;
    public static ControlScheme currentScheme = ControlScheme.Touch;
    public static KeyCode currentKey = KeyCode.None;
    public static Vector2 lastTouchPosition = Vector2.zero;
    public static Vector3 lastWorldPosition = Vector3.zero;
    public static RaycastHit lastHit;
    public static bool isDragging;
    public static GameObject hoveredObject;
    public static GameObject fallThrough;
    public static GameObject genericEventHandler;
    public static bool showTooltips = true;
    /// <summary>
    /// At most one press is tracked in this stub, so this is only ever 0 or 1. NGUI counts every
    /// active touch and pressed mouse button.
    /// </summary>
    public static int touchCount { get { return s_Pressed != null ? 1 : 0; } }
    /// <summary>
    /// Fixed at 0 in this stub, since no drag is simulated. NGUI counts the touches that are
    /// currently being dragged.
    /// </summary>
    public static int dragCount { get { return 0; } }
    static GameObject s_Selected;
    static MouseOrTouch s_Pressed;

    public EventType eventType = EventType.UI_3D;
    public LayerMask eventReceiverMask = -1;
    public bool useMouse = true, useTouch = true, allowMultiTouch = true, useKeyboard = true, useController = true;
    public bool stickyTooltip = true;
    public float tooltipDelay = 1f;
    public float mouseDragThreshold = 4f, mouseClickThreshold = 10f, touchDragThreshold = 40f, touchClickThreshold = 40f;
    public float rangeDistance = -1f;
    public string scrollAxisName = "Mouse ScrollWheel", verticalAxisName = "Vertical", horizontalAxisName = "Horizontal";
    public KeyCode submitKey0 = KeyCode.Return, submitKey1 = KeyCode.JoystickButton0, cancelKey0 = KeyCode.Escape, cancelKey1 = KeyCode.JoystickButton1;

    public Camera cachedCamera { get { return NGUIFind.On<Camera>(gameObject); } }
    public static UICamera eventHandler { get { foreach (UICamera c in list) if (c != null && c.enabled && c.gameObject.activeInHierarchy) return c; return null; } }
    public static Camera mainCamera { get { UICamera c = eventHandler; return c != null ? c.cachedCamera : null; } }
    public static bool inputHasFocus { get { return s_Selected != null && s_Selected.activeInHierarchy && NGUIFind.On<UIInput>(s_Selected) != null; } }
    public static bool isOverUI { get { return hoveredObject != null; } }

    /// <summary>The selected object: changing it sends OnSelect(false) to the old one and OnSelect(true) to the new one.</summary>
    public static GameObject selectedObject
    {
        get { return s_Selected != null && s_Selected.activeInHierarchy ? s_Selected : null; }
        set
        {
            if (s_Selected == value) return;
            GameObject old = s_Selected;
            s_Selected = null;
            if (old != null) Notify(old, "OnSelect", false);
            s_Selected = value;
            if (value != null) Notify(value, "OnSelect", true);
        }
    }

    void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    void OnDisable() { list.Remove(this); }

    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        if (genericEventHandler != null && genericEventHandler != go) genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }
    public static bool IsPressed(GameObject go) { return s_Pressed != null && s_Pressed.pressed == go; }
    public static bool IsHighlighted(GameObject go) { return hoveredObject == go; }

    /// <summary>Whether a touch would reach go: active, not a disabled button, and any collider it has enabled.</summary>
    public static bool CanTouch(GameObject go)
    {
        if (go == null || !go.activeInHierarchy) return false;
        foreach (UIButton b in go.GetComponents<UIButton>()) if (!b.isEnabled) return false;
        Collider[] cs = go.GetComponents<Collider>();
        return cs.Length == 0 || cs.Any(c => c.enabled);
    }
    static void Begin(MouseOrTouch t)
    {
        current = eventHandler;
        currentCamera = current != null ? current.cachedCamera : Camera.main;
        currentScheme = ControlScheme.Touch;
        currentTouchID = 0;
        currentTouch = t;
    }
    static void End() { currentTouch = null; currentTouchID = -100; current = null; }

    /// <summary>Headless: a finger goes down on go (hover, select, OnPress(true)). False if go can't be touched.</summary>
    public static bool Press(GameObject go)
    {
        if (!CanTouch(go)) return false;
        var t = new MouseOrTouch { current = go, pressed = go, last = go, pressTime = Time.unscaledTime, pressStarted = true, pressedCam = Camera.main };
        s_Pressed = t;
        Begin(t);
        try
        {
            hoveredObject = go;
            if (go != s_Selected) selectedObject = go;
            Notify(go, "OnPress", true);
        }
        finally { End(); }
        return true;
    }
    /// <summary>Headless: the finger lifts (OnPress(false) to the pressed object, then OnClick to it if click and it is still touchable).</summary>
    public static bool Release(GameObject go, bool click)
    {
        MouseOrTouch t = s_Pressed != null && (go == null || s_Pressed.pressed == go) ? s_Pressed : null;
        if (t == null) { if (!CanTouch(go)) return false; t = new MouseOrTouch { current = go, pressed = go, last = go, pressTime = Time.unscaledTime }; }
        s_Pressed = null;
        GameObject pressed = t.pressed;
        Begin(t);
        try
        {
            t.touchBegan = false;
            Notify(pressed, "OnPress", false);
            if (click && t.clickNotification != ClickNotification.None && CanTouch(pressed))
            {
                t.clickTime = Time.unscaledTime;
                Notify(pressed, "OnClick", null);
            }
        }
        finally { End(); }
        return true;
    }
    /// <summary>Headless driver: what NGUI does on a touch of go - OnPress(true), OnPress(false), OnClick. False (nothing sent) if go is inactive or a disabled button.</summary>
    public static bool Tap(GameObject go) { return Press(go) && Release(go, true); }
    public static void Reset() { End(); s_Pressed = null; s_Selected = null; hoveredObject = null; isDragging = false; }
}

/// <summary>Headless screen: a text dump of the active hierarchy with each widget's state (and the gizmos its scripts draw).</summary>
public static class NGUIDump
{
    /// <summary>Every active root object, in scene order.</summary>
    public static string Dump()
    {
        var sb = new StringBuilder();
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
            if (go.transform.parent == null) Walk(go, 0, sb);
        return sb.ToString();
    }
    /// <summary>root and its active descendants, indented two spaces a level: "name  state..." per line.</summary>
    public static string Dump(GameObject root)
    {
        var sb = new StringBuilder();
        if (root != null) Walk(root, 0, sb);
        return sb.ToString();
    }
    static void Walk(GameObject go, int depth, StringBuilder sb)
    {
        if (!go.activeInHierarchy) return;
        sb.Append(' ', depth * 2).Append(go.name);
        string st = State(go);
        if (st.Length > 0) sb.Append(' ').Append(st);
        sb.Append('\n');
        foreach (string g in Gizmos.Drawn(go)) sb.Append(' ', depth * 2 + 2).Append("gizmo ").Append(g).Append('\n');   // the Scene view's gizmos
        foreach (Transform c in go.transform) Walk(c.gameObject, depth + 1, sb);
    }
    static string F(float v) { return v.ToString("0.##", CultureInfo.InvariantCulture); }
    static string Q(string s) { return "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n") + "\""; }
    /// <summary>The widget state of one object ("" if it has none).</summary>
    public static string State(GameObject go)
    {
        var parts = new List<string>();
        foreach (Component c in go.GetComponents<Component>())
        {
            Behaviour b = c as Behaviour;
            if (b != null && !b.enabled && !(c is UIButton)) continue;
            if (c is UILabel) parts.Add("label=" + Q(((UILabel)c).text));
            else if (c is UISprite)
            {
                UISprite s = (UISprite)c;
                parts.Add("sprite=" + (string.IsNullOrEmpty(s.spriteName) ? "-" : s.spriteName));
                if (s.type == UIBasicSprite.Type.Filled || s.fillAmount < 1f) parts.Add("fill=" + F(s.fillAmount));
            }
            else if (c is UITexture) { Texture t = ((UITexture)c).mainTexture; parts.Add("texture=" + (t != null ? t.name : "-")); }
            else if (c is UIPanel) { if (((UIPanel)c).alpha < 1f) parts.Add("panelAlpha=" + F(((UIPanel)c).alpha)); }
            else if (c is UIToggle) parts.Add("toggle=" + (((UIToggle)c).value ? "on" : "off"));
            else if (c is UISlider) parts.Add("slider=" + F(((UISlider)c).value));
            else if (c is UIProgressBar) parts.Add("progress=" + F(((UIProgressBar)c).value));
            else if (c is UIInput) parts.Add("input=" + Q(((UIInput)c).value));
            else if (c is UIButton) parts.Add(((UIButton)c).isEnabled ? "button" : "button=off");
            UIWidget w = c as UIWidget;
            if (w != null && w.alpha < 1f) parts.Add("alpha=" + F(w.alpha));
        }
        return string.Join(" ", parts);
    }
}
