// Stand-in for NGUI 3.0.x: grids, scrolled panels, springs, centering and the project's wrapped (recycled) lists.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool repositionNow;
    public bool sorted;

    void Start() { Reposition(); }

    void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    // Lays the (active) children out cell by cell, by name when sorted.
    public void Reposition()
    {
        List<Transform> children = new List<Transform>();
        // Inactive children are always left out here, where NGUI's UIGrid leaves them out only
        // when hideInactive is set.
        foreach (Transform t in transform)
            if (t != null && t.gameObject.activeSelf) children.Add(t);
        if (sorted) children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        for (int i = 0; i < children.Count; i++)
        {
            Vector3 p = CellPosition(i);
            p.z = children[i].localPosition.z;
            children[i].localPosition = p;
        }
    }

    internal int perLine { get { return maxPerLine > 0 ? maxPerLine : int.MaxValue; } }

    internal Vector3 CellPosition(int index)
    {
        int along = index % perLine, line = index / perLine;
        if (arrangement == Arrangement.Horizontal) return new Vector3(along * cellWidth, -line * cellHeight, 0f);
        return new Vector3(line * cellWidth, -along * cellHeight, 0f);
    }
}

public class UIDraggablePanel : MonoBehaviour
{
    public delegate void OnDragFinished();

    /// <summary>
    /// Of NGUI's drag settings only scale is kept: there is no drag effect, momentum or
    /// restrictWithinPanel choice, so every release springs the content back within bounds.
    /// </summary>
    public Vector3 scale = new Vector3(1f, 1f, 0f);
    public OnDragFinished onDragFinished;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }

    // Bounds of the widgets under the panel, in the panel's space.
    public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, false); } }

    // Scrolls the content: the panel moves by relative and its clip region moves back, so the view stays put.
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition = transform.localPosition + relative;
        UIPanel p = panel;
        if (p != null) p.MoveClip(relative);
    }

    // Back to the start: the content's top-left edge at the clip region's top-left edge.
    public void ResetPosition()
    {
        UIPanel p = panel;
        Bounds b = bounds;
        if (p == null || p.clipping == UIDrawCall.Clipping.None || b.size == Vector3.zero) return;
        Vector4 cr = p.clipRange;
        Vector3 off = Vector3.zero;
        if (scale.x != 0f) off.x = (cr.x - cr.z * 0.5f) - NGUIMath.Min(b).x;
        if (scale.y != 0f) off.y = (cr.y + cr.w * 0.5f) - NGUIMath.Max(b).y;
        if (off != Vector3.zero) MoveRelative(off);
    }

    public bool RestrictWithinBounds(bool instant)
    {
        UIPanel p = panel;
        if (p == null) return false;
        Bounds b = bounds;
        Vector3 off = p.ConstrainOffset(NGUIMath.Min(b), NGUIMath.Max(b));
        if (scale.x == 0f) off.x = 0f;
        if (scale.y == 0f) off.y = 0f;
        if (off.sqrMagnitude <= 0.0001f) return false;
        if (instant) MoveRelative(off);
        else SpringPanel.Begin(gameObject, transform.localPosition + off, 13f);
        return true;
    }

    // The panels here have no scroll bars (none is ever attached): nothing to update.
    public void UpdateScrollbars(bool recalculateBounds)
    {
    }

    // A drag (from UIDragPanelContents) moves the content along the allowed axes.
    internal void Drag(Vector2 delta)
    {
        // Each delta moves the content one to one; in NGUI the panel keeps sliding after release
        // and eases to a stop.
        MoveRelative(new Vector3(delta.x * scale.x, delta.y * scale.y, 0f));
    }

    internal void Release()
    {
        RestrictWithinBounds(false);
        if (onDragFinished != null) onDragFinished();
    }
}

public class UIDragPanelContents : MonoBehaviour
{
    [HideInInspector] public UIDraggablePanel draggablePanel;

    UIDraggablePanel Find()
    {
        if (draggablePanel == null) draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        return draggablePanel;
    }

    void OnDrag(Vector2 delta)
    {
        if (enabled && Find() != null) draggablePanel.Drag(delta);
    }

    void OnPress(bool pressed)
    {
        if (enabled && !pressed && Find() != null) draggablePanel.Release();
    }
}

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    // Each frame the panel covers 1 - e^(-strength*dt) of the way left, its clip region following.
    void Update()
    {
        Vector3 before = transform.localPosition;
        float f = 1f - (float)Math.Exp(-strength * Time.deltaTime);
        Vector3 after = before + (target - before) * f;
        bool done = (target - after).magnitude < 0.01f;
        if (done) after = target;
        Vector3 offset = after - before;
        transform.localPosition = after;
        UIPanel p = GetComponent<UIPanel>();
        if (p != null) p.MoveClip(offset);
        if (!done) return;
        enabled = false;
        if (onFinished != null) onFinished();
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public float springStrength = 8f;
    public SpringPanel.OnFinished onFinished;

    protected UIDraggablePanel mDrag;
    GameObject mCenteredObject;

    public GameObject centeredObject { get { return mCenteredObject; } }

    void OnEnable() { Recenter(); }

    void OnDragFinished()
    {
        if (enabled) Recenter();
    }

    // Springs the panel so that the active child nearest the clip region's centre sits on it.
    public void Recenter()
    {
        if (mDrag == null)
        {
            mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
            if (mDrag == null) return;
            mDrag.onDragFinished = OnDragFinished;
        }
        UIPanel p = mDrag.panel;
        if (p == null) return;
        Vector3 center = new Vector3(p.clipRange.x, p.clipRange.y, 0f);
        Transform closest = null;
        float best = float.MaxValue;
        foreach (Transform t in transform)
        {
            if (!t.gameObject.activeInHierarchy) continue;
            Vector3 d = mDrag.transform.InverseTransformPoint(t.position) - center;
            d.z = 0f;
            if (d.sqrMagnitude < best) { best = d.sqrMagnitude; closest = t; }
        }
        if (closest != null) CenterOn(closest);
    }

    protected void CenterOn(Transform target)
    {
        if (mDrag == null || mDrag.panel == null) return;
        mCenteredObject = target.gameObject;
        Vector4 cr = mDrag.panel.clipRange;
        Vector3 offset = mDrag.transform.InverseTransformPoint(target.position) - new Vector3(cr.x, cr.y, 0f);
        offset.z = 0f;
        if (mDrag.scale.x == 0f) offset.x = 0f;
        if (mDrag.scale.y == 0f) offset.y = 0f;
        SpringPanel.Begin(mDrag.gameObject, mDrag.transform.localPosition - offset, springStrength).onFinished = onFinished;
    }
}

// This project's UIWrapContent: a few children show a long list of maxCount entries; as the panel scrolls
// they are moved along and re-initialized with the entries that come into view.
public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    public int itemSize = 100;
    public int maxCount;
    public int maxVisibleCount;
    public OnInitializeItem onInitializeItem;

    readonly List<Transform> mChildren = new List<Transform>();
    UIPanel mPanel;
    UIDraggablePanel mDrag;
    int mFirstLine = -1;

    // Takes the active children as the items and lays them out from the line in view.
    public void Restart()
    {
        mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        mPanel = mDrag != null ? mDrag.panel : NGUITools.FindInParents<UIPanel>(gameObject);
        mChildren.Clear();
        foreach (Transform t in transform)
            if (t != null && t.gameObject.activeSelf) mChildren.Add(t);
        mFirstLine = -1;
        if (mPanel != null) mPanel.onClipMove = OnMove;
        OnMove(mPanel);
    }

    public void RemoveOnMove()
    {
        if (mPanel != null && mPanel.onClipMove == (Action<UIPanel>)OnMove) mPanel.onClipMove = null;
    }

    bool horizontal
    {
        get
        {
            UIGrid g = GetComponent<UIGrid>();
            if (g != null) return (g.arrangement == UIGrid.Arrangement.Horizontal) == (g.maxPerLine <= 0);
            return mDrag != null && mDrag.scale.y == 0f;
        }
    }

    void OnMove(UIPanel panel)
    {
        UIGrid g = GetComponent<UIGrid>();
        int perLine = g != null && g.maxPerLine > 0 ? g.maxPerLine : 1;
        float lineSize = g == null ? itemSize : horizontal ? g.cellWidth : g.cellHeight;
        int first = 0;
        if (panel != null && panel.clipping != UIDrawCall.Clipping.None && lineSize > 0f)
        {
            Vector4 cr = panel.clipRange;
            Vector3 origin = panel.transform.InverseTransformPoint(transform.position);
            // How far the first line's centre has gone past the clip region's leading edge.
            float scrolled = horizontal ? (cr.x - cr.z * 0.5f) - origin.x : origin.y - (cr.y + cr.w * 0.5f);
            int lines = (maxCount + perLine - 1) / perLine, shown = (mChildren.Count + perLine - 1) / perLine;
            first = Math.Max(0, Math.Min((int)Math.Floor(scrolled / lineSize + 0.5f), lines - shown));
        }
        if (first == mFirstLine) return;
        mFirstLine = first;
        for (int i = 0; i < mChildren.Count; i++)
        {
            Transform t = mChildren[i];
            if (t == null) continue;
            int real = first * perLine + i;
            Vector3 p = g != null ? g.CellPosition(real)
                : horizontal ? new Vector3(real * itemSize, 0f, 0f) : new Vector3(0f, -real * itemSize, 0f);
            p.z = t.localPosition.z;
            t.localPosition = p;
            if (real < maxCount && onInitializeItem != null) onInitializeItem(t.gameObject, i, real);
        }
    }
}
