// Stand-in for the NGUI plug-in: the widgets that hold a value (UISlider, UIToggle, UIInput, UIPopupList); a value change runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
    public static UISlider current;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] float mValue = 1f;
    bool mStarted;

    void Start() { mStarted = true; }

    // 0..1; a change runs onChange with UISlider.current set, once the slider has started and is active.
    public float value
    {
        get { return mValue; }
        set
        {
            float clamped = Mathf.Clamp01(value);
            if (clamped == mValue)
                return;
            mValue = clamped;
            if (mStarted && gameObject.activeInHierarchy)
                EventDelegate.Notify(ref current, this, onChange);
        }
    }
}

public class UIToggle : MonoBehaviour
{
    public static UIToggle current;

    static readonly List<UIToggle> awake = new List<UIToggle>();

    // Toggles with the same non-zero group are exclusive: turning one on turns the others off.
    public int group;
    // The value the toggle takes when it starts; until then value reads and writes it.
    public bool startsActive;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    bool mIsActive;
    bool mStarted;

    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (mStarted)
                Set(value);
            else
                startsActive = value;
        }
    }

    void Awake()
    {
        if (!awake.Contains(this))
            awake.Add(this);
    }

    void OnDestroy()
    {
        awake.Remove(this);
    }

    void Start()
    {
        if (mStarted)
            return;
        mStarted = true;
        mIsActive = !startsActive;
        Set(startsActive);
    }

    void Set(bool state)
    {
        if (mIsActive == state)
            return;
        if (state && group != 0)
        {
            awake.RemoveAll(t => t == null);
            foreach (UIToggle other in awake.ToArray())
            {
                if (other != this && other.group == group)
                    other.value = false;
            }
        }
        mIsActive = state;
        EventDelegate.Notify(ref current, this, onChange);
    }
}

public class UIInput : MonoBehaviour
{
    public static UIInput current;

    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();

    [SerializeField] string mValue = string.Empty;

    public string value
    {
        get { return mValue; }
        set
        {
            string text = value ?? string.Empty;
            if (text == mValue)
                return;
            mValue = text;
            EventDelegate.Notify(ref current, this, onChange);
        }
    }

    // What pressing Enter in the field does: runs onSubmit with UIInput.current set (the host's way to submit).
    public void Submit()
    {
        EventDelegate.Notify(ref current, this, onSubmit);
    }
}

public class UIPopupList : MonoBehaviour
{
    public static UIPopupList current;

    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] string mValue;

    public string value
    {
        get { return mValue; }
        set
        {
            if (value == mValue)
                return;
            mValue = value;
            EventDelegate.Notify(ref current, this, onChange);
        }
    }
}
