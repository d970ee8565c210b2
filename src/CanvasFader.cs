/*
 * Fades a GameObject's CanvasGroup out to zero alpha and back to its starting alpha. Init reuses
 * an existing CanvasGroup and remembers its alpha, or adds a new one. FadeBackIn does not call
 * Init, so it relies on an earlier FadeStart to set up the group. After fading back in, it removes
 * a CanvasGroup it added itself, then destroys this component.
 */
using UnityEngine;
using System.Collections;

public class CanvasFader : MonoBehaviour
{
    public CanvasGroup TargetCanvasGroup;
    bool mHadAlready;
    bool mInitDone;
    float mStartAlpha = 1.0f;

    public void Init()
    {
        if (!mInitDone)
        {
            TargetCanvasGroup = GetComponent<CanvasGroup>();
            if (TargetCanvasGroup == null)
            {
                TargetCanvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
            else
            {
                mHadAlready = true;
                mStartAlpha = TargetCanvasGroup.alpha;
            }
        }

        // Set outside the check, so later calls do nothing; the first call overwrites any
        // inspector-assigned TargetCanvasGroup.
        mInitDone = true;
    }

    public void FadeStart(float time)
    {
        Init();
        StartCoroutine(FadeStartCo(time));
    }

    IEnumerator FadeStartCo(float duration)
    {
        float time = 0;
        float rate = 0;
        while (rate < 1.0f)
        {
            time += Time.deltaTime;
            rate = time / duration;

            // rate can pass 1 on the last frame, but Mathf.Lerp clamps it, so alpha ends at
            // exactly 0.
            float val = Mathf.Lerp(mStartAlpha, 0, rate);
            TargetCanvasGroup.SetAlpha(val);
            yield return null;
        }
    }

    public void FadeBackIn(float time)
    {
        StartCoroutine(FadeBackInCo(time));
    }

    IEnumerator FadeBackInCo(float duration)
    {
        float time = 0;
        float rate = 0;
        while (rate < 1.0f)
        {
            time += Time.deltaTime;
            rate = time / duration;

            float val = Mathf.Lerp(0, mStartAlpha, rate);
            TargetCanvasGroup.SetAlpha(val);
            yield return null;
        }

        if (!mHadAlready)
        {
            // A CanvasGroup that existed before Init is kept, with its original alpha restored.
            DestroyImmediate(TargetCanvasGroup);
        }

        Destroy(this);
    }
}
