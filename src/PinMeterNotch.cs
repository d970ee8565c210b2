/*
 * Shows a pin-meter notch that briefly displays either a match count or a pinned-state indicator.
 * Init records whether the notch is pinned, tints the notch image and clears the count text.
 * ShowMatchCount restarts a coroutine that mirrors the notch if flipped. When pinned, it then
 * blanks the text and plays the pin-active show tween. Otherwise it writes the count, plays the
 * combo show tween, waits one second and calls HideMatchCount. HideMatchCount plays the hide tween
 * that matches the pinned state, and matchCountShown keeps show and hide tweens paired.
 */
using DG.Tweening;
using JetBrains.Annotations;
using MisaFen;
using MisaFen.Abilities;
using MisaFen.Audio;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PinMeterNotch : MonoBehaviour
{
    public Image notchImage;
    public LORNETIATextMeshProUGUI matchCountText;

	public UITweenController showComboCountTween;
	public UITweenController hideComboCountTween;
	public UITweenController showPinStateActiveTween;
	public UITweenController hidePinStateActiveTween;

	/// <summary>
	/// True from the moment a show tween plays until its hide tween plays, so repeated show or hide
	/// calls don't replay the same tween.
	/// </summary>
	private bool matchCountShown = false;
    private Coroutine mShowMatchRot;

	public bool pinned { get; private set; }

	public void Init(bool _pinned, Color c)
	{
		pinned = _pinned;
		if (notchImage != null)
        {
            notchImage.color = c;
        }

        UpdateMatchCountText(0);
    }
	
	/// <summary>
	/// Zero or negative counts clear the text; a count of 3 gives "X3".
	/// </summary>
	public void UpdateMatchCountText(int matchCount)
	{
		if (matchCountText != null)
		{
			if (matchCount <= 0)
			{
				matchCountText.text = string.Empty;
			}
			else
			{
				matchCountText.text = "X" + matchCount;
			}
		}
	}
	public void ShowMatchCount(int matchCount, bool flipped)
	{
        // Stopping the running coroutine lets a new count restart the one-second timer, so an
        // earlier run can't hide the newer count early.
        if (mShowMatchRot != null)
		{
            StopCoroutine(mShowMatchRot);
        }

        mShowMatchRot = StartCoroutine(ShowMatchCountCoroutine(matchCount, flipped));
    }

    private IEnumerator ShowMatchCountCoroutine(int matchCount, bool flipped)
    {
        if (flipped == true)
        {
            // A negative X scale mirrors this transform and everything under it.
            this.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
        }
        else
        {
            this.transform.localScale = Vector3.one;
        }

        // In the pinned state the count text is blanked and nothing hides the indicator
        // automatically; it stays until HideMatchCount is called.
        if (pinned == true)
        {
            UpdateMatchCountText(0);
			if (matchCountShown == false && showPinStateActiveTween != null)
			{
				showPinStateActiveTween.Play();
				matchCountShown = true;
            }

            yield return null;
        }
        else
        {

            UpdateMatchCountText(matchCount);

			if (matchCountShown == false && showComboCountTween != null)
			{
				showComboCountTween.Play();
				matchCountShown = true;
			}

            // Non-pinned counts hide themselves after one second unless ShowMatchCount or
            // HideMatchCount stops this coroutine first.
            yield return new WaitForSeconds(1.0f);

			HideMatchCount();
        }
        mShowMatchRot = null;
    }
    
	public void HideMatchCount()
	{
		if (mShowMatchRot != null)
		{
			StopCoroutine(mShowMatchRot);
		}
		// The pinned flag chooses the hide tween that pairs with the show tween played earlier.
		// The shown flag clears only when a tween actually plays, so a missing hide tween leaves
		// the notch counted as shown.
		if (pinned == true)
		{
			if (matchCountShown == true && hidePinStateActiveTween != null)
			{
				hidePinStateActiveTween.Play();
				matchCountShown = false;
			}
		}
		else
		{
			if (matchCountShown == true && hideComboCountTween != null)
			{
				hideComboCountTween.Play();
				matchCountShown = false;
			}
        }
	}

	public bool IsMatchCountShown()
	{
		return matchCountShown;
	}
}
