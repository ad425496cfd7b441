// Stand-in for NGUI (Tasharen): headless widgets (UIRect, UIWidget, sprites, textures, labels, atlases, panels) and NGUIMath; not NGUI's code.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Lookups that never add components (GetComponent on a placeholder object adds the asked type).</summary>
internal static class NGUIFind
{
    internal static T On<T>(GameObject go) where T : class
    {
        if (go == null) return null;
        T[] a = go.GetComponents<T>();
        return a.Length > 0 ? a[0] : null;
    }
    internal static T On<T>(Component c) where T : class { return c == null ? null : On<T>(c.gameObject); }
    /// <summary>Nearest T on the object or above it (inactive objects included).</summary>
    internal static T Up<T>(Transform t) where T : class
    {
        for (; t != null; t = t.parent) { T c = On<T>(t.gameObject); if (c != null) return c; }
        return null;
    }
}

public abstract class UIRect : MonoBehaviour
{
    public Transform cachedTransform { get { return transform; } }
    public GameObject cachedGameObject { get { return gameObject; } }
    public abstract float alpha { get; set; }
    /// <summary>Own alpha times the alpha of the nearest UIRect above (widget or panel).</summary>
    public virtual float finalAlpha { get { UIRect p = parent; return p != null ? p.finalAlpha * alpha : alpha; } }
    public UIRect parent { get { return transform.parent != null ? NGUIFind.Up<UIRect>(transform.parent) : null; } }
    public virtual Vector3[] localCorners { get { return new Vector3[4]; } }
    public virtual Vector3[] worldCorners { get { Vector3[] c = localCorners; for (int i = 0; i < 4; i++) c[i] = transform.TransformPoint(c[i]); return c; } }
    public virtual void SetDirty() { }
    public virtual void ParentHasChanged() { }
    /// <summary>
    /// Empty here, so anchors never move the rectangle; in NGUI this recomputes the rectangle from
    /// its anchor targets.
    /// </summary>
    public void UpdateAnchors() { }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;
    public bool autoResizeBoxCollider;
    public bool hideIfOffScreen;
    public Action<UIWidget> onChange;

    public Color color { get { return mColor; } set { mColor = value; } }
    public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
    public bool isVisible { get { return enabled && finalAlpha > 0.001f; } }
    public virtual int width { get { return mWidth; } set { SetDimensions(value, mHeight); } }
    public virtual int height { get { return mHeight; } set { SetDimensions(mWidth, value); } }
    public int minWidth { get { return 2; } }
    public int minHeight { get { return 2; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public int raycastDepth { get { UIPanel p = panel; return p != null ? p.depth * 1000 + mDepth : mDepth; } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
    public Pivot rawPivot { get { return mPivot; } set { mPivot = value; } }
    public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }
    public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }
    public Vector3 localCenter { get { Vector3[] c = localCorners; return Vector3.Lerp(c[0], c[2], 0.5f); } }
    public Vector3 worldCenter { get { return transform.TransformPoint(localCenter); } }
    /// <summary>x0, y0, x1, y1 of the widget's rectangle in its own space.</summary>
    public virtual Vector4 drawingDimensions
    {
        get { Vector2 o = pivotOffset; float x0 = -o.x * mWidth, y0 = -o.y * mHeight; return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight); }
    }
    public override Vector3[] localCorners
    {
        get { Vector4 d = drawingDimensions; return new[] { new Vector3(d.x, d.y), new Vector3(d.x, d.w), new Vector3(d.z, d.w), new Vector3(d.z, d.y) }; }
    }
    /// <summary>
    /// The setter ignores its value and the getter always searches upward from this transform;
    /// NGUI's setter stores the panel that the widget then reports.
    /// </summary>
    public UIPanel panel { get { return NGUIFind.Up<UIPanel>(transform); } set { } }
    public virtual Material material { get; set; }
    public virtual Texture mainTexture { get { return material != null ? material.mainTexture : null; } set { } }
    public virtual Shader shader { get { return material != null ? material.shader : null; } set { } }

    public virtual void SetDimensions(int w, int h)
    {
        mWidth = Mathf.Max(w, minWidth);
        mHeight = Mathf.Max(h, minHeight);
        if (autoResizeBoxCollider) ResizeCollider();
        if (onChange != null) onChange(this);
    }
    public void SetRect(float x, float y, float w, float h)
    {
        Vector2 po = pivotOffset;
        transform.localPosition = new Vector3(Mathf.Floor(x + w * po.x), Mathf.Floor(y + h * po.y), transform.localPosition.z);
        SetDimensions(Mathf.RoundToInt(w), Mathf.RoundToInt(h));
    }
    /// <summary>Headless: there is no art to measure, so the widget keeps its size.</summary>
    public virtual void MakePixelPerfect() { }
    public void ResizeCollider()
    {
        foreach (BoxCollider box in GetComponents<BoxCollider>())
        {
            Vector4 d = drawingDimensions;
            box.center = new Vector3((d.x + d.z) * 0.5f, (d.y + d.w) * 0.5f, box.center.z);
            box.size = new Vector3(d.z - d.x, d.w - d.y, box.size.z);
        }
    }
    /// <summary>
    /// Empty in this stub; NGUI's version flags the widget so that its panel rebuilds the geometry.
    /// </summary>
    public virtual void MarkAsChanged() { }
    public bool CalculateCumulativeAlpha(int frameID) { return finalAlpha > 0f; }
    public float CalculateFinalAlpha(int frameID) { return finalAlpha; }
}

public class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
    public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }
    public enum Flip { Nothing, Horizontally, Vertically, Both }
    public enum AdvancedType { Invisible, Sliced, Tiled }

    [SerializeField] protected Type mType = Type.Simple;
    [SerializeField] protected FillDirection mFillDirection = FillDirection.Radial360;
    [SerializeField] protected float mFillAmount = 1f;
    [SerializeField] protected bool mInvert;
    [SerializeField] protected Flip mFlip = Flip.Nothing;
    public AdvancedType centerType = AdvancedType.Sliced;

    public virtual Type type { get { return mType; } set { mType = value; } }
    public FillDirection fillDirection { get { return mFillDirection; } set { mFillDirection = value; } }
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
    public bool invert { get { return mInvert; } set { mInvert = value; } }
    public Flip flip { get { return mFlip; } set { mFlip = value; } }
}

[Serializable]
public class UISpriteData
{
    public string name = "Sprite";
    public int x, y, width, height, borderLeft, borderRight, borderTop, borderBottom, paddingLeft, paddingRight, paddingTop, paddingBottom;
    public bool hasBorder { get { return (borderLeft | borderRight | borderTop | borderBottom) != 0; } }
    public bool hasPadding { get { return (paddingLeft | paddingRight | paddingTop | paddingBottom) != 0; } }
    public void SetRect(int x, int y, int width, int height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}

public class UIAtlas : MonoBehaviour
{
    [SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
    public Material spriteMaterial { get; set; }
    public Texture texture { get { return spriteMaterial != null ? spriteMaterial.mainTexture : null; } }
    public float pixelSize = 1f;
    public List<UISpriteData> spriteList { get { return mSprites; } set { mSprites = value ?? new List<UISpriteData>(); } }

    /// <summary>The named sprite. An atlas whose sprite list is empty is a placeholder for missing art and has every sprite asked of it.</summary>
    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (UISpriteData s in mSprites) if (s.name == name) return s;
        if (mSprites.Count == 0) return new UISpriteData { name = name, width = 64, height = 64 };
        return null;
    }
    public List<string> GetListOfSprites() { var l = new List<string>(); foreach (UISpriteData s in mSprites) l.Add(s.name); return l; }
    public List<string> GetListOfSprites(string match)
    {
        var l = new List<string>();
        foreach (UISpriteData s in mSprites) if (string.IsNullOrEmpty(match) || s.name.IndexOf(match, StringComparison.OrdinalIgnoreCase) >= 0) l.Add(s.name);
        return l;
    }
    /// <summary>
    /// Empty here; NGUI's version marks every sprite that draws from this atlas as changed.
    /// </summary>
    public void MarkAsChanged() { }
}

public class UISprite : UIBasicSprite
{
    UIAtlas mAtlas;
    [SerializeField] string mSpriteName;

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
    public bool isValid { get { return GetAtlasSprite() != null; } }
    public UISpriteData GetAtlasSprite() { return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null; }
    public override Material material { get { return mAtlas != null ? mAtlas.spriteMaterial : null; } set { } }
}

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;
    [SerializeField] Shader mShader;
    [SerializeField] Material mMat;
    [SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

    public override Texture mainTexture { get { return mTexture != null ? mTexture : mMat != null ? mMat.mainTexture : null; } set { mTexture = value; } }
    public override Material material { get { return mMat; } set { mMat = value; } }
    public override Shader shader { get { return mShader != null ? mShader : mMat != null ? mMat.shader : null; } set { mShader = value; } }
    public Rect uvRect { get { return mRect; } set { mRect = value; } }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
    public enum Crispness { Never, OnDesktop, Always }

    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;
    [SerializeField] FontStyle mFontStyle = FontStyle.Normal;
    [SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
    [SerializeField] bool mEncoding = true;
    [SerializeField] int mMaxLineCount;
    [SerializeField] Effect mEffectStyle = Effect.None;
    [SerializeField] Color mEffectColor = Color.black;
    [SerializeField] Vector2 mEffectDistance = Vector2.one;
    [SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] bool mApplyGradient;
    [SerializeField] Color mGradientTop = Color.white;
    [SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);
    [SerializeField] int mSpacingX;
    [SerializeField] int mSpacingY;
    [SerializeField] Font mTrueTypeFont;
    string mProcessedText;
    bool mShouldBeProcessed = true;
    Vector2 mCalculatedSize;
    int mFinalFontSize;

    public string text
    {
        get { return mText; }
        set
        {
            value = value ?? "";
            if (mText == value) return;
            mText = value;
            ProcessAndRequest();
            if (autoResizeBoxCollider) ResizeCollider();
        }
    }
    public int fontSize { get { return mFontSize; } set { value = Mathf.Clamp(value, 0, 256); if (mFontSize != value) { mFontSize = value; ProcessAndRequest(); } } }
    public int defaultFontSize { get { return mFontSize; } }
    public FontStyle fontStyle { get { return mFontStyle; } set { mFontStyle = value; } }
    public Font trueTypeFont { get { return mTrueTypeFont; } set { mTrueTypeFont = value; } }
    public NGUIText.Alignment alignment { get { return mAlignment; } set { mAlignment = value; } }
    public bool supportEncoding { get { return mEncoding; } set { mEncoding = value; ProcessAndRequest(); } }
    public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = Mathf.Max(value, 0); ProcessAndRequest(); } }
    public bool multiLine { get { return mMaxLineCount != 1; } set { maxLineCount = value ? 0 : 1; } }
    public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }
    public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
    public Vector2 effectDistance { get { return mEffectDistance; } set { mEffectDistance = value; } }
    public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; ProcessAndRequest(); } }
    public bool applyGradient { get { return mApplyGradient; } set { mApplyGradient = value; } }
    public Color gradientTop { get { return mGradientTop; } set { mGradientTop = value; } }
    public Color gradientBottom { get { return mGradientBottom; } set { mGradientBottom = value; } }
    public int spacingX { get { return mSpacingX; } set { mSpacingX = value; ProcessAndRequest(); } }
    public int spacingY { get { return mSpacingY; } set { mSpacingY = value; ProcessAndRequest(); } }
    public override int width { get { Process(); return mWidth; } set { base.width = value; } }
    public override int height { get { Process(); return mHeight; } set { base.height = value; } }
    /// <summary>The text as printed: wrapped to the label's width, clamped or shrunk as the overflow method says.</summary>
    public string processedText { get { Process(); return mProcessedText; } }
    public Vector2 printedSize { get { Process(); return mCalculatedSize; } }
    public new Vector2 localSize { get { Process(); return base.localSize; } }
    public int finalFontSize { get { Process(); return mFinalFontSize; } }

    public override void SetDimensions(int w, int h) { base.SetDimensions(w, h); mShouldBeProcessed = true; }
    void ProcessAndRequest() { mShouldBeProcessed = true; if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) Process(); }
    void Process()
    {
        if (!mShouldBeProcessed) return;
        mShouldBeProcessed = false;
        bool fits = false;
        int size = mFontSize;
        for (; ; size--)
        {
            UpdateNGUIText(size);
            if (mOverflow == Overflow.ResizeFreely) { NGUIText.rectWidth = 1000000; NGUIText.rectHeight = 1000000; }
            else if (mOverflow == Overflow.ResizeHeight) NGUIText.rectHeight = 1000000;
            fits = NGUIText.WrapText(mText, out mProcessedText, true);
            if (fits || mOverflow != Overflow.ShrinkContent || size <= 1) break;
        }
        mFinalFontSize = size;
        mCalculatedSize = string.IsNullOrEmpty(mProcessedText) ? Vector2.zero : NGUIText.CalculatePrintedSize(mProcessedText);
        if (mOverflow == Overflow.ResizeFreely) { mWidth = Mathf.Max(minWidth, Mathf.RoundToInt(mCalculatedSize.x)); mHeight = Mathf.Max(minHeight, Mathf.RoundToInt(mCalculatedSize.y)); }
        else if (mOverflow == Overflow.ResizeHeight) mHeight = Mathf.Max(minHeight, Mathf.RoundToInt(mCalculatedSize.y));
    }
    /// <summary>Loads the label's settings into NGUIText (for NGUIText.WrapText / CalculatePrintedSize).</summary>
    public void UpdateNGUIText() { Process(); UpdateNGUIText(mFinalFontSize > 0 ? mFinalFontSize : mFontSize); }
    void UpdateNGUIText(int size)
    {
        NGUIText.fontSize = size;
        NGUIText.fontStyle = mFontStyle;
        NGUIText.rectWidth = mWidth;
        NGUIText.rectHeight = mHeight;
        NGUIText.regionWidth = mWidth;
        NGUIText.regionHeight = mHeight;
        NGUIText.maxLines = mMaxLineCount;
        NGUIText.spacingX = mSpacingX;
        NGUIText.spacingY = mSpacingY;
        NGUIText.encoding = mEncoding;
        NGUIText.alignment = mAlignment;
        NGUIText.tint = mColor;
        NGUIText.Update();
    }
    public override void MarkAsChanged() { mShouldBeProcessed = true; }
    /// <summary>
    /// Empty here, so the label keeps its width and height; NGUI's version resizes the label to the
    /// size of its printed text.
    /// </summary>
    public void AssumeNaturalSize() { }
    public void ProcessText() { mShouldBeProcessed = true; Process(); }
}

public class UIDrawCall
{
    public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4 }
}

public class UIPanel : UIRect
{
    public enum RenderQueue { Automatic, StartAt, Explicit }
    public static List<UIPanel> list = new List<UIPanel>();

    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth;
    [SerializeField] int mSortingOrder;
    [SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
    [SerializeField] Vector2 mClipOffset = Vector2.zero;
    public bool showInPanelTool = true;
    public bool generateNormals, widgetsAreStatic, cullWhileDragging = true, alwaysOnScreen, anchorOffset, softBorderPadding = true;
    public RenderQueue renderQueue = RenderQueue.Automatic;
    public int startingRenderQueue = 3000;
    public Action<Vector2, Vector2> onClipMove;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    public int depth { get { return mDepth; } set { mDepth = value; list.Sort((a, b) => a.mDepth.CompareTo(b.mDepth)); } }
    public int sortingOrder { get { return mSortingOrder; } set { mSortingOrder = value; } }
    public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }
    public bool hasClipping { get { return mClipping == UIDrawCall.Clipping.SoftClip || mClipping == UIDrawCall.Clipping.TextureMask; } }
    /// <summary>
    /// Only this panel's own clipping is checked here; NGUI also returns true when any enclosing
    /// panel clips.
    /// </summary>
    public bool hasCumulativeClipping { get { return hasClipping; } }
    public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }
    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set { if (mClipOffset != value) { Vector2 old = mClipOffset; mClipOffset = value; if (onClipMove != null) onClipMove(old, value); } }
    }
    /// <summary>Clip rectangle before the offset: center x, y and size z, w (panel space).</summary>
    public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
    [Obsolete("Use baseClipRegion")] public Vector4 clipRange { get { return baseClipRegion; } set { baseClipRegion = value; } }
    /// <summary>The visible rectangle in panel space; with no clipping, the screen.</summary>
    public Vector4 finalClipRegion
    {
        get
        {
            if (mClipping == UIDrawCall.Clipping.None) { Vector2 s = GetViewSize(); return new Vector4(mClipOffset.x, mClipOffset.y, s.x, s.y); }
            return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
        }
    }
    public float width { get { return GetViewSize().x; } }
    public float height { get { return GetViewSize().y; } }
    public override Vector3[] localCorners
    {
        get
        {
            Vector4 r = finalClipRegion;
            float x0 = r.x - r.z * 0.5f, y0 = r.y - r.w * 0.5f, x1 = x0 + r.z, y1 = y0 + r.w;
            return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
        }
    }
    public Vector2 GetViewSize() { return mClipping != UIDrawCall.Clipping.None ? new Vector2(mClipRange.z, mClipRange.w) : new Vector2(Screen.width, Screen.height); }
    public Vector2 GetWindowSize() { return new Vector2(Screen.width, Screen.height); }
    public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
    {
        Vector4 cr = finalClipRegion;
        float hx = cr.z * 0.5f, hy = cr.w * 0.5f;
        Vector2 minArea = new Vector2(cr.x - hx, cr.y - hy), maxArea = new Vector2(cr.x + hx, cr.y + hy);
        if (mClipping == UIDrawCall.Clipping.SoftClip && softBorderPadding) { minArea += mClipSoftness; maxArea -= mClipSoftness; }
        return NGUIMath.ConstrainRect(min, max, minArea, maxArea);
    }
    public bool ConstrainTargetToBounds(Transform target, bool immediate)
    {
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, target);
        Vector3 offset = CalculateConstrainOffset(b.min, b.max);
        if (offset.sqrMagnitude <= 0f) return false;
        target.localPosition += transform.TransformVector(offset);
        return true;
    }
    public bool IsVisible(UIWidget w)
    {
        if (w == null || !w.isVisible) return false;
        if (mClipping == UIDrawCall.Clipping.None) return true;
        Vector3[] c = w.worldCorners;
        Vector4 r = finalClipRegion;
        float x0 = r.x - r.z * 0.5f, y0 = r.y - r.w * 0.5f, x1 = x0 + r.z, y1 = y0 + r.w;
        Vector3 a = transform.InverseTransformPoint(c[0]), b = transform.InverseTransformPoint(c[2]);
        return Mathf.Max(a.x, b.x) >= x0 && Mathf.Min(a.x, b.x) <= x1 && Mathf.Max(a.y, b.y) >= y0 && Mathf.Min(a.y, b.y) <= y1;
    }
    /// <summary>
    /// Both are empty here; in NGUI they rebuild the panel's draw calls.
    /// </summary>
    public void Refresh() { }
    public void RebuildAllDrawCalls() { }
    public static UIPanel Find(Transform trans) { return NGUIFind.Up<UIPanel>(trans); }
    public static UIPanel Find(Transform trans, bool createIfMissing) { UIPanel p = Find(trans); return p != null || !createIfMissing ? p : trans.gameObject.AddComponent<UIPanel>(); }

    void OnEnable() { if (!list.Contains(this)) list.Add(this); list.Sort((a, b) => a.mDepth.CompareTo(b.mDepth)); }
    void OnDisable() { list.Remove(this); }
}

public static class NGUIMath
{
    /// <summary>0..1 fractions of the rectangle that the pivot sits at (x from the left, y from the bottom).</summary>
    public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
    {
        Vector2 v = Vector2.zero;
        if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
        else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
        if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
        else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
        return v;
    }
    public static UIWidget.Pivot GetPivot(Vector2 offset)
    {
        int x = offset.x < 1f / 3f ? 0 : offset.x > 2f / 3f ? 2 : 1;
        int y = offset.y < 1f / 3f ? 2 : offset.y > 2f / 3f ? 0 : 1;
        return (UIWidget.Pivot)(y * 3 + x);
    }
    public static Bounds CalculateRelativeWidgetBounds(Transform trans) { return CalculateRelativeWidgetBounds(trans, trans, false); }
    public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive) { return CalculateRelativeWidgetBounds(trans, trans, considerInactive); }
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content) { return CalculateRelativeWidgetBounds(relativeTo, content, false); }
    /// <summary>Bounds of the enabled widgets under content, in relativeTo's space (zero-size at content if it has none).</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive)
    {
        if (content == null || relativeTo == null) return new Bounds(Vector3.zero, Vector3.zero);
        bool any = false;
        Vector3 min = Vector3.zero, max = Vector3.zero;
        foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>(considerInactive))
        {
            if (!considerInactive && !w.enabled) continue;
            foreach (Vector3 wc in w.worldCorners)
            {
                Vector3 p = relativeTo.InverseTransformPoint(wc);
                if (!any) { min = max = p; any = true; }
                else { min = Vector3.Min(min, p); max = Vector3.Max(max, p); }
            }
        }
        if (!any) return new Bounds(relativeTo.InverseTransformPoint(content.position), Vector3.zero);
        var b = new Bounds(min, Vector3.zero);
        b.Encapsulate(max);
        return b;
    }
    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
    {
        bool any = false;
        var b = new Bounds(trans != null ? trans.position : Vector3.zero, Vector3.zero);
        if (trans == null) return b;
        foreach (UIWidget w in trans.GetComponentsInChildren<UIWidget>())
            foreach (Vector3 wc in w.worldCorners) { if (!any) { b = new Bounds(wc, Vector3.zero); any = true; } else b.Encapsulate(wc); }
        return b;
    }
    public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
    {
        Vector2 offset = Vector2.zero;
        float cx = maxRect.x - minRect.x, cy = maxRect.y - minRect.y, ax = maxArea.x - minArea.x, ay = maxArea.y - minArea.y;
        if (cx > ax) { float d = cx - ax; minArea.x -= d; maxArea.x += d; }
        if (cy > ay) { float d = cy - ay; minArea.y -= d; maxArea.y += d; }
        if (minRect.x < minArea.x) offset.x += minArea.x - minRect.x;
        if (maxRect.x > maxArea.x) offset.x -= maxRect.x - maxArea.x;
        if (minRect.y < minArea.y) offset.y += minArea.y - minRect.y;
        if (maxRect.y > maxArea.y) offset.y -= maxRect.y - maxArea.y;
        return offset;
    }
    /// <summary>Frame-rate independent approach of 'to' (strength per second, like a spring).</summary>
    public static float SpringLerp(float strength, float deltaTime)
    {
        if (deltaTime > 1f) deltaTime = 1f;
        int ms = Mathf.RoundToInt(deltaTime * 1000f);
        return 1f - Mathf.Pow(1f - Mathf.Clamp01(0.001f * strength), ms);
    }
    public static float SpringLerp(float from, float to, float strength, float deltaTime) { return Mathf.LerpUnclamped(from, to, SpringLerp(strength, deltaTime)); }
    public static Vector2 SpringLerp(Vector2 from, Vector2 to, float strength, float deltaTime) { return Vector2.LerpUnclamped(from, to, SpringLerp(strength, deltaTime)); }
    public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime) { return Vector3.LerpUnclamped(from, to, SpringLerp(strength, deltaTime)); }
    public static float Lerp(float from, float to, float factor) { return from * (1f - factor) + to * factor; }
    public static int ClampIndex(int val, int max) { return val < 0 ? 0 : val < max ? val : max - 1; }
    public static int RepeatIndex(int val, int max) { if (max < 1) return 0; while (val < 0) val += max; while (val >= max) val -= max; return val; }
    public static float WrapAngle(float angle) { while (angle > 180f) angle -= 360f; while (angle < -180f) angle += 360f; return angle; }
}
