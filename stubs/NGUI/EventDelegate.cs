// Stand-in for the NGUI plug-in: EventDelegate, the callback lists that NGUI widgets run on a change or a click.
using System.Collections.Generic;

// Kept as NGUI serializes it, target component and method name, so a copied button calls its (remapped) target.
[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [UnityEngine.SerializeField] UnityEngine.MonoBehaviour mTarget;
    [UnityEngine.SerializeField] string mMethodName;
    Callback mCallback;

    public EventDelegate(Callback call)
    {
        mCallback = call;
        mTarget = call == null ? null : call.Target as UnityEngine.MonoBehaviour;
        mMethodName = call == null ? null : call.Method.Name;
    }

    // A callback whose target component or object was destroyed is skipped, as NGUI skips invalid delegates.
    public bool isValid
    {
        get
        {
            if (mCallback == null && mTarget != null)
                mCallback = (Callback)System.Delegate.CreateDelegate(typeof(Callback), mTarget, mMethodName);
            if (mCallback == null)
                return false;
            UnityEngine.Object target = mCallback.Target as UnityEngine.Object;
            return !(mCallback.Target is UnityEngine.Object) || target != null;
        }
    }

    public bool Execute()
    {
        if (!isValid)
            return false;
        mCallback();
        return true;
    }

    // Adds the callback unless the list already holds it; returns the list's delegate for it.
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null || callback == null)
            return null;
        foreach (EventDelegate del in list)
        {
            if (del != null && Equals(del.mCallback, callback))
                return del;
        }
        EventDelegate added = new EventDelegate(callback);
        list.Add(added);
        return added;
    }

    // Runs every delegate in order; delegates added while it runs are run too.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
            return;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null)
                list[i].Execute();
        }
    }

    // Runs list with the widget's static "current" set to sender, then puts the previous value back.
    internal static void Notify<T>(ref T current, T sender, List<EventDelegate> list) where T : class
    {
        T previous = current;
        current = sender;
        try
        {
            Execute(list);
        }
        finally
        {
            current = previous;
        }
    }
}
