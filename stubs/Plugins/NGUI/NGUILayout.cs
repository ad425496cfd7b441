// Stand-in for NGUI (Tasharen): headless layout (UIWidgetContainer, UIGrid, UITable, UIScrollView, UICenterOnChild, SpringPanel); not NGUI's code.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out and scrolls headless UI: UIGrid places children in fixed-size cells and UITable in rows
/// and columns sized by each child's widget bounds, both optionally sorted and shifted to a pivot.
/// UIScrollView moves a clipped panel's content by shifting its transform and shifting the panel's
/// clipOffset back by the same amount, then derives scroll-bar values from the content bounds.
/// SpringPanel eases a panel toward a target over frames with the same clipOffset counter-shift.
/// UICenterOnChild picks the active child nearest the panel center and starts a SpringPanel toward
/// it.
/// </summary>
public class UIWidgetContainer : MonoBehaviour { }

/// <summary>Lays its children out in cells of cellWidth x cellHeight, maxPerLine to a line.</summary>
public class UIGrid : UIWidgetContainer
{
    public enum Arrangement { Horizontal, Vertical, CellSnap }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
    public delegate void OnReposition();

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool animateSmoothly;
    public bool hideInactive = true;
    public bool keepWithinPanel;
    public OnReposition onReposition;
    public Comparison<Transform> onCustomSort;
    [SerializeField] bool sorted;
    protected bool mReposition;

    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    /// <summary>The children to lay out, in layout order (inactive ones left out when hideInactive).</summary>
    public List<Transform> GetChildList()
    {
        var list = new List<Transform>();
        foreach (Transform t in transform) if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        if (sorting != Sorting.None && arrangement != Arrangement.CellSnap)
        {
            if (sorting == Sorting.Alphabetic) NGUILayout.StableSort(list, SortByName);
            else if (sorting == Sorting.Horizontal) NGUILayout.StableSort(list, SortHorizontal);
            else if (sorting == Sorting.Vertical) NGUILayout.StableSort(list, SortVertical);
            else if (onCustomSort != null) NGUILayout.StableSort(list, onCustomSort);
            else Sort(list);
        }
        else if (sorted) NGUILayout.StableSort(list, SortByName);
        return list;
    }
    public Transform GetChild(int index) { List<Transform> l = GetChildList(); return index < l.Count ? l[index] : null; }
    public int GetIndex(Transform trans) { return GetChildList().IndexOf(trans); }
    public void AddChild(Transform trans) { AddChild(trans, true); }
    public void AddChild(Transform trans, bool sort) { if (trans != null) { trans.parent = transform; Reposition(); } }
    public bool RemoveChild(Transform t) { if (t == null || t.parent != transform) return false; t.parent = null; Reposition(); return true; }

    public static int SortByName(Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); }
    public static int SortHorizontal(Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); }
    public static int SortVertical(Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }
    protected virtual void Sort(List<Transform> list) { }

    protected virtual void Start() { Reposition(); }
    protected virtual void Update() { if (mReposition) Reposition(); }

    /// <summary>Puts every listed child at its cell's localPosition (z kept), then calls onReposition.</summary>
    public virtual void Reposition()
    {
        mReposition = false;
        List<Transform> list = GetChildList();
        ResetPosition(list);
        if (keepWithinPanel) ConstrainWithinPanel();
        if (onReposition != null) onReposition();
    }
    protected void ResetPosition(List<Transform> list)
    {
        int x = 0, y = 0, maxX = 0, maxY = 0;
        foreach (Transform t in list)
        {
            Vector3 pos = t.localPosition;
            if (arrangement == Arrangement.CellSnap)
            {
                if (cellWidth > 0) pos.x = Mathf.Round(pos.x / cellWidth) * cellWidth;
                if (cellHeight > 0) pos.y = Mathf.Round(pos.y / cellHeight) * cellHeight;
            }
            else pos = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, pos.z)
                : new Vector3(cellWidth * y, -cellHeight * x, pos.z);
            t.localPosition = pos;
            maxX = Mathf.Max(maxX, x);
            maxY = Mathf.Max(maxY, y);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }
        if (pivot == UIWidget.Pivot.TopLeft || arrangement == Arrangement.CellSnap) return;
        Vector2 po = NGUIMath.GetPivotOffset(pivot);
        float fx, fy;
        if (arrangement == Arrangement.Horizontal) { fx = Mathf.Lerp(0f, maxX * cellWidth, po.x); fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y); }
        else { fx = Mathf.Lerp(0f, maxY * cellWidth, po.x); fy = Mathf.Lerp(-maxX * cellHeight, 0f, po.y); }
        foreach (Transform t in list) { Vector3 p = t.localPosition; p.x -= fx; p.y -= fy; t.localPosition = p; }
    }
    public void ConstrainWithinPanel()
    {
        UIScrollView sv = NGUIFind.Up<UIScrollView>(transform);
        if (sv != null) sv.RestrictWithinBounds(true);
    }
}

/// <summary>Lays its children out in rows and columns sized by each child's widget bounds.</summary>
public class UITable : UIWidgetContainer
{
    public enum Direction { Down, Up }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
    public delegate void OnReposition();

    public int columns;
    public Direction direction = Direction.Down;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public UIWidget.Pivot cellAlignment = UIWidget.Pivot.TopLeft;
    public bool hideInactive = true;
    public bool keepWithinPanel;
    public Vector2 padding = Vector2.zero;
    public OnReposition onReposition;
    public Comparison<Transform> onCustomSort;
    protected bool mReposition;

    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    public List<Transform> GetChildList()
    {
        var list = new List<Transform>();
        foreach (Transform t in transform) if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        if (sorting == Sorting.Alphabetic) NGUILayout.StableSort(list, UIGrid.SortByName);
        else if (sorting == Sorting.Horizontal) NGUILayout.StableSort(list, UIGrid.SortHorizontal);
        else if (sorting == Sorting.Vertical) NGUILayout.StableSort(list, UIGrid.SortVertical);
        else if (sorting == Sorting.Custom && onCustomSort != null) NGUILayout.StableSort(list, onCustomSort);
        else if (sorting != Sorting.None) Sort(list);
        return list;
    }
    protected virtual void Sort(List<Transform> list) { }
    protected virtual void Start() { Reposition(); }
    protected virtual void LateUpdate() { if (mReposition) Reposition(); }

    public virtual void Reposition()
    {
        mReposition = false;
        List<Transform> children = GetChildList();
        if (children.Count > 0) RepositionVariableSize(children);
        if (keepWithinPanel)
        {
            UIScrollView sv = NGUIFind.Up<UIScrollView>(transform);
            if (sv != null) sv.RestrictWithinBounds(true);
        }
        if (onReposition != null) onReposition();
    }
    protected void RepositionVariableSize(List<Transform> children)
    {
        int cols = columns > 0 ? Mathf.Min(columns, children.Count) : children.Count;
        int rows = columns > 0 ? (children.Count + columns - 1) / columns : 1;
        var bounds = new Bounds[children.Count];
        var colW = new float[cols];
        var rowH = new float[rows];
        for (int i = 0; i < children.Count; i++)
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(children[i], !hideInactive);
            Vector3 s = children[i].localScale;
            b.min = Vector3.Scale(b.min, s); b.max = Vector3.Scale(b.max, s);
            bounds[i] = b;
            int c = columns > 0 ? i % columns : i, r = columns > 0 ? i / columns : 0;
            colW[c] = Mathf.Max(colW[c], b.size.x);
            rowH[r] = Mathf.Max(rowH[r], b.size.y);
        }
        float xOffset = 0f, yOffset = 0f;
        for (int i = 0; i < children.Count; i++)
        {
            Bounds b = bounds[i];
            int c = columns > 0 ? i % columns : i, r = columns > 0 ? i / columns : 0;
            Vector3 pos = children[i].localPosition;
            pos.x = xOffset + b.extents.x - b.center.x + padding.x;
            pos.y = direction == Direction.Down ? -yOffset - b.extents.y - b.center.y - padding.y : yOffset + b.extents.y - b.center.y + padding.y;
            children[i].localPosition = pos;
            xOffset += colW[c] + padding.x * 2f;
            if (columns > 0 && c == columns - 1) { xOffset = 0f; yOffset += rowH[r] + padding.y * 2f; }
        }
        if (pivot == UIWidget.Pivot.TopLeft) return;
        Bounds all = NGUIMath.CalculateRelativeWidgetBounds(transform);
        Vector2 po = NGUIMath.GetPivotOffset(pivot);
        float fx = Mathf.Lerp(0f, all.size.x, po.x), fy = Mathf.Lerp(-all.size.y, 0f, po.y);
        foreach (Transform t in children) { Vector3 p = t.localPosition; p.x -= fx; p.y -= fy; t.localPosition = p; }
    }
}

internal static class NGUILayout
{
    internal static void StableSort(List<Transform> list, Comparison<Transform> cmp)
    {
        var idx = new Dictionary<Transform, int>();
        for (int i = 0; i < list.Count; i++) idx[list[i]] = i;
        list.Sort((a, b) => { int r = cmp(a, b); return r != 0 ? r : idx[a].CompareTo(idx[b]); });
    }
}

/// <summary>A clipped panel whose content moves: position of the panel's transform and its clipOffset move together.</summary>
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
    public enum DragEffect { None, Momentum, MomentumAndSpring }
    public enum ShowCondition { Always, OnlyIfNeeded, WhenDragging }
    public delegate void OnDragNotification();

    public static List<UIScrollView> list = new List<UIScrollView>();

    public Movement movement = Movement.Horizontal;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public bool restrictWithinPanel = true;
    public bool disableDragIfFits;
    public bool smoothDragStart = true;
    public bool iOSDragEmulation = true;
    public float scrollWheelFactor = 0.25f;
    public float momentumAmount = 35f;
    public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;
    public Vector2 customMovement = new Vector2(1f, 0f);
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    public OnDragNotification onDragStarted, onDragFinished, onMomentumMove, onStoppedMoving;
    UIProgressBar mHorizontalScrollBar;
    UIProgressBar mVerticalScrollBar;
    [NonSerialized] UICenterOnChild mCenterOnChild;
    bool mIgnoreCallbacks;
    Vector3 mMomentum = Vector3.zero;

    public UIProgressBar horizontalScrollBar { get { return mHorizontalScrollBar; } set { mHorizontalScrollBar = value; } }
    public UIProgressBar verticalScrollBar { get { return mVerticalScrollBar; } set { mVerticalScrollBar = value; } }
    public UICenterOnChild centerOnChild { get { return mCenterOnChild; } set { mCenterOnChild = value; } }
    public UIPanel panel { get { UIPanel p = NGUIFind.On<UIPanel>(gameObject); return p != null ? p : gameObject.AddComponent<UIPanel>(); } }
    /// <summary>
    /// This stub never reports a drag. In NGUI it is true while a press has started dragging the
    /// content.
    /// </summary>
    public bool isDragging { get { return false; } }
    public Vector3 currentMomentum { get { return mMomentum; } set { mMomentum = value; } }
    /// <summary>Bounds of the content's widgets in the panel's space.</summary>
    public virtual Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }
    public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); } }
    public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); } }
    public virtual bool shouldMoveHorizontally { get { float s = bounds.size.x; if (panel.clipping == UIDrawCall.Clipping.SoftClip) s += panel.clipSoftness.x * 2f; return Mathf.RoundToInt(s - panel.width) > 0; } }
    public virtual bool shouldMoveVertically { get { float s = bounds.size.y; if (panel.clipping == UIDrawCall.Clipping.SoftClip) s += panel.clipSoftness.y * 2f; return Mathf.RoundToInt(s - panel.height) > 0; } }

    void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    void OnDisable() { list.Remove(this); }
    void Start()
    {
        if (mHorizontalScrollBar != null) EventDelegate.Add(mHorizontalScrollBar.onChange, OnScrollBar);
        if (mVerticalScrollBar != null) EventDelegate.Add(mVerticalScrollBar.onChange, OnScrollBar);
        UpdateScrollbars(true);
    }

    /// <summary>
    /// This is empty here because bounds is recomputed on every read. In NGUI it clears the cached
    /// bounds so that the next read recalculates them.
    /// </summary>
    public void InvalidateBounds() { }
    public void DisableSpring() { SpringPanel sp = NGUIFind.On<SpringPanel>(gameObject); if (sp != null) sp.enabled = false; }

    /// <summary>Moves the content back so it sits within the clipped area; true if it moved.</summary>
    public bool RestrictWithinBounds(bool instant) { return RestrictWithinBounds(instant, true, true); }
    public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
    {
        UIPanel p = panel;
        if (p.clipping == UIDrawCall.Clipping.None) return false;
        Bounds b = bounds;
        Vector3 c = p.CalculateConstrainOffset(b.min, b.max);
        if (!horizontal || !canMoveHorizontally) c.x = 0f;
        if (!vertical || !canMoveVertically) c.y = 0f;
        if (c.sqrMagnitude <= 0.1f) return false;
        if (!instant && dragEffect == DragEffect.MomentumAndSpring)
        {
            Vector3 pos = transform.localPosition + c;
            pos.x = Mathf.Round(pos.x); pos.y = Mathf.Round(pos.y);
            SpringPanel.Begin(gameObject, pos, 13f).strength = 8f;
        }
        else { MoveRelative(c); if (Mathf.Abs(c.x) > 0.01f) mMomentum.x = 0; if (Mathf.Abs(c.y) > 0.01f) mMomentum.y = 0; }
        return true;
    }

    /// <summary>Moves the content so that (x, y) of its scrollable range (0..1, left/top = 0) is at the view.</summary>
    public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        UIPanel p = panel;
        DisableSpring();
        Bounds b = bounds;
        if (b.min.x == b.max.x || b.min.y == b.max.y) return;
        Vector4 clip = p.finalClipRegion;
        float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
        float left = b.min.x + hx, right = b.max.x - hx, bottom = b.min.y + hy, top = b.max.y - hy;
        if (p.clipping == UIDrawCall.Clipping.SoftClip) { left -= p.clipSoftness.x; right += p.clipSoftness.x; bottom -= p.clipSoftness.y; top += p.clipSoftness.y; }
        float ox = Mathf.Lerp(left, right, x), oy = Mathf.Lerp(top, bottom, y);
        if (!updateScrollbars)
        {
            Vector3 pos = transform.localPosition;
            if (canMoveHorizontally) pos.x += clip.x - ox;
            if (canMoveVertically) pos.y += clip.y - oy;
            transform.localPosition = pos;
        }
        if (canMoveHorizontally) clip.x = ox;
        if (canMoveVertically) clip.y = oy;
        Vector4 cr = p.baseClipRegion;
        if (p.clipping == UIDrawCall.Clipping.None) cr = Vector4.zero;
        p.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
        if (updateScrollbars) UpdateScrollbars(false);
    }
    /// <summary>Back to the start of the content as contentPivot says (top-left by default).</summary>
    public virtual void ResetPosition()
    {
        Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
        SetDragAmount(pv.x, 1f - pv.y, false);
        SetDragAmount(pv.x, 1f - pv.y, true);
    }
    /// <summary>Places the content as the scroll bars' values say.</summary>
    public void UpdatePosition()
    {
        if (mIgnoreCallbacks || (mHorizontalScrollBar == null && mVerticalScrollBar == null)) return;
        mIgnoreCallbacks = true;
        Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
        float x = mHorizontalScrollBar != null ? mHorizontalScrollBar.value : pv.x;
        float y = mVerticalScrollBar != null ? mVerticalScrollBar.value : 1f - pv.y;
        SetDragAmount(x, y, false);
        UpdateScrollbars(true);
        mIgnoreCallbacks = false;
    }
    public void OnScrollBar() { UpdatePosition(); }
    public void UpdateScrollbars() { UpdateScrollbars(true); }
    /// <summary>Sets the scroll bars' values from where the content is.</summary>
    public virtual void UpdateScrollbars(bool recalculateBounds)
    {
        if (mHorizontalScrollBar == null && mVerticalScrollBar == null) return;
        Bounds b = bounds;
        Vector4 clip = panel.finalClipRegion;
        bool was = mIgnoreCallbacks;
        mIgnoreCallbacks = true;
        if (mHorizontalScrollBar != null && b.max.x > b.min.x)
        {
            float half = clip.z * 0.5f, size = b.max.x - b.min.x;
            float cmin = Mathf.Clamp01((clip.x - half - b.min.x) / size), cmax = Mathf.Clamp01((b.max.x - clip.x - half) / size);
            float pad = cmin + cmax;
            mHorizontalScrollBar.value = pad > 0.001f ? cmin / pad : 0f;
        }
        if (mVerticalScrollBar != null && b.max.y > b.min.y)
        {
            float half = clip.w * 0.5f, size = b.max.y - b.min.y;
            float cmin = Mathf.Clamp01((b.max.y - clip.y - half) / size), cmax = Mathf.Clamp01((clip.y - half - b.min.y) / size);
            float pad = cmin + cmax;
            mVerticalScrollBar.value = pad > 0.001f ? cmin / pad : 0f;
        }
        mIgnoreCallbacks = was;
    }
    /// <summary>Moves the content by 'relative' (panel space): the transform moves, the clip offset follows back.</summary>
    public virtual void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel p = panel;
        Vector2 co = p.clipOffset;
        co.x -= relative.x;
        co.y -= relative.y;
        p.clipOffset = co;
        UpdateScrollbars(false);
    }
    public void MoveAbsolute(Vector3 absolute)
    {
        Vector3 a = transform.InverseTransformPoint(absolute), b = transform.InverseTransformPoint(Vector3.zero);
        MoveRelative(a - b);
    }
    /// <summary>A scroll-wheel step: moves the content along its axis by delta x scrollWheelFactor x 100 units.</summary>
    public void Scroll(float delta)
    {
        // This stub moves the content at once by delta x scrollWheelFactor x 100. NGUI instead
        // accumulates the wheel delta and applies it later in LateUpdate with momentum.
        if (!enabled || scrollWheelFactor == 0f) return;
        float d = delta * scrollWheelFactor * 100f;
        if (canMoveVertically) MoveRelative(new Vector3(0f, -d, 0f));
        else if (canMoveHorizontally) MoveRelative(new Vector3(d, 0f, 0f));
    }
    /// <summary>
    /// Here Press only restricts the content on release. NGUI's Press also records the press state
    /// and sets up dragging.
    /// </summary>
    public void Press(bool pressed) { if (!pressed && restrictWithinPanel && panel.clipping != UIDrawCall.Clipping.None) RestrictWithinBounds(dragEffect == DragEffect.None); }
    /// <summary>
    /// This does nothing in this stub. NGUI's Drag moves the content to follow the pointer.
    /// </summary>
    public void Drag() { }
}

/// <summary>Moves a panel's content to a target position over frames, like a spring.</summary>
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();
    public static SpringPanel current;
    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    protected virtual void Update() { AdvanceTowardsPosition(); }
    protected virtual void AdvanceTowardsPosition()
    {
        UIPanel p = NGUIFind.On<UIPanel>(gameObject);
        float delta = Time.unscaledDeltaTime;
        Vector3 before = transform.localPosition;
        Vector3 after = NGUIMath.SpringLerp(before, target, strength, delta);
        bool done = (after - target).sqrMagnitude < 0.01f;
        if (done) after = target;
        transform.localPosition = after;
        Vector3 offset = after - before;
        if (p != null) { Vector2 co = p.clipOffset; co.x -= offset.x; co.y -= offset.y; p.clipOffset = co; }
        UIScrollView sv = NGUIFind.On<UIScrollView>(gameObject);
        if (sv != null) sv.UpdateScrollbars(false);
        if (!done) return;
        enabled = false;
        if (onFinished != null) { current = this; try { onFinished(); } finally { current = null; } }
    }
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = NGUIFind.On<SpringPanel>(go) ?? go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
    public static void Stop(GameObject go) { SpringPanel sp = NGUIFind.On<SpringPanel>(go); if (sp != null) sp.enabled = false; }
}

/// <summary>Springs the scroll view so that the child of this object closest to the view's center is centered.</summary>
public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);
    public float springStrength = 8f;
    /// <summary>
    /// This stub never reads this field. In NGUI, a drag longer than this distance moves to the
    /// next or previous child instead of the closest one.
    /// </summary>
    public float nextPageThreshold;
    public SpringPanel.OnFinished onFinished;
    public OnCenterCallback onCenter;
    [NonSerialized] UIScrollView mScrollView;
    [NonSerialized] GameObject mCenteredObject;

    public GameObject centeredObject { get { return mCenteredObject; } }

    void Start() { Recenter(); }
    void OnDragFinished() { if (enabled) Recenter(); }

    UIScrollView ScrollView()
    {
        if (mScrollView == null)
        {
            mScrollView = NGUIFind.Up<UIScrollView>(transform);
            if (mScrollView != null) { mScrollView.centerOnChild = this; mScrollView.onDragFinished += OnDragFinished; }
        }
        return mScrollView;
    }
    Vector3 PanelCenter() { Vector3[] c = mScrollView.panel.worldCorners; return (c[2] + c[0]) * 0.5f; }

    public void Recenter()
    {
        if (ScrollView() == null) return;
        Vector3 center = PanelCenter();
        float best = float.MaxValue;
        Transform closest = null;
        foreach (Transform t in transform)
        {
            if (!t.gameObject.activeInHierarchy) continue;
            float d = (t.position - center).sqrMagnitude;
            if (d < best) { best = d; closest = t; }
        }
        CenterOn(closest, center);
    }
    public void CenterOn(Transform target)
    {
        if (ScrollView() != null) CenterOn(target, PanelCenter());
    }
    void CenterOn(Transform target, Vector3 panelCenter)
    {
        if (target != null && mScrollView != null)
        {
            Transform pt = mScrollView.panel.transform;
            mCenteredObject = target.gameObject;
            Vector3 offset = pt.InverseTransformPoint(target.position) - pt.InverseTransformPoint(panelCenter);
            if (!mScrollView.canMoveHorizontally) offset.x = 0f;
            if (!mScrollView.canMoveVertically) offset.y = 0f;
            offset.z = 0f;
            SpringPanel.Begin(pt.gameObject, pt.localPosition - offset, springStrength).onFinished = onFinished;
        }
        else mCenteredObject = null;
        if (onCenter != null) onCenter(mCenteredObject);
    }
}
