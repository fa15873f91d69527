// Stand-in for the EasyTouch plug-in: EasyTouch (touch count, swipe events; the stationary tolerance is accepted, not kept) and Gesture; the host feeds touches and swipes.
using UnityEngine;

public class Gesture
{
    public int fingerIndex;
    public Vector2 position;
    public Vector2 deltaPosition;
    public GameObject pickObject;
}

public class EasyTouch : MonoBehaviour
{
    public delegate void SwipeStartHandler(Gesture gesture);
    public delegate void SwipeHandler(Gesture gesture);
    public delegate void SwipeEndHandler(Gesture gesture);

    public static event SwipeStartHandler On_SwipeStart;
    public static event SwipeHandler On_Swipe;
    public static event SwipeEndHandler On_SwipeEnd;

    static int touchCount;

    public static int GetTouchCount()
    {
        return touchCount;
    }

    // stand-in only: the number of fingers on the screen.
    public static void SetTouchCount(int count)
    {
        touchCount = Mathf.Max(0, count);
    }

    // Nothing here reads the tolerance, so it is not kept.
    public static void SetStationnaryTolerance(float tolerance)
    {
    }

    // stand-in only: a swipe starts, moves or ends.
    public static void FeedSwipeStart(Gesture gesture)
    {
        SwipeStartHandler handler = On_SwipeStart;
        if (handler != null)
            handler(gesture);
    }

    // stand-in only
    public static void FeedSwipe(Gesture gesture)
    {
        SwipeHandler handler = On_Swipe;
        if (handler != null)
            handler(gesture);
    }

    // stand-in only
    public static void FeedSwipeEnd(Gesture gesture)
    {
        SwipeEndHandler handler = On_SwipeEnd;
        if (handler != null)
            handler(gesture);
    }
}
