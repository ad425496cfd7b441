// Stand-in for NGUI (Tasharen): NGUIText (headless text metrics, wrapping, color symbols) and NGUITools helpers; not NGUI's code.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>Text settings shared by the label being measured (UILabel.UpdateNGUIText fills them) and headless metrics:
/// a glyph is half the font size wide, a CJK / full-width one the full size; a line is fontSize + spacingY high.</summary>
public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right, Justified }
    public enum SymbolStyle { None, Normal, Colored }

    public static int fontSize = 16;
    public static float fontScale = 1f;
    public static float pixelDensity = 1f;
    public static FontStyle fontStyle = FontStyle.Normal;
    public static Alignment alignment = Alignment.Left;
    public static Color tint = Color.white;
    public static int rectWidth = 1000000;
    public static int rectHeight = 1000000;
    public static int regionWidth = 1000000;
    public static int regionHeight = 1000000;
    public static int maxLines;
    public static bool gradient;
    public static Color gradientBottom = Color.white;
    public static Color gradientTop = Color.white;
    public static bool encoding;
    public static float spacingX;
    public static float spacingY;
    public static bool premultiply;
    public static SymbolStyle symbolStyle;
    public static int finalSize;
    public static float finalSpacingX;
    public static float finalLineHeight;
    public static float baseline;
    public static bool useSymbols;

    public static void Update() { Update(true); }
    /// <summary>
    /// The request flag is ignored in this stub; NGUI uses it to ask a dynamic font to prepare the
    /// characters it is about to draw.
    /// </summary>
    public static void Update(bool request)
    {
        finalSize = Mathf.RoundToInt(fontSize / pixelDensity);
        finalSpacingX = spacingX * fontScale;
        finalLineHeight = (fontSize + spacingY) * fontScale;
        useSymbols = encoding && symbolStyle != SymbolStyle.None;
        baseline = fontSize * fontScale;
    }

    static bool IsWide(char c)
    {
        return (c >= 0x1100 && c <= 0x11FF) || (c >= 0x2E80 && c <= 0xA4CF) || (c >= 0xAC00 && c <= 0xD7A3) || (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFE30 && c <= 0xFE4F) || (c >= 0xFF00 && c <= 0xFF60) || (c >= 0xFFE0 && c <= 0xFFE6);
    }
    /// <summary>
    /// The prev argument is ignored in this stub, so no kerning applies, unlike NGUI, which reads
    /// glyph advances and kerning from the label's font.
    /// </summary>
    public static float GetGlyphWidth(int ch, int prev) { return (IsWide((char)ch) ? fontSize : fontSize * 0.5f) * fontScale; }

    /// <summary>If text[index] starts a markup symbol ([RRGGBB], [-], [b], [url=..]...), moves index past it and returns true.</summary>
    public static bool ParseSymbol(string text, ref int index)
    {
        if (index >= text.Length || text[index] != '[') return false;
        int close = text.IndexOf(']', index + 1);
        if (close < 0) return false;
        string s = text.Substring(index + 1, close - index - 1);
        bool ok;
        switch (s)
        {
            case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s": case "c": case "/c":
            case "sub": case "/sub": case "sup": case "/sup": case "/url": ok = true; break;
            default:
                ok = s.StartsWith("url=", StringComparison.Ordinal) || ((s.Length == 6 || s.Length == 8 || s.Length == 2) && IsHex(s));
                break;
        }
        if (ok) index = close + 1;
        return ok;
    }
    static bool IsHex(string s) { foreach (char c in s) if (!Uri.IsHexDigit(c)) return false; return true; }
    public static string StripSymbols(string text)
    {
        if (text == null) return null;
        var sb = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length;) { if (ParseSymbol(text, ref i)) continue; sb.Append(text[i++]); }
        return sb.ToString();
    }

    static float Width(string text, int from, int to)
    {
        float w = 0f;
        bool first = true;
        for (int i = from; i < to;)
        {
            if (encoding && ParseSymbol(text, ref i)) continue;
            if (!first) w += finalSpacingX;
            w += GetGlyphWidth(text[i], 0);
            first = false;
            i++;
        }
        return w;
    }
    /// <summary>Size of the text as printed with the current settings (no wrapping).</summary>
    public static Vector2 CalculatePrintedSize(string text)
    {
        if (string.IsNullOrEmpty(text)) return Vector2.zero;
        if (finalLineHeight <= 0f) Update();
        string[] lines = text.Split('\n');
        float w = 0f;
        int start = 0;
        foreach (string l in lines) { w = Mathf.Max(w, Width(text, start, start + l.Length)); start += l.Length + 1; }
        return new Vector2(w, lines.Length * fontSize * fontScale + (lines.Length - 1) * spacingY * fontScale);
    }
    public static bool WrapText(string text, out string finalText) { return WrapText(text, out finalText, false); }
    /// <summary>Breaks the text into lines that fit rectWidth (at spaces where it can); false, with the text cut, when it needs more lines than rectHeight / maxLines allow.</summary>
    public static bool WrapText(string text, out string finalText, bool keepCharCount)
    {
        if (rectWidth < 1 || rectHeight < 1 || finalLineHeight < 1f) Update();
        if (rectWidth < 1 || rectHeight < 1 || finalLineHeight < 1f) { finalText = ""; return false; }
        if (string.IsNullOrEmpty(text)) { finalText = ""; return true; }
        float height = maxLines > 0 ? Mathf.Min(rectHeight, finalLineHeight * maxLines) : rectHeight;
        int maxLineCount = maxLines > 0 ? maxLines : 1000000;
        maxLineCount = Mathf.FloorToInt(Mathf.Min(maxLineCount, (height + spacingY * fontScale) / finalLineHeight) + 0.01f);
        if (maxLineCount <= 0) { finalText = ""; return false; }
        var sb = new StringBuilder(text.Length + 8);
        int lines = 1, lineStart = 0, lastSpace = -1;
        float x = 0f;
        bool fits = true;
        for (int i = 0; i < text.Length;)
        {
            char c = text[i];
            if (c == '\n')
            {
                if (lines >= maxLineCount) { fits = false; break; }
                sb.Append('\n'); lines++; lineStart = sb.Length; lastSpace = -1; x = 0f; i++;
                continue;
            }
            int j = i;
            if (encoding && ParseSymbol(text, ref j)) { sb.Append(text, i, j - i); i = j; continue; }
            float w = GetGlyphWidth(c, 0) + (sb.Length > lineStart ? finalSpacingX : 0f);
            if (x + w > rectWidth && sb.Length > lineStart && c != ' ')
            {
                if (lines >= maxLineCount) { fits = false; break; }
                lines++;
                if (lastSpace >= lineStart) { sb[lastSpace] = '\n'; lineStart = lastSpace + 1; }
                else { sb.Append('\n'); lineStart = sb.Length; }
                lastSpace = -1;
                string carry = sb.ToString(lineStart, sb.Length - lineStart);
                x = Width(carry, 0, carry.Length);
                w = GetGlyphWidth(c, 0) + (carry.Length > 0 ? finalSpacingX : 0f);
            }
            if (c == ' ') lastSpace = sb.Length;
            sb.Append(c);
            x += w;
            i++;
        }
        finalText = sb.ToString();
        return fits;
    }

    public static string EncodeColor(Color c) { return EncodeColor24(c); }
    public static string EncodeColor(string text, Color c) { return "[" + EncodeColor24(c) + "]" + text + "[-]"; }
    public static string EncodeColor24(Color c) { return ((int)(Mathf.Clamp01(c.r) * 255f)).ToString("X2") + ((int)(Mathf.Clamp01(c.g) * 255f)).ToString("X2") + ((int)(Mathf.Clamp01(c.b) * 255f)).ToString("X2"); }
    public static string EncodeColor32(Color c) { return EncodeColor24(c) + EncodeAlpha(c.a); }
    public static string EncodeAlpha(float a) { return ((int)(Mathf.Clamp01(a) * 255f)).ToString("X2"); }
    public static Color ParseColor(string text, int offset) { return ParseColor24(text, offset); }
    public static Color ParseColor24(string text, int offset)
    {
        int Hex(int i) { return int.Parse(text.Substring(offset + i, 2), NumberStyles.HexNumber); }
        return new Color(Hex(0) / 255f, Hex(2) / 255f, Hex(4) / 255f);
    }
    public static Color ParseColor32(string text, int offset)
    {
        Color c = ParseColor24(text, offset);
        c.a = int.Parse(text.Substring(offset + 6, 2), NumberStyles.HexNumber) / 255f;
        return c;
    }
}

public static class NGUITools
{
    static float s_Volume = -1f;
    static AudioListener s_Listener;

    public static float soundVolume
    {
        get { if (s_Volume < 0f) s_Volume = PlayerPrefs.GetFloat("Sound", 1f); return s_Volume; }
        set { if (s_Volume != value) { s_Volume = value; PlayerPrefs.SetFloat("Sound", value); } }
    }
    public static Vector2 screenSize { get { return new Vector2(Screen.width, Screen.height); } }
    /// <summary>
    /// A plain in-memory string in this stub, unlike NGUI, whose clipboard reads and writes the
    /// system copy buffer.
    /// </summary>
    public static string clipboard { get; set; }

    public static AudioSource PlaySound(AudioClip clip) { return PlaySound(clip, 1f, 1f); }
    public static AudioSource PlaySound(AudioClip clip, float volume) { return PlaySound(clip, volume, 1f); }
    /// <summary>Plays the clip once on an AudioSource beside the scene's AudioListener (made on the main camera if missing).</summary>
    public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
    {
        volume *= soundVolume;
        if (clip == null || volume <= 0.01f) return null;
        if (s_Listener == null || !s_Listener.enabled || !s_Listener.gameObject.activeInHierarchy)
        {
            s_Listener = UnityEngine.Object.FindObjectOfType<AudioListener>();
            if (s_Listener == null)
            {
                Camera cam = Camera.main ?? UnityEngine.Object.FindObjectOfType<Camera>();
                if (cam == null) return null;
                s_Listener = cam.gameObject.AddComponent<AudioListener>();
            }
        }
        AudioSource source = NGUIFind.On<AudioSource>(s_Listener.gameObject) ?? s_Listener.gameObject.AddComponent<AudioSource>();
        source.pitch = pitch;
        source.PlayOneShot(clip, volume);
        return source;
    }

    public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }
    public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }
    public static void SetActive(GameObject go, bool state) { SetActive(go, state, true); }
    /// <summary>
    /// compatibilityMode is ignored and only GameObject.SetActive runs here; NGUI's version also
    /// prepares the panels under an object it activates.
    /// </summary>
    public static void SetActive(GameObject go, bool state, bool compatibilityMode) { if (go != null) go.SetActive(state); }
    public static void SetActiveSelf(GameObject go, bool state) { if (go != null && go.activeSelf != state) go.SetActive(state); }
    public static void SetActiveChildren(GameObject go, bool state) { if (go != null) foreach (Transform c in go.transform) c.gameObject.SetActive(state); }

    public static GameObject AddChild(GameObject parent) { return AddChild(parent, true); }
    public static GameObject AddChild(GameObject parent, bool undo)
    {
        var go = new GameObject();
        if (parent != null) Attach(go, parent);
        return go;
    }
    /// <summary>An instance of prefab under parent, with the parent's layer and local position zero, rotation identity, scale one.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
        go.name = prefab.name;
        if (go != null && parent != null) Attach(go, parent);
        return go;
    }
    public static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject go = AddChild(parent);
        go.name = typeof(T).Name;
        return go.AddComponent<T>();
    }
    static void Attach(GameObject go, GameObject parent)
    {
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }
    public static T AddWidget<T>(GameObject go) where T : UIWidget
    {
        int depth = CalculateNextDepth(go);
        T w = AddChild<T>(go);
        w.depth = depth;
        return w;
    }
    public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
    {
        UISprite s = AddWidget<UISprite>(go);
        s.atlas = atlas;
        s.spriteName = spriteName;
        return s;
    }
    public static int CalculateNextDepth(GameObject go)
    {
        int depth = -1;
        if (go != null) foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) depth = Mathf.Max(depth, w.depth);
        return depth + 1;
    }
    public static int CalculateRaycastDepth(GameObject go) { UIWidget w = NGUIFind.On<UIWidget>(go); return w != null ? w.raycastDepth : 0; }

    /// <summary>The nearest T on go or above it (never adds one).</summary>
    public static T FindInParents<T>(GameObject go) where T : Component { return go != null ? NGUIFind.Up<T>(go.transform) : null; }
    public static T FindInParents<T>(Transform trans) where T : Component { return NGUIFind.Up<T>(trans); }
    public static GameObject GetRoot(GameObject go) { return go != null ? go.transform.root.gameObject : null; }
    public static bool IsChild(Transform parent, Transform child) { return parent != null && child != null && child.IsChildOf(parent); }
    public static string GetHierarchy(GameObject obj)
    {
        if (obj == null) return "";
        string path = obj.name;
        for (Transform t = obj.transform.parent; t != null; t = t.parent) path = t.name + "\\" + path;
        return path;
    }

    /// <summary>Destroys at the end of the frame; a GameObject leaves its parent at once (so layouts stop counting it).</summary>
    public static void Destroy(UnityEngine.Object obj)
    {
        if (!obj) return;
        if (obj is Transform) obj = ((Transform)obj).gameObject;
        GameObject go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        UnityEngine.Object.Destroy(obj);
    }
    public static void DestroyImmediate(UnityEngine.Object obj) { if (obj) UnityEngine.Object.DestroyImmediate(obj); }
    public static void DestroyChildren(Transform t) { if (t != null) foreach (Transform c in t) Destroy(c.gameObject); }

    public static void Broadcast(string funcName) { Broadcast(funcName, null); }
    public static void Broadcast(string funcName, object param)
    {
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>()) go.SendMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
    }

    public static BoxCollider AddWidgetCollider(GameObject go) { return AddWidgetCollider(go, false); }
    public static BoxCollider AddWidgetCollider(GameObject go, bool considerInactive)
    {
        if (go == null) return null;
        BoxCollider box = NGUIFind.On<BoxCollider>(go) ?? go.AddComponent<BoxCollider>();
        UpdateWidgetCollider(box, considerInactive);
        return box;
    }
    public static void UpdateWidgetCollider(GameObject go) { UpdateWidgetCollider(go, false); }
    public static void UpdateWidgetCollider(GameObject go, bool considerInactive) { BoxCollider b = NGUIFind.On<BoxCollider>(go); if (b != null) UpdateWidgetCollider(b, considerInactive); }
    public static void UpdateWidgetCollider(BoxCollider box, bool considerInactive)
    {
        if (box == null) return;
        UIWidget w = NGUIFind.On<UIWidget>(box.gameObject);
        if (w != null) { w.ResizeCollider(); return; }
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(box.transform, box.transform, considerInactive);
        box.center = b.center;
        box.size = new Vector3(b.size.x, b.size.y, 0f);
    }

    /// <summary>
    /// Empty in this stub; NGUI tells the UIRect components under the object that their parent
    /// changed, so their anchors refresh.
    /// </summary>
    public static void MarkParentAsChanged(GameObject go) { }
    /// <summary>
    /// Empty in this stub; NGUI makes the panels under the root build their draw calls at once.
    /// </summary>
    public static void ImmediatelyCreateDrawCalls(GameObject root) { }
    /// <summary>
    /// Does nothing and gives 0 in this stub, whereas NGUI renumbers widget and panel depths.
    /// </summary>
    public static int NormalizeDepths() { return 0; }
    /// <summary>
    /// Here both the panels and the widgets below a non-null object are shifted, and the result is
    /// 1. NGUI shifts only the panels when the object has a UIPanel and gives 1; otherwise it
    /// shifts only the widgets and gives 2.
    /// </summary>
    public static int AdjustDepth(GameObject go, int adjustment)
    {
        if (go == null) return 0;
        foreach (UIPanel p in go.GetComponentsInChildren<UIPanel>(true)) p.depth += adjustment;
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) w.depth += adjustment;
        return 1;
    }
    public static void BringForward(GameObject go) { AdjustDepth(go, 1000); }
    public static void PushBack(GameObject go) { AdjustDepth(go, -1000); }
}
