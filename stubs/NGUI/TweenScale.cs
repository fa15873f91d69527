// Stand-in for the NGUI plug-in: TweenScale, which animates a transform's localScale from "from" to "to" over "duration".
using UnityEngine;

public class TweenScale : MonoBehaviour
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;
    public float duration = 1f;

    float mElapsed;

    // Adds or reuses the object's TweenScale and starts it from the current scale; the caller may set "from" afterwards.
    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tween = go.GetComponent<TweenScale>();
        if (tween == null)
            tween = go.AddComponent<TweenScale>();
        tween.from = go.transform.localScale;
        tween.to = scale;
        tween.duration = duration;
        tween.mElapsed = 0f;
        tween.enabled = true;
        if (duration <= 0f)
        {
            go.transform.localScale = scale;
            tween.enabled = false;
        }
        return tween;
    }

    // NGUI tweens ignore the time scale by default.
    void Update()
    {
        mElapsed += Time.unscaledDeltaTime;
        float factor = duration > 0f ? Mathf.Clamp01(mElapsed / duration) : 1f;
        transform.localScale = Vector3.Lerp(from, to, factor);
        if (factor >= 1f)
            enabled = false;
    }
}
