// Stand-in for NGUI (Tasharen): headless controls (buttons, toggles, progress bars, sliders, inputs, event triggers and listeners); not NGUI's code.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>Colors its target widget by state (normal, hover, pressed, disabled).</summary>
public class UIButtonColor : UIWidgetContainer
{
    public enum State { Normal, Hover, Pressed, Disabled }

    GameObject mTweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;
    public float duration = 0.2f;
    [NonSerialized] protected Color mDefaultColor = Color.white;
    [NonSerialized] protected bool mInitDone;
    [NonSerialized] protected UIWidget mWidget;
    [NonSerialized] protected State mState = State.Normal;

    public GameObject tweenTarget { get { return mTweenTarget != null ? mTweenTarget : gameObject; } set { mTweenTarget = value; mInitDone = false; } }
    public State state { get { return mState; } set { SetState(value, false); } }
    public Color defaultColor
    {
        get { if (!mInitDone) OnInit(); return mDefaultColor; }
        set { if (!mInitDone) OnInit(); mDefaultColor = value; State s = mState; mState = State.Disabled; SetState(s, false); }
    }
    public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

    protected virtual void Awake() { if (!mInitDone) OnInit(); }
    protected virtual void OnInit()
    {
        mInitDone = true;
        mWidget = NGUIFind.On<UIWidget>(tweenTarget);
        if (mWidget != null) mDefaultColor = mWidget.color;
    }
    protected UIWidget Widget() { if (!mInitDone) OnInit(); if (mWidget == null) { mWidget = NGUIFind.On<UIWidget>(tweenTarget); if (mWidget != null) mDefaultColor = mWidget.color; } return mWidget; }
    protected virtual void OnEnable() { if (mInitDone) SetState(isEnabled ? State.Normal : State.Disabled, true); }
    protected virtual void OnDisable() { if (mInitDone && mState != State.Disabled) SetState(State.Normal, true); }
    protected virtual void OnHover(bool isOver) { if (isEnabled) SetState(isOver ? State.Hover : State.Normal, false); }
    protected virtual void OnPress(bool isPressed) { if (isEnabled) SetState(isPressed ? State.Pressed : State.Normal, false); }
    public void ResetDefaultColor() { defaultColor = mDefaultColor; }
    /// <summary>
    /// Colors are set at once. Neither duration nor the instant flag is used. NGUI's UIButtonColor
    /// tweens the color with TweenColor over duration unless instant is set.
    /// </summary>
    public virtual void SetState(State state, bool instant)
    {
        if (!mInitDone) OnInit();
        mState = state;
        UIWidget w = Widget();
        if (w == null) return;
        switch (state)
        {
            case State.Hover: w.color = hover; break;
            case State.Pressed: w.color = pressed; break;
            case State.Disabled: w.color = disabledColor; break;
            default: w.color = mDefaultColor; break;
        }
    }
}

/// <summary>A clickable button: fires onClick on a click while enabled; swaps its sprite by state.</summary>
public class UIButton : UIButtonColor
{
    public static UIButton current;
    public bool dragHighlight;
    public string hoverSprite, pressedSprite, disabledSprite;
    public bool pixelSnap;
    public List<EventDelegate> onClick = new List<EventDelegate>();
    [SerializeField] string mNormalSprite;
    [SerializeField] bool mDisabled;

    public override bool isEnabled
    {
        get
        {
            if (!enabled || mDisabled) return false;
            Collider[] cs = GetComponents<Collider>();
            // With no Collider at all this stub counts the button as enabled, and it never looks
            // at a Collider2D. NGUI's UIButton reports false unless it has an enabled Collider or
            // Collider2D.
            if (cs.Length == 0) return true;
            foreach (Collider c in cs) if (c.enabled) return true;
            return false;
        }
        set
        {
            if (isEnabled == value) return;
            mDisabled = !value;
            foreach (Collider c in GetComponents<Collider>()) c.enabled = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }
    public string normalSprite
    {
        get { if (!mInitDone) OnInit(); return mNormalSprite; }
        set { if (!mInitDone) OnInit(); mNormalSprite = value; if (mState == State.Normal) SetSprite(value); }
    }
    protected override void OnInit()
    {
        base.OnInit();
        UISprite s = mWidget as UISprite;
        if (s != null && string.IsNullOrEmpty(mNormalSprite)) mNormalSprite = s.spriteName;
    }
    protected override void OnEnable() { if (!mInitDone) OnInit(); SetState(isEnabled ? State.Normal : State.Disabled, true); }
    protected virtual void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        try { EventDelegate.Execute(onClick); } finally { current = null; }
    }
    public override void SetState(State state, bool immediate)
    {
        base.SetState(state, immediate);
        switch (state)
        {
            case State.Normal: SetSprite(mNormalSprite); break;
            case State.Hover: SetSprite(string.IsNullOrEmpty(hoverSprite) ? mNormalSprite : hoverSprite); break;
            case State.Pressed: SetSprite(string.IsNullOrEmpty(pressedSprite) ? mNormalSprite : pressedSprite); break;
            case State.Disabled: SetSprite(string.IsNullOrEmpty(disabledSprite) ? mNormalSprite : disabledSprite); break;
        }
    }
    protected void SetSprite(string sp)
    {
        UISprite s = Widget() as UISprite;
        if (s != null && !string.IsNullOrEmpty(sp) && s.spriteName != sp) s.spriteName = sp;
    }
}

/// <summary>An on/off switch; toggles in the same non-zero group are exclusive.</summary>
public class UIToggle : UIWidgetContainer
{
    public delegate bool Validate(bool choice);
    public static List<UIToggle> list = new List<UIToggle>();
    public static UIToggle current;

    public int group;
    UIWidget mActiveSprite;
    public Animation activeAnimation { get; set; }
    public bool startsActive;
    public bool instantTween;
    public bool optionCanBeNone;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public Validate validator;
    [NonSerialized] bool mIsActive;
    [NonSerialized] bool mStarted;

    public UIWidget activeSprite { get { return mActiveSprite; } set { mActiveSprite = value; } }
    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted) startsActive = value;
            else if (group == 0 || value || optionCanBeNone || !mStarted) Set(value);
        }
    }
    [Obsolete("Use 'value' instead")] public bool isChecked { get { return value; } set { this.value = value; } }
    public bool isColliderEnabled
    {
        get
        {
            Collider[] cs = GetComponents<Collider>();
            if (cs.Length == 0) return true;
            foreach (Collider c in cs) if (c.enabled) return true;
            return false;
        }
    }

    /// <summary>The toggle of the group that is on, or null.</summary>
    public static UIToggle GetActiveToggle(int group)
    {
        foreach (UIToggle t in list) if (t != null && t.group == group && t.value) return t;
        return null;
    }

    void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    void OnDisable() { list.Remove(this); }
    void Start()
    {
        if (mStarted) return;
        mIsActive = !startsActive;
        mStarted = true;
        Set(startsActive);
    }
    void OnClick() { if (enabled && isColliderEnabled && UICamera.currentTouchID != -2) value = !value; }

    /// <summary>Sets the state: turns the group's other toggles off, shows/hides the active sprite, fires onChange with current set.</summary>
    public void Set(bool state)
    {
        if (validator != null && !validator(state)) return;
        if (!mStarted) { mIsActive = state; startsActive = state; if (mActiveSprite != null) mActiveSprite.alpha = state ? 1f : 0f; return; }
        if (mIsActive == state) return;
        if (group != 0 && state)
            foreach (UIToggle t in list.ToArray())
                if (t != this && t != null && t.group == group) t.Set(false);
        mIsActive = state;
        // The active sprite's alpha jumps straight to 1 or 0, instantTween is ignored and
        // activeAnimation is never played. NGUI tweens the alpha unless instantTween is set, and
        // plays activeAnimation.
        if (mActiveSprite != null) mActiveSprite.alpha = state ? 1f : 0f;
        if (current == null)
        {
            UIToggle tog = current;
            current = this;
            try { EventDelegate.Execute(onChange); } finally { current = tog; }
        }
    }
}

/// <summary>A value from 0 to 1 shown by a foreground widget; onChange fires on change with current set.</summary>
public class UIProgressBar : UIWidgetContainer
{
    public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
    public delegate void OnDragFinished();
    public static UIProgressBar current;

    UIWidget mFG;
    UIWidget mBG;
    Transform mThumb;
    [SerializeField] protected float mValue = 1f;
    [SerializeField] protected FillDirection mFill = FillDirection.LeftToRight;
    public int numberOfSteps;
    public OnDragFinished onDragFinished;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    public UIWidget foregroundWidget { get { return mFG; } set { mFG = value; ForceUpdate(); } }
    public UIWidget backgroundWidget { get { return mBG; } set { mBG = value; } }
    public Transform thumb { get { return mThumb; } set { mThumb = value; } }
    public FillDirection fillDirection { get { return mFill; } set { mFill = value; ForceUpdate(); } }
    public float value
    {
        get { return numberOfSteps > 1 ? Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue; }
        set
        {
            float before = this.value;
            mValue = Mathf.Clamp01(value);
            if (before == this.value) return;
            ForceUpdate();
            if (current == null && enabled && gameObject.activeInHierarchy)
            {
                current = this;
                try { EventDelegate.Execute(onChange); } finally { current = null; }
            }
        }
    }
    public float alpha
    {
        get { return mFG != null ? mFG.alpha : mBG != null ? mBG.alpha : 1f; }
        set { if (mFG != null) mFG.alpha = value; if (mBG != null) mBG.alpha = value; }
    }

    protected void Start()
    {
        if (current == null && onChange.Count > 0) { current = this; try { EventDelegate.Execute(onChange); } finally { current = null; } }
        ForceUpdate();
    }
    /// <summary>Shows the value: a filled sprite's fillAmount, else the foreground's width/height share of the background.</summary>
    public virtual void ForceUpdate()
    {
        // Only fillAmount is set, which draws only on a Filled sprite. The thumb and
        // backgroundWidget are never used. NGUI's UIProgressBar sets the drawRegion of other
        // foregrounds and moves the thumb to the value.
        if (mFG == null) return;
        float v = value;
        bool turn = mFill == FillDirection.RightToLeft || mFill == FillDirection.TopToBottom;
        UIBasicSprite s = mFG as UIBasicSprite;
        if (s != null && s.type == UIBasicSprite.Type.Filled)
        {
            s.fillDirection = mFill == FillDirection.LeftToRight || mFill == FillDirection.RightToLeft ? UIBasicSprite.FillDirection.Horizontal : UIBasicSprite.FillDirection.Vertical;
            s.invert = turn;
            s.fillAmount = v;
        }
        else if (s != null) s.fillAmount = v;
    }
}

/// <summary>
/// There is no drag or press handling, so the value changes only when code sets it. NGUI's UISlider
/// moves its value when its background or thumb is dragged.
/// </summary>
public class UISlider : UIProgressBar
{
    [Obsolete("Use 'value' instead")] public float sliderValue { get { return value; } set { this.value = value; } }
}

/// <summary>A text field: value (validated, limited), label display, onChange / onSubmit with current set.</summary>
public class UIInput : MonoBehaviour
{
    public enum InputType { Standard, AutoCorrect, Password }
    public enum Validation { None, Integer, Float, Alphanumeric, Username, Name, Filename }
    public enum KeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
    public enum OnReturnKey { Default, Submit, NewLine }
    public delegate char OnValidate(string text, int charIndex, char addedChar);

    public static UIInput current;
    public static UIInput selection;

    UILabel mLabel;
    public InputType inputType = InputType.Standard;
    public OnReturnKey onReturnKey = OnReturnKey.Default;
    public KeyboardType keyboardType = KeyboardType.Default;
    public bool hideInput;
    public bool selectAllTextOnFocus = true;
    public Validation validation = Validation.None;
    public int characterLimit;
    public string savedAs;
    public GameObject selectOnTab { get; set; }
    public Color activeTextColor = Color.white;
    public Color caretColor = new Color(1f, 1f, 1f, 0.8f);
    public Color selectionColor = new Color(1f, 223f / 255f, 141f / 255f, 0.5f);
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public OnValidate onValidate;
    [SerializeField] protected string mValue = "";
    [NonSerialized] protected string mDefaultText = "";
    [NonSerialized] protected Color mDefaultColor = Color.white;
    [NonSerialized] bool mDoInit = true;

    public UILabel label
    {
        get { if (mLabel == null) { UILabel[] a = GetComponentsInChildren<UILabel>(true); if (a.Length > 0) mLabel = a[0]; } return mLabel; }
        set { mLabel = value; mDoInit = true; }
    }
    public string defaultText { get { if (mDoInit) Init(); return mDefaultText; } set { if (mDoInit) Init(); mDefaultText = value ?? ""; UpdateLabel(); } }
    public Color defaultColor { get { if (mDoInit) Init(); return mDefaultColor; } set { mDefaultColor = value; } }
    public string value
    {
        get { if (mDoInit) Init(); return mValue; }
        set
        {
            if (mDoInit) Init();
            value = Validate(value ?? "");
            if (mValue == value) return;
            mValue = value;
            if (!isSelected) SaveToPlayerPrefs(value);
            UpdateLabel();
            ExecuteOnChange();
        }
    }
    [Obsolete("Use 'value' instead")] public string text { get { return value; } set { this.value = value; } }
    public bool isSelected
    {
        get { return selection == this; }
        set
        {
            if (!value) { if (isSelected) UICamera.selectedObject = null; }
            else UICamera.selectedObject = gameObject;
        }
    }
    public bool isFocused { get { return isSelected; } }

    protected void Init()
    {
        if (!mDoInit) return;
        mDoInit = false;
        UILabel l = label;
        if (l != null) { mDefaultText = l.text; mDefaultColor = l.color; }
    }
    protected virtual void Start()
    {
        if (mDoInit) Init();
        if (string.IsNullOrEmpty(mValue)) { if (!string.IsNullOrEmpty(savedAs) && PlayerPrefs.HasKey(savedAs)) value = PlayerPrefs.GetString(savedAs); }
        else UpdateLabel();
    }
    void OnSelect(bool isSelected)
    {
        if (isSelected) { if (mDoInit) Init(); selection = this; }
        else if (selection == this) { selection = null; SaveToPlayerPrefs(mValue); }
        UpdateLabel();
    }
    protected void SaveToPlayerPrefs(string val)
    {
        if (string.IsNullOrEmpty(savedAs)) return;
        if (string.IsNullOrEmpty(val)) PlayerPrefs.DeleteKey(savedAs); else PlayerPrefs.SetString(savedAs, val);
    }
    public void SaveValue() { SaveToPlayerPrefs(mValue); }
    public void LoadValue() { if (!string.IsNullOrEmpty(savedAs) && PlayerPrefs.HasKey(savedAs)) value = PlayerPrefs.GetString(savedAs); }
    protected void ExecuteOnChange()
    {
        UIInput before = current;
        current = this;
        try { EventDelegate.Execute(onChange); } finally { current = before; }
    }
    /// <summary>Fires onSubmit with current set and saves the value.</summary>
    public void Submit()
    {
        if (!gameObject.activeInHierarchy) return;
        if (current == null)
        {
            current = this;
            try { EventDelegate.Execute(onSubmit); } finally { current = null; }
        }
        SaveToPlayerPrefs(mValue);
    }
    public void RemoveFocus() { isSelected = false; }
    /// <summary>Shows the value on the label (the default text when empty and not selected; stars for passwords).</summary>
    public void UpdateLabel()
    {
        UILabel l = label;
        if (l == null) return;
        if (mDoInit) Init();
        if (string.IsNullOrEmpty(mValue) && !isSelected) { l.text = mDefaultText; l.color = mDefaultColor; return; }
        l.text = hideInput || inputType == InputType.Password ? new string('*', mValue.Length) : mValue;
        l.color = isSelected ? activeTextColor : mDefaultColor;
    }
    /// <summary>Applies the character limit, validation and onValidate to a whole text.</summary>
    public string Validate(string val)
    {
        if (string.IsNullOrEmpty(val)) return "";
        var sb = new StringBuilder(val.Length);
        foreach (char ch in val)
        {
            char c = ch;
            if (onValidate != null) c = onValidate(sb.ToString(), sb.Length, c);
            else if (validation != Validation.None) c = Validate(sb.ToString(), sb.Length, c);
            if (c != 0) sb.Append(c);
        }
        string r = sb.ToString();
        if (characterLimit > 0 && r.Length > characterLimit) r = r.Substring(0, characterLimit);
        return r;
    }
    protected char Validate(string text, int pos, char ch)
    {
        switch (validation)
        {
            case Validation.Integer:
                if (ch >= '0' && ch <= '9') return ch;
                return ch == '-' && pos == 0 && !text.Contains("-") ? ch : (char)0;
            case Validation.Float:
                if (ch >= '0' && ch <= '9') return ch;
                if (ch == '-' && pos == 0 && !text.Contains("-")) return ch;
                return ch == '.' && !text.Contains(".") ? ch : (char)0;
            // The Alphanumeric and Username cases accept any Unicode letter or digit through
            // char.IsLetterOrDigit. NGUI's UIInput keeps only ASCII letters and digits for these.
            case Validation.Alphanumeric:
                return char.IsLetterOrDigit(ch) ? ch : (char)0;
            case Validation.Username:
                return char.IsLetterOrDigit(ch) ? char.ToLowerInvariant(ch) : (char)0;
            case Validation.Filename:
                return ch == ':' || ch == '/' || ch == '\\' || ch == '<' || ch == '>' || ch == '|' || ch == '^' || ch == '*' || ch == ';' || ch == '"' || ch == '`' || ch == '\t' || ch == '\n' ? (char)0 : ch;
            case Validation.Name:
                if (char.IsLetter(ch)) return pos == 0 || text[pos - 1] == ' ' ? char.ToUpperInvariant(ch) : char.ToLowerInvariant(ch);
                if (ch == ' ') return pos > 0 && text[pos - 1] != ' ' ? ch : (char)0;
                return ch == '\'' && pos > 0 && text[pos - 1] != '\'' && !text.Contains("'") ? ch : (char)0;
        }
        return ch;
    }

    /// <summary>Headless typing: selects the input, sets the text (firing onChange) and, if asked, submits (firing onSubmit).</summary>
    public void Type(string text, bool submit)
    {
        isSelected = true;
        value = text;
        if (submit) Submit();
    }
    /// <summary>Types into the UIInput on go (or the first below it); false if there is none or go is inactive.</summary>
    public static bool Type(GameObject go, string text, bool submit)
    {
        if (go == null || !go.activeInHierarchy) return false;
        UIInput input = NGUIFind.On<UIInput>(go);
        if (input == null) { UIInput[] a = go.GetComponentsInChildren<UIInput>(); input = a.Length > 0 ? a[0] : null; }
        if (input == null || !input.enabled) return false;
        input.Type(text, submit);
        return true;
    }
}

/// <summary>Runs EventDelegate lists on NGUI's events of its object.</summary>
public class UIEventTrigger : MonoBehaviour
{
    public static UIEventTrigger current;
    public List<EventDelegate> onHoverOver = new List<EventDelegate>();
    public List<EventDelegate> onHoverOut = new List<EventDelegate>();
    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();
    public List<EventDelegate> onSelect = new List<EventDelegate>();
    public List<EventDelegate> onDeselect = new List<EventDelegate>();
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public List<EventDelegate> onDoubleClick = new List<EventDelegate>();
    public List<EventDelegate> onDragStart = new List<EventDelegate>();
    public List<EventDelegate> onDragEnd = new List<EventDelegate>();
    public List<EventDelegate> onDragOver = new List<EventDelegate>();
    public List<EventDelegate> onDragOut = new List<EventDelegate>();
    public List<EventDelegate> onDrag = new List<EventDelegate>();

    void Run(List<EventDelegate> l)
    {
        if (current != null) return;
        current = this;
        try { EventDelegate.Execute(l); } finally { current = null; }
    }
    void OnHover(bool isOver) { Run(isOver ? onHoverOver : onHoverOut); }
    void OnPress(bool pressed) { Run(pressed ? onPress : onRelease); }
    void OnSelect(bool selected) { Run(selected ? onSelect : onDeselect); }
    void OnClick() { Run(onClick); }
    void OnDoubleClick() { Run(onDoubleClick); }
    void OnDragStart() { Run(onDragStart); }
    void OnDragEnd() { Run(onDragEnd); }
    void OnDragOver(GameObject go) { Run(onDragOver); }
    void OnDragOut(GameObject go) { Run(onDragOut); }
    void OnDrag(Vector2 delta) { Run(onDrag); }
}

/// <summary>Plain C# delegates for NGUI's events of its object: UIEventListener.Get(go).onClick = ...</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void FloatDelegate(GameObject go, float delta);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);
    public delegate void ObjectDelegate(GameObject go, GameObject obj);
    public delegate void KeyCodeDelegate(GameObject go, KeyCode key);

    public object parameter;
    public VoidDelegate onSubmit, onClick, onDoubleClick, onDragStart, onDragEnd, onDragOver, onDragOut;
    public BoolDelegate onHover, onPress, onSelect, onTooltip;
    public FloatDelegate onScroll;
    public VectorDelegate onDrag;
    public ObjectDelegate onDrop;
    public KeyCodeDelegate onKey;

    void OnSubmit() { if (onSubmit != null) onSubmit(gameObject); }
    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnDoubleClick() { if (onDoubleClick != null) onDoubleClick(gameObject); }
    void OnHover(bool isOver) { if (onHover != null) onHover(gameObject, isOver); }
    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
    void OnSelect(bool selected) { if (onSelect != null) onSelect(gameObject, selected); }
    void OnScroll(float delta) { if (onScroll != null) onScroll(gameObject, delta); }
    void OnDragStart() { if (onDragStart != null) onDragStart(gameObject); }
    void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
    void OnDragOver() { if (onDragOver != null) onDragOver(gameObject); }
    void OnDragOut() { if (onDragOut != null) onDragOut(gameObject); }
    void OnDragEnd() { if (onDragEnd != null) onDragEnd(gameObject); }
    void OnDrop(GameObject go) { if (onDrop != null) onDrop(gameObject, go); }
    void OnKey(KeyCode key) { if (onKey != null) onKey(gameObject, key); }
    void OnTooltip(bool show) { if (onTooltip != null) onTooltip(gameObject, show); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener l = NGUIFind.On<UIEventListener>(go);
        return l != null ? l : go.AddComponent<UIEventListener>();
    }
}

/// <summary>Sends functionName to the target (or its own object) on the chosen event.</summary>
public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }
    GameObject mTarget;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;
    public bool includeChildren;

    public GameObject target { get { return mTarget; } set { mTarget = value; } }

    void OnHover(bool isOver) { if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))) Send(); }
    void OnPress(bool isPressed) { if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send(); }
    void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }
    void OnDoubleClick() { if (enabled && trigger == Trigger.OnDoubleClick) Send(); }
    void Send()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        GameObject t = mTarget != null ? mTarget : gameObject;
        if (!includeChildren) { t.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver); return; }
        foreach (Transform c in t.GetComponentsInChildren<Transform>(true)) c.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}
