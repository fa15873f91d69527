// Stand-in for the EasyTouch plug-in: EasyJoystick, an on-screen joystick whose circular area is placed by its anchor and offset.
using UnityEngine;

public class EasyJoystick : MonoBehaviour
{
    public enum JoystickAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    [SerializeField] JoystickAnchor mJoyAnchor = JoystickAnchor.LowerLeft;
    [SerializeField] Vector2 mOffset = Vector2.zero;
    [SerializeField] float mZoneRadius = 100f;

    public JoystickAnchor JoyAnchor { get { return mJoyAnchor; } set { mJoyAnchor = value; } }
    public Vector2 JoystickPositionOffset { get { return mOffset; } set { mOffset = value; } }

    // Centre of the joystick circle in GUI coordinates (origin top left): the circle touches the anchored
    // screen edges, then moves by JoystickPositionOffset.
    Vector2 GuiCenter()
    {
        int column = (int)mJoyAnchor % 3;
        int row = (int)mJoyAnchor / 3;
        float x = mZoneRadius + column * (Screen.width - 2f * mZoneRadius) / 2f;
        float y = mZoneRadius + row * (Screen.height - 2f * mZoneRadius) / 2f;
        return new Vector2(x + mOffset.x, y + mOffset.y);
    }

    // True when screenPos (pixels, origin bottom left, as Input.mousePosition and Gesture.position) is inside the circle.
    public bool TestPoint(Vector2 screenPos)
    {
        Vector2 center = GuiCenter();
        float dx = screenPos.x - center.x;
        float dy = (Screen.height - screenPos.y) - center.y;
        return dx * dx + dy * dy <= mZoneRadius * mZoneRadius;
    }
}
