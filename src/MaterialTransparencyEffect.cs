/*
 * Fades the _TintColor alpha of child renderers toward mTargetTransparency while
 * SetTransparency(true) is called, and back up to 1 once the calls stop. Update clears the flag at
 * the end of every frame, so callers must set it again each frame to keep the fade. Start caches
 * the renderers and switches materials without _TintColor to a desaturate shader.
 */
using UnityEngine;

public class MaterialTransparencyEffect : MonoBehaviour
{
    public GameObject[] ChildObj;

    Color mOriginalColor;
    float mTargetTransparency;
    float mCurrentTransparency = 0.3f;
    float mFallOff = 0.5f;
    bool mTransparencyFlag = true;

    Renderer[] mRenderers;

    public void SetTransparency(bool flag)
    {
        mTransparencyFlag = flag;
    }

    void Start()
    {
        // Allocated before the null check, so a null ChildObj throws here and the material setup
        // never runs.
        mRenderers = new Renderer[ChildObj.Length];
        
        if (ChildObj != null)
        {
            for (int i = 0; i < ChildObj.Length; i++)
            {
                mRenderers[i] = ChildObj[i].GetComponent<Renderer>();
            }
        }
        if (ChildObj != null)
        {
            for (int i = 0; i < mRenderers.Length; i++)
            {
                if (mRenderers[i] != null)
                {
                    if (mRenderers[i].material != null)
                    {
                        if (mRenderers[i].material.HasProperty("_TintColor"))
                        {
                            mOriginalColor = mRenderers[i].material.GetColor("_TintColor");
                            // With several tinted renderers, the last one's alpha becomes the
                            // shared starting value.
                            mCurrentTransparency = mOriginalColor.a;
                        }
                        else
                        {
                            Material myMaterial = mRenderers[i].material;

                            if (myMaterial != null)
                            {
                                myMaterial.shader = Shader.Find("LORNETIA/Desaturate_Z");
                            }
                        }
                    }
                    else
                    {
                        mCurrentTransparency = 1;
                    }
                }
            }
        }
    }

    void Update()
    {
        // Only the first renderer is checked before the whole update is skipped.
        if (mRenderers.Length == 0 || mRenderers[0]==null)
        {
            return;
        }

        if (mTransparencyFlag)
        {
            if (mCurrentTransparency > mTargetTransparency)
            {
                // mTargetTransparency is never assigned here, so it is 0 and alpha moves at 1 /
                // 0.5 = 2 per second, going from 1 to 0 in half a second; a final overshoot is
                // snapped to the target next frame.
                mCurrentTransparency -= ((1 - mTargetTransparency) * Time.deltaTime) / mFallOff;
            }
            else
            {
                mCurrentTransparency = mTargetTransparency;
            }
        }
        else
        {
            mCurrentTransparency += ((1 - mTargetTransparency) * Time.deltaTime) / mFallOff;

            if (mCurrentTransparency > 1)
            {
                mCurrentTransparency = 1;
            }
        }

        for (int i = 0; i < mRenderers.Length; i++)
        {
            if (mRenderers[i] != null)
            {
                if (mRenderers[i].material.HasProperty("_TintColor"))
                {
                    Color curColor = mRenderers[i].material.GetColor("_TintColor");
                    curColor.a = mCurrentTransparency;
                    mRenderers[i].material.SetColor("_TintColor", curColor);
                }
            }
        }

        // Reset every frame, so the fade back to opaque starts on the first frame without a
        // SetTransparency(true) call.
        mTransparencyFlag = false;
    }
}
