/*
 * Fader.Flash stops any running coroutine first, so a new flash restarts from a clear overlay.
 * Instance falls back to FindObjectOfType when Awake has not yet set it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen flash over the UI: the overlay fades in, the callback runs, then it fades out.
/// </summary>
public class Fader : MonoBehaviour
{
    static Fader instance;

    [SerializeField]
    Image overlay;

    public static Fader Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<Fader>();
            }

            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public void Flash(float fadeIn, float fadeOut, Action onFlash)
    {
        StopAllCoroutines();
        StartCoroutine(FlashOverTime(fadeIn, fadeOut, onFlash));
    }

    IEnumerator FlashOverTime(float fadeIn, float fadeOut, Action onFlash)
    {
        // At 60 frames per second a fadeIn of 0.5 runs 30 frames, alpha climbing by 1/30. A zero
        // fadeIn skips the loop, so there is no division by zero.
        for (var elapsed = 0f; elapsed < fadeIn; elapsed += Time.deltaTime)
        {
            SetAlpha(elapsed / fadeIn);
            yield return null;
        }

        SetAlpha(1);

        if (onFlash != null)
        {
            onFlash();
        }

        for (var elapsed = 0f; elapsed < fadeOut; elapsed += Time.deltaTime)
        {
            SetAlpha(1 - elapsed / fadeOut);
            yield return null;
        }

        SetAlpha(0);
    }

    void SetAlpha(float alpha)
    {
        overlay.color = new Color(0, 0, 0, alpha);
    }
}
