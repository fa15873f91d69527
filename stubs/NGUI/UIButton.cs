// Stand-in for the NGUI plug-in: UIButton (onClick list, UIButton.current while it runs, isEnabled) and UIButtonScale.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public GameObject tweenTarget;

    [SerializeField] bool mIsEnabled = true;

    public bool isEnabled
    {
        get { return enabled && mIsEnabled; }
        set { mIsEnabled = value; }
    }

    // stand-in only: a click on the button; refused (false) when it is disabled or not active in the hierarchy.
    public bool Click()
    {
        if (!isEnabled || !gameObject.activeInHierarchy)
            return false;
        EventDelegate.Notify(ref current, this, onClick);
        return true;
    }
}

public class UIButtonScale : MonoBehaviour
{
}
