/*
 * Fades a loading overlay in through a tween when it starts, then on request fades it out and
 * destroys its own GameObject. Each frame the overlay (topAlpha) is pinned back to its parent's
 * pivot and a zero local position. FadeAndDestroy sets the flag that Update reads to drive the
 * fade-out. FadeOutComplete ends both the fade path and the inactive path by destroying the
 * object.
 */
using UnityEngine;

public class LoadingODLScript : MonoBehaviour
{
    public float FadeTime = 0.1f;
    [Header("Assets")]
    public CanvasGroup topAlpha = null;
    public UITweenController FadeInTween;

    private bool isFadeInComplete = false;
    private bool isFadingOut = false;
    private float fadeTimePassed = 0.0f;

    float lastKnownWidth;
    float lastKnownHeight;

    float initialTweenPosTime = -1;

    void Start()
    {
        UpdateScales();
        FadeInTween.PlayWithCallback(FadeInComplete, true);
    }

    void Update()
    {
       bool needsScaling = false;

        if (topAlpha.transform.localPosition != Vector3.zero)
        {
            needsScaling = true;
        }
        if (needsScaling)
            UpdateScales();

        if (isFadingOut)
        {
            // The fade is linear in elapsed time. With FadeTime 0.1 and frames of 0.02 s, alpha
            // steps 0.8, 0.6, 0.4, 0.2, 0, and the object is destroyed after about five frames.
            fadeTimePassed += Time.deltaTime;
            float perc = fadeTimePassed / FadeTime;
            topAlpha.alpha = 1.0f - perc;
            if (perc >= 1.0f)
            {
                isFadingOut = false;
                FadeOutComplete();
            }

        }
    }

    void UpdateScales()
    {


        topAlpha.GetComponent<RectTransform>().pivot = topAlpha.transform.parent.GetComponent<RectTransform>().pivot;

        topAlpha.transform.localPosition = Vector3.zero;
    }

    public void FadeInComplete()
    {
        isFadeInComplete = true;
    }

    public void FadeAndDestroy()
    {
        // Update does not run on an inactive or disabled component, so the fade could never
        // finish; in that case the object is destroyed at once.
        if (isActiveAndEnabled)
        {
            isFadingOut = true;
        }
        else
        {
            FadeOutComplete();
        }
    }

    void FadeOutComplete()
    {
        GameObject.Destroy(gameObject);
    }
}
