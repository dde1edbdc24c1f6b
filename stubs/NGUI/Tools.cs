// Stand-in for NGUI 3.0.x: EventDelegate, NGUITools, NGUIMath, TypewriterEffect and UISpriteAnimation.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    public bool oneShot;

    /// <summary>
    /// This holds only a code callback, while NGUI's EventDelegate also keeps a target and method
    /// name chosen in the inspector. Unity does not serialize this delegate field, so an entry made
    /// in the inspector has no callback, and Execute gives false for it.
    /// </summary>
    Callback mCallback;

    public EventDelegate() { }
    public EventDelegate(Callback call) { mCallback = call; }
    public bool Execute()
    {
        if (mCallback == null) return false;
        mCallback();
        return true;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate del in list.ToArray())
        {
            if (del == null || !list.Contains(del)) continue;
            del.Execute();
            if (del.oneShot) list.Remove(del);
        }
    }

    public static void Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return;
        list.Clear();
        if (callback != null) list.Add(new EventDelegate(callback));
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        return Add(list, callback, false);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null || callback == null) return null;
        foreach (EventDelegate d in list)
            if (d != null && d.mCallback == callback) return d;
        EventDelegate ed = new EventDelegate(callback);
        ed.oneShot = oneShot;
        list.Add(ed);
        return ed;
    }
}

public static class NGUITools
{
    static string mClipboard = "";

    // No system clipboard here: it is kept in memory.
    public static string clipboard { get { return mClipboard; } set { mClipboard = value ?? ""; } }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
        if (go != null && parent != null) Attach(go, parent);
        return go;
    }

    // Puts child under parent at the parent's origin, on the parent's layer.
    static void Attach(GameObject child, GameObject parent)
    {
        Transform t = child.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        child.layer = parent.layer;
    }

    public static T AddWidget<T>(GameObject go) where T : UIWidget
    {
        int depth = CalculateNextDepth(go);
        GameObject child = new GameObject();
        Attach(child, go);
        T widget = child.AddComponent<T>();
        widget.width = 100;
        widget.height = 100;
        widget.depth = depth;
        return widget;
    }

    static int CalculateNextDepth(GameObject go)
    {
        int depth = -1;
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) depth = Math.Max(depth, w.depth);
        return depth + 1;
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null) return comp;
        }
        return null;
    }

    // "rrggbb" at offset, as in a [rrggbb] colour tag.
    public static Color ParseColor(string text, int offset)
    {
        return new Color(Hex(text, offset) / 255f, Hex(text, offset + 2) / 255f, Hex(text, offset + 4) / 255f, 1f);
    }

    static int Hex(string text, int i)
    {
        int v;
        if (text == null || i + 2 > text.Length) return 255;
        return int.TryParse(text.Substring(i, 2), System.Globalization.NumberStyles.HexNumber, null, out v) ? v : 255;
    }

    static readonly Regex Symbol = new Regex(@"\[(?:[0-9A-Fa-f]{6}|[0-9A-Fa-f]{8}|-|/?[bius]|/?su[bp])\]");

    // Length of the tag starting at index i, or 0.
    internal static int SymbolLength(string text, int i)
    {
        Match m = Symbol.Match(text, i);
        return m.Success && m.Index == i ? m.Length : 0;
    }
}

public static class NGUIMath
{
    public static int RepeatIndex(int val, int max)
    {
        if (max < 1) return 0;
        val %= max;
        return val < 0 ? val + max : val;
    }

    // Bounds of the widgets under trans (itself included), in trans's local space.
    public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive)
    {
        bool any = false;
        Vector3 min = Vector3.zero, max = Vector3.zero;
        foreach (UIWidget w in trans.GetComponentsInChildren<UIWidget>(considerInactive))
        {
            if (!considerInactive && !w.enabled) continue;
            Vector2 a, b;
            w.GetLocalRect(out a, out b);
            Transform wt = w.transform;
            for (int i = 0; i < 4; i++)
            {
                Vector3 corner = new Vector3(i % 2 == 0 ? a.x : b.x, i < 2 ? a.y : b.y, 0f);
                Vector3 p = trans.InverseTransformPoint(wt.TransformPoint(corner));
                if (!any) { min = max = p; any = true; }
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }

    internal static Vector3 Min(Bounds b) { return b.center - b.size * 0.5f; }
    internal static Vector3 Max(Bounds b) { return b.center + b.size * 0.5f; }
}

// Types a label's text out, charsPerSecond characters a second (tags appear whole), then removes itself.
public class TypewriterEffect : MonoBehaviour
{
    public int charsPerSecond = 40;

    UILabel mLabel;
    string mText;
    int mOffset;
    float mNextChar;

    protected virtual void Update()
    {
        if (mLabel == null)
        {
            mLabel = GetComponent<UILabel>();
            if (mLabel == null) { Destroy(this); return; }
            mText = mLabel.text;
            mOffset = 0;
            mNextChar = 0f;
        }
        mNextChar -= Time.deltaTime;
        while (mOffset < mText.Length && mNextChar <= 0f)
        {
            int tag;
            while ((tag = NGUITools.SymbolLength(mText, mOffset)) > 0) mOffset += tag;
            if (mOffset < mText.Length) mOffset++;
            mNextChar += 1f / Math.Max(charsPerSecond, 1);
        }
        mLabel.text = mText.Substring(0, mOffset);
        if (mOffset >= mText.Length) Destroy(this);
    }
}

// The sprite frames it would play are art, which is blank here: the game only turns it on and off.
public class UISpriteAnimation : MonoBehaviour
{
}
