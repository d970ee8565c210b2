/*
 * Shows one stat row (icon, title, formatted value and an optional "+delta" suffix) and can count
 * the value from one number to another over time. Populate stops any running count, picks a random
 * colour inside the serialized hue range, stores the options and writes the text through SetValue.
 * AnimateOriginalValue first populates the row at the start value, with the whole difference as
 * the delta. It then starts AnimateValue, which moves amount from the delta into the value each
 * frame, plays the pulse tween, and calls the completion callback. The info button is visible only
 * while a click callback is set.
 */
using LORNETIA;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RosterSuperstarDetailStatTileController : MonoBehaviour {
	[Header("Roster Superstar Detail Stat"), SerializeField]
	private Image icon;

	[SerializeField]
	private LORNETIATextMeshProUGUI title;

	[SerializeField]
	private LORNETIATextMeshProUGUI value;

	[SerializeField]
	private LORNETIATextMeshProUGUI updateValue;

	[SerializeField]
	private Color deltaValueColor;

	/// <summary>
	/// Hue bounds for the random colour picked in each Populate; saturation stays within 0.83–0.89
	/// and brightness within 0.85–0.91, with alpha fixed at 1.
	/// </summary>
	[SerializeField]
	private float animValueHueMin;

	[SerializeField]
	private float animValueHueMax;

	[SerializeField]
	private GameObject infoButton;

	[SerializeField]
	private UITweenController pulseGreenTween;

	public GameObject InfoButton { get { return infoButton; } }

	private System.Action _OnInfoClick;
	/// <summary>
	/// Setting this also shows or hides the info button, so a Populate call without a callback
	/// hides a button that an earlier call showed.
	/// </summary>
	private System.Action onInfoClick {
		get { return _OnInfoClick; }
		set {
			_OnInfoClick = value;
			infoButton.SetActive(!(_OnInfoClick == null));
		}
	}

	private string deltaValueColorHex;

	private string animValueColorHex;
	private bool isPercentage;

	private Coroutine animateValueRoutine;

	/// <summary>
	/// Overwritten only when a caller passes an index other than -1, so a later Populate with the
	/// default keeps the earlier index.
	/// </summary>
	int cachedIndex = -1;

	private void Awake() {
		deltaValueColorHex = "#" + deltaValueColor.ToHexString();
	}

	public void OnClickInfo() {
		// Does nothing when no callback is set.
		if (onInfoClick != null) onInfoClick();}

	public void Populate(Sprite icon, string title, int originalValue, int deltaValue = 0,
		bool isPercentage = false, System.Action onInfoClick = null, int index = -1) {

		// Stops the previous count so it can't overwrite the new values on a later frame or fire
		// its completion callback.
		if (animateValueRoutine != null) {
			StopCoroutine(animateValueRoutine);
			animateValueRoutine = null;
		}

		var animColor = UnityEngine.Random.ColorHSV(animValueHueMin, animValueHueMax, 0.83f, 0.89f, 0.85f, 0.91f, 1, 1);
		animValueColorHex = "#" + animColor.ToHexString();

		this.icon.sprite = icon;
		this.title.text = title;
		this.onInfoClick = onInfoClick;
		this.isPercentage = isPercentage;
        // Stores the index before SetValue runs.
        if (index != -1) cachedIndex = index;
        SetValue(originalValue, deltaValue);
	}

	public void AnimateOriginalValue(Sprite icon, string title, int fromValue, int toValue,
		bool isPercentage = false, System.Action onInfoClick = null, float animateDuration = 0f, System.Action isAnimateDone = null) {

		// Populate has to run first because it stops any running routine; the new routine is
		// started after it, so its handle isn't cleared. Going from 50 to 80, the row first shows
		// 50 with +30.
		Populate(icon, title, fromValue, toValue - fromValue, isPercentage, onInfoClick);
		animateValueRoutine = StartCoroutine(AnimateValue(fromValue, toValue, animateDuration, isAnimateDone));
	}

	/// <summary>
	/// Toggles the pivot x between 1 and 0 and keeps y. Any pivot x other than 1, such as 0.5,
	/// becomes 1 with local x 0; a pivot x of exactly 1 becomes 0 with local x 100.
	/// </summary>
	public void SwapPivot(Transform t) {
		var rt = t as RectTransform;
		if (rt.pivot.x != 1) {
			rt.pivot = new Vector2(1, rt.pivot.y);
			t.SetLocalPositionX(0);
		}
		else {
			rt.pivot = new Vector2(0, rt.pivot.y);
			t.SetLocalPositionX(100);
		}
	}

	private void SetValue(int originalValue, int deltaValue) {
		// N0 adds group separators and no decimals for the current culture, e.g. 12345 becomes
		// "12,345" in English cultures.
		string originalValueParsed = string.Format("{0:N0}", originalValue);
		if (isPercentage) originalValueParsed += "%";
		this.value.text = originalValueParsed;

		string deltaValueParsed = string.Empty;
		// Only a positive delta is shown, so zero or negative deltas clear the suffix; the delta
		// gets no group separators, e.g. "+1500".
		if (deltaValue > 0) {
			deltaValueParsed = "+" + deltaValue;
			if (isPercentage) {
				deltaValueParsed += "%";
			}
		}
		updateValue.text = deltaValueParsed;
	}

	/// <summary>
	/// Counts the value toward toValue while the delta shrinks by the same amount, then waits for
	/// the pulse tween, then runs the callback.
	/// </summary>
	private IEnumerator AnimateValue(int fromValue, int toValue, float animateDuration = 0f, System.Action isAnimateDone = null) {
		if (fromValue != toValue && animateDuration > 0) {
			// Speed is units per second, e.g. 30 over 1.5 s is 20 per second; the clamps below
			// use direction so counting up and down both stop at the target.
			float animateSpeed = (toValue - fromValue) / animateDuration;

			// The value and the remaining delta start summing to toValue, and each step adds to
			// one what it takes from the other.
			float animOriginalValue = fromValue;
			float animDeltaValue = toValue - fromValue;
			float direction = Mathf.Sign(animDeltaValue);
			do {
				float animDelta = Time.deltaTime * animateSpeed;
				animOriginalValue += animDelta;
				// Clamps an overshoot from a long frame onto the target, whichever direction the
				// count runs.
				if ((animOriginalValue - toValue) * direction > 0) {
					animOriginalValue = toValue;
				}

				animDeltaValue -= animDelta;
				if (animDeltaValue * direction < 0) {
					animDeltaValue = 0;
				}

				// The value is floored and the delta ceiled so the two shown numbers still add up:
				// 65.4 and 14.6 show as 65 and +15, which make 80.
				SetValue(Mathf.FloorToInt(animOriginalValue), Mathf.CeilToInt(animDeltaValue));
				yield return null;
			} while ((toValue - animOriginalValue) * direction > 0 || animDeltaValue * direction > 0);
			// The pulse plays only after both numbers reach their ends, and the routine waits
			// until no tween is playing.
			pulseGreenTween.Play();
			while (pulseGreenTween.AnyTweenPlaying()) {
				yield return null;
			}
		}
		else {
			// Equal values or a non-positive duration skip the count and show the final value at
			// once; the routine still waits the given duration before the callback.
			SetValue(toValue, 0);
			yield return new WaitForSeconds(animateDuration);
		}
		// The handle is cleared after the callback, so Populate can tell no count is running.
		if (isAnimateDone != null) isAnimateDone();
		animateValueRoutine = null;
	}

	/// <summary>
	/// Only writes the value and delta text; no tween is started here.
	/// </summary>
	public void PlayArrowTween(int originalValue, int deltaValue) {
		SetValue(originalValue, deltaValue);
	}
}
