using System.Collections;
using UnityEngine;

/// <summary>
/// Game-wide event bus. Handlers receive the bus itself as sender. Deferred deliveries run on the
/// hidden coroutine host that survives scene loads (I2.CoroutineManager).
/// </summary>
public class EventsManager
{
    public delegate void GameEventHandler(EventsManager sender, GameEventArgs gameEvent);

    private static readonly EventsManager mInstance = new EventsManager();
    private static GameEventHandler mHandlers;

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
            handlers(mInstance, gameEvent);
    }

    /// <summary>
    /// Delivers the event on the next frame instead of now.
    /// </summary>
    public static void SendEventDeferred(GameEventArgs gameEvent)
    {
        I2.CoroutineManager.Start(SendNextFrame(gameEvent));
    }

    private static IEnumerator SendNextFrame(GameEventArgs gameEvent)
    {
        yield return null;
        SendEvent(gameEvent);
    }
}
