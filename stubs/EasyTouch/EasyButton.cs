// Stand-in for the EasyTouch plug-in: EasyButton, an on-screen touch button that raises On_ButtonDown/On_ButtonUp with its object's name.
using UnityEngine;

public class EasyButton : MonoBehaviour
{
    public enum ButtonAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public delegate void ButtonDownHandler(string buttonName);
    public delegate void ButtonUpHandler(string buttonName);

    public static event ButtonDownHandler On_ButtonDown;
    public static event ButtonUpHandler On_ButtonUp;

    [SerializeField] ButtonAnchor mAnchor = ButtonAnchor.LowerRight;
    [SerializeField] Vector2 mOffset = Vector2.zero;
    [SerializeField] Vector2 mSize = new Vector2(64f, 64f);
    [SerializeField] Texture2D mNormalTexture;
    [SerializeField] Texture2D mActiveTexture;

    public ButtonAnchor Anchor { get { return mAnchor; } set { mAnchor = value; } }
    public Vector2 Offset { get { return mOffset; } set { mOffset = value; } }
    public Texture2D NormalTexture { get { return mNormalTexture; } set { mNormalTexture = value; } }
    public Texture2D ActiveTexture { get { return mActiveTexture; } set { mActiveTexture = value; } }

    // The button's area in GUI coordinates (origin at the top left of the screen): the anchor's corner, edge
    // middle or centre, moved by Offset.
    public Rect GetButtonRect()
    {
        int column = (int)mAnchor % 3;
        int row = (int)mAnchor / 3;
        float x = column * (Screen.width - mSize.x) / 2f;
        float y = row * (Screen.height - mSize.y) / 2f;
        return new Rect(x + mOffset.x, y + mOffset.y, mSize.x, mSize.y);
    }

    // stand-in only: a finger goes down on the button object named objectName (it counts as a touch until
    // HostRelease), raising On_ButtonDown with that name.
    public static void HostPress(string objectName)
    {
        EasyTouch.SetTouchCount(EasyTouch.GetTouchCount() + 1);
        ButtonDownHandler handler = On_ButtonDown;
        if (handler != null)
            handler(objectName);
    }

    // stand-in only: the finger leaves the button (one touch fewer), raising On_ButtonUp with that name.
    public static void HostRelease(string objectName)
    {
        EasyTouch.SetTouchCount(Mathf.Max(0, EasyTouch.GetTouchCount() - 1));
        ButtonUpHandler handler = On_ButtonUp;
        if (handler != null)
            handler(objectName);
    }
}
