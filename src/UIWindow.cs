/*
 * Shows and hides a panel, either at once or with a coroutine that lerps the UIPanel's alpha over
 * fadeDuration seconds of real time, so the fade still runs while Time.timeScale is zero. Each
 * Show or Hide first stops any running fade, so the latest call wins and continues from the
 * current alpha.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// A menu panel that shows and hides itself, at once or fading its UIPanel's alpha over
/// fadeDuration seconds of real time. A hidden window's object is inactive.
/// </summary>
public class UIWindow : MonoBehaviour
{
    public float fadeDuration = 0.25f;

    private UIPanel panel;

    void Awake()
    {
        panel = GetComponent<UIPanel>();
    }

    public void Show(bool instant = false)
    {
        StopAllCoroutines();
        gameObject.SetActive(true);

        // Unity can't start a coroutine on an object that is inactive in the hierarchy, so in that
        // case the alpha is set at once.
        if (instant || fadeDuration <= 0 || !gameObject.activeInHierarchy)
        {
            SetAlpha(1);
            return;
        }

        StartCoroutine(Fade(GetAlpha(), 1, false));
    }

    public void Hide(bool instant = false)
    {
        StopAllCoroutines();

        if (instant || fadeDuration <= 0 || !gameObject.activeInHierarchy)
        {
            SetAlpha(0);
            gameObject.SetActive(false);
            return;
        }

        StartCoroutine(Fade(GetAlpha(), 0, true));
    }

    IEnumerator Fade(float from, float to, bool deactivateAtEnd)
    {
        float startTime = Time.realtimeSinceStartup;
        float elapsed = 0;
        while (elapsed < fadeDuration)
        {
            SetAlpha(Mathf.Lerp(from, to, elapsed / fadeDuration));
            yield return null;
            elapsed = Time.realtimeSinceStartup - startTime;
        }

        SetAlpha(to);
        if (deactivateAtEnd)
            gameObject.SetActive(false);
    }

    float GetAlpha()
    {
        if (panel == null)
            panel = GetComponent<UIPanel>();
        // Without a UIPanel, the window counts as fully visible when it is active and as hidden
        // otherwise.
        return (panel != null) ? panel.alpha : (gameObject.activeSelf ? 1 : 0);
    }

    void SetAlpha(float alpha)
    {
        if (panel == null)
            panel = GetComponent<UIPanel>();
        if (panel != null)
            panel.alpha = alpha;
    }
}
