using System.Collections;
using UnityEngine;

/// <summary>
/// Game-wide event bus. Handlers receive the bus itself as sender. The bus lives on a hidden
/// object that survives scene loads, which also runs the deferred deliveries.
/// </summary>
public class EventsManager : MonoBehaviour
{
    public delegate void GameEventHandler(EventsManager sender, GameEventArgs gameEvent);

    private static EventsManager mInstance;
    private static GameEventHandler mHandlers;

    private static EventsManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject obj = new GameObject("_EventsManager");
                obj.hideFlags |= HideFlags.HideAndDontSave;
                mInstance = obj.AddComponent<EventsManager>();
                DontDestroyOnLoad(obj);
            }
            return mInstance;
        }
    }

    public static void Register(GameEventHandler handler)
    {
        mHandlers -= handler;
        mHandlers += handler;
    }

    public static void UnRegister(GameEventHandler handler)
    {
        mHandlers -= handler;
    }

    public static void SendEvent(GameEventArgs gameEvent)
    {
        GameEventHandler handlers = mHandlers;
        if (handlers != null)
            handlers(Instance, gameEvent);
    }

    /// <summary>
    /// Delivers the event on the next frame instead of now.
    /// </summary>
    public static void SendEventDeferred(GameEventArgs gameEvent)
    {
        Instance.StartCoroutine(Instance.SendNextFrame(gameEvent));
    }

    private IEnumerator SendNextFrame(GameEventArgs gameEvent)
    {
        yield return null;
        SendEvent(gameEvent);
    }
}
