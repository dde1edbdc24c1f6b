// Stand-in for NGUI 3.0.x: UICamera's event messages and the controls that answer them (buttons, toggles, sliders, inputs, popups).
// [HideInInspector] marks the optional references that NGUI reads as "none" when unset: views leave them null.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>
    /// None of these three settings is ever read: this stub takes no mouse or touch input, while
    /// NGUI's UICamera raycasts it and sends the event messages itself.
    /// </summary>
    public LayerMask eventReceiverMask = -1;
    public bool stickyPress = true;
    public bool allowMultiTouch = true;

    // Sends an event message (OnClick, OnPress, OnDrag...) by name to an object that can receive it.
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        Collider col = go.GetComponent<Collider>();
        if (col != null && !col.enabled) return;
        go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>
/// There are no hover or pressed colours and no tweens here, unlike NGUI's UIButtonColor.
/// </summary>
public class UIButtonColor : MonoBehaviour
{
    bool mInitDone;
    Color mColor;

    public Color defaultColor
    {
        get { Init(); return mColor; }
        set { Init(); mColor = value; }
    }

    protected UIWidget targetWidget
    {
        get { return GetComponent<UIWidget>(); }
    }

    void Init()
    {
        if (mInitDone) return;
        mInitDone = true;
        UIWidget w = targetWidget;
        mColor = w != null ? w.color : Color.white;
    }
}

public class UIButton : UIButtonColor
{
    public Color disabledColor = Color.gray;

    public bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider col = GetComponent<Collider>();
            return col == null || col.enabled;
        }
        set
        {
            Collider col = GetComponent<Collider>();
            if (col != null) col.enabled = value;
            else enabled = value;
            UpdateColor(value, false);
        }
    }

    /// <summary>
    /// immediate is ignored and the colour is set at once, where NGUI tweens to it unless immediate
    /// is true.
    /// </summary>
    public void UpdateColor(bool shouldBeEnabled, bool immediate)
    {
        UIWidget w = targetWidget;
        if (w != null) w.color = shouldBeEnabled ? defaultColor : disabledColor;
    }
}

public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger { OnClick, OnPress, OnRelease }

    [HideInInspector] public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;

    protected virtual void OnPress(bool isPressed)
    {
        if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
    }

    protected virtual void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick) Send();
    }

    protected virtual void Send()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        if (target == null) target = gameObject;
        target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

public class UIToggle : MonoBehaviour
{
    static readonly List<UIToggle> list = new List<UIToggle>();
    public static UIToggle current;

    public int group;
    public bool startsActive;
    public bool optionCanBeNone;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    // Legacy receiver (3.0 still reads it): functionName is sent to eventReceiver on each change.
    [HideInInspector] public GameObject eventReceiver;
    public string functionName = "";

    bool mIsActive = true;
    bool mStarted;

    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted) startsActive = value;
            else if (group == 0 || value || optionCanBeNone) Set(value);
        }
    }

    void OnEnable() { list.Add(this); }
    void OnDisable() { list.Remove(this); }

    void Start()
    {
        if (mStarted) return;
        mIsActive = startsActive;
        mStarted = true;
    }

    void OnClick()
    {
        if (enabled) value = !value;
    }

    void Set(bool state)
    {
        // Nothing is drawn here, where NGUI's UIToggle also shows or hides its activeSprite.
        if (mIsActive == state) return;
        if (state && group != 0)
            foreach (UIToggle t in list.ToArray())
                if (t != this && t.group == group && t.mIsActive) t.Set(false);
        mIsActive = state;
        UIToggle prev = current;
        current = this;
        EventDelegate.Execute(onChange);
        if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
            eventReceiver.SendMessage(functionName, state, SendMessageOptions.DontRequireReceiver);
        current = prev;
    }
}

public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;

    public List<EventDelegate> onChange = new List<EventDelegate>();
    // Legacy receiver (3.0 still reads it): functionName is sent to eventReceiver on each change.
    [HideInInspector] public GameObject eventReceiver;
    public string functionName = "";

    [SerializeField] protected float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            // Only the number changes: no foreground or thumb widget is redrawn as in NGUI.
            float after = Mathf.Clamp(value, 0f, 1f);
            if (mValue == after) return;
            mValue = after;
            UIProgressBar prev = current;
            current = this;
            EventDelegate.Execute(onChange);
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
                eventReceiver.SendMessage(functionName, after, SendMessageOptions.DontRequireReceiver);
            current = prev;
        }
    }
}

public class UISlider : UIProgressBar
{
    // A drag along the bar moves the value by the part of the bar's width dragged over.
    void OnDrag(Vector2 delta)
    {
        UIWidget bar = GetComponent<UIWidget>();
        // NGUI's UISlider sets the value from where the pointer meets the bar; here the drag is
        // added instead, so 50 units dragged on a 200-wide bar add 0.25.
        if (enabled && bar != null) value += delta.x / bar.width;
    }
}

public class UIScrollBar : UIProgressBar
{
    [SerializeField] float mSize = 1f;

    public float barSize { get { return mSize; } set { mSize = Mathf.Clamp(value, 0f, 1f); } }
}

/// <summary>
/// This input takes no keyboard input and has no caret or submit, unlike NGUI's UIInput; its text
/// changes only when value is set.
/// </summary>
public class UIInput : MonoBehaviour
{
    public static UIInput current;

    [HideInInspector] public UILabel label;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] string mValue = "";
    [SerializeField] string mDefaultText = "";

    public string defaultText { get { return mDefaultText; } set { mDefaultText = value ?? ""; UpdateLabel(); } }

    public string value
    {
        get { return mValue; }
        set
        {
            value = value ?? "";
            if (mValue == value) return;
            mValue = value;
            UpdateLabel();
            UIInput prev = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = prev;
        }
    }

    // With no default text of its own, the input keeps the text its label was made with as the hint.
    void Start()
    {
        if (mDefaultText.Length == 0 && label != null) mDefaultText = label.text ?? "";
        UpdateLabel();
    }

    void UpdateLabel()
    {
        if (label != null) label.text = mValue.Length > 0 ? mValue : mDefaultText;
    }
}

/// <summary>
/// This list opens no popup on click as NGUI's does, and items is never read here.
/// </summary>
public class UIPopupList : MonoBehaviour
{
    public static UIPopupList current;

    public List<string> items = new List<string>();
    [HideInInspector] public UILabel textLabel;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    // Legacy receiver (3.0 still reads it): functionName is sent to eventReceiver on each change.
    [HideInInspector] public GameObject eventReceiver;
    public string functionName = "";

    [SerializeField] string mSelectedItem;

    public string value
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value) return;
            mSelectedItem = value;
            if (textLabel != null) textLabel.text = value;
            UIPopupList prev = current;
            current = this;
            EventDelegate.Execute(onChange);
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
                eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
            current = prev;
        }
    }
}
