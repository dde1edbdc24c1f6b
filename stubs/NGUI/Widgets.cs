// Stand-in for NGUI 3.0.x: widgets, atlases and panels; they keep their values, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;

    public Color color { get { return mColor; } set { mColor = value; } }
    public float alpha { get { return mColor.a; } set { mColor.a = value; } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
    public int width { get { return mWidth; } set { mWidth = Math.Max(value, 2); } }
    public int height { get { return mHeight; } set { mHeight = Math.Max(value, 2); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Vector2 localSize { get { return new Vector2(width, height); } }
    public Transform cachedTransform { get { return transform; } }

    // Corners of the widget's rectangle in its own local space, from its pivot and size.
    internal void GetLocalRect(out Vector2 min, out Vector2 max)
    {
        int p = (int)mPivot;
        float px = (p % 3) * 0.5f, py = 1f - (p / 3) * 0.5f;
        min = new Vector2(-px * width, -py * height);
        max = new Vector2((1f - px) * width, (1f - py) * height);
    }
}

public class UILabel : UIWidget
{
    /// <summary>
    /// Only None is defined here, while NGUI's UILabel.Effect also has Shadow and Outline.
    /// </summary>
    public enum Effect { None }

    [SerializeField] string mText = "";
    [SerializeField, HideInInspector] UIFont mFont;
    [SerializeField] int mMaxLineCount;
    [SerializeField] Effect mEffectStyle = Effect.None;
    [SerializeField] Color mEffectColor = Color.black;
    [SerializeField] Vector2 mEffectDistance = new Vector2(1f, 1f);

    public string text { get { return mText; } set { mText = value ?? ""; } }
    public UIFont font { get { return mFont; } set { mFont = value; } }
    public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = Math.Max(value, 0); } }
    public bool multiLine { get { return mMaxLineCount != 1; } set { mMaxLineCount = value ? 0 : 1; } }
    public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }
    public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
    public Vector2 effectDistance { get { return mEffectDistance; } set { mEffectDistance = value; } }
}

public class UISprite : UIWidget
{
    [SerializeField, HideInInspector] UIAtlas mAtlas;
    [SerializeField] string mSpriteName = "";

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }
}

public class UITexture : UIWidget
{
    [SerializeField] Texture mTexture;

    public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}

public class UIFont : MonoBehaviour
{
}

[Serializable]
public class UISpriteData
{
    public string name = "";
    public int width;
    public int height;
}

public class UIAtlas : MonoBehaviour
{
    [SerializeField] Material material;
    [SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

    public Material spriteMaterial { get { return material; } set { material = value; } }

    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (UISpriteData sd in mSprites)
            if (sd != null && sd.name == name) return sd;
        return null;
    }
}

public class UIDrawCall : MonoBehaviour
{
    /// <summary>
    /// Only None and SoftClip are defined here, while NGUI's clipping modes also include AlphaClip.
    /// </summary>
    public enum Clipping { None, SoftClip }
}

public class UIPanel : MonoBehaviour
{
    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth;
    [SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 0f, 0f);

    // Told when a scroll moves the clipped region (UIWrapContent listens).
    internal Action<UIPanel> onClipMove;

    public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp(value, 0f, 1f); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }
    public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }

    // Offset that brings content [min,max] (panel space) inside the clip region, or covering it when larger.
    internal Vector3 ConstrainOffset(Vector2 min, Vector2 max)
    {
        if (mClipping == UIDrawCall.Clipping.None) return Vector3.zero;
        Vector4 cr = mClipRange;
        return new Vector3(
            Constrain(min.x, max.x, cr.x - cr.z * 0.5f, cr.x + cr.z * 0.5f),
            Constrain(min.y, max.y, cr.y - cr.w * 0.5f, cr.y + cr.w * 0.5f), 0f);
    }

    static float Constrain(float min, float max, float areaMin, float areaMax)
    {
        bool larger = max - min > areaMax - areaMin;
        if (larger ? min > areaMin : min < areaMin) return areaMin - min;
        if (larger ? max < areaMax : max > areaMax) return areaMax - max;
        return 0f;
    }

    // The panel's object moved by offset: the clip region moves back, so the view stays put.
    internal void MoveClip(Vector3 offset)
    {
        mClipRange.x -= offset.x;
        mClipRange.y -= offset.y;
        if (onClipMove != null) onClipMove(this);
    }
}

public class UIRoot : MonoBehaviour
{
}
