/*
 * A tab button in a tab strip. It shows a label built from a prefix, a name and a suffix, shows a
 * count bubble through a StackBubbleSpawner, and plays select, deselect or reset tweens. It also
 * toggles end-cap or default artwork depending on its position among tabManager.numTabs.
 * AddClickListener must run first to store the tab manager: until then UpdateEndCap returns early
 * on every frame and clicks do nothing. Update waits until the stroke marks have a non-zero size,
 * then sets the tween scales once.
 */
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GenericTabButtonScript : MonoBehaviour
{
	public LORNETIATextMeshProUGUI Val_ButtonName;

	public StackBubbleSpawner stackSpawner;

	/// <summary>
	/// Captured in Start. UpdateStackPositionOffset adds its offset to this value, so an offset
	/// applied before Start runs is measured from the zero vector.
	/// </summary>
	private Vector2 initialStackPosition;

	/// <summary>
	/// Once set, later UpdateStackPositionOffset calls are ignored, so only the first offset ever
	/// takes effect.
	/// </summary>
	private bool isOffsetApplied;

	public UITweenController SelectTween;

	public UITweenController DeselectTween;

	public UITweenController ResetTween;

	public UITabManager tabManager;

	public GameObject highDiv;

	public GameObject lowDiv;

	public GameObject buttonFlipEdgeDetail;

	public Image[] colorizeBGImages;

	public Image[] colorizeGlowImages;

	public Image Background_Default;

	public Image Background_EndCap;

	public Image Highlight_Default;

	public Image Highlight_EndCap;

	public Image strokeMarks;

	/// <summary>
	/// Passed to StrokeScale.StrokeScaleViaPadding when the stroke-mark scale tweens are set up.
	/// </summary>
	public float strokeMarkScaledPadding;

	private bool isStrokeScaleApplied;

	public AudioClip clickSound;

	public int tabIndex;

	/// <summary>
	/// Stays false while tabManager is null, so Update keeps retrying UpdateEndCap on each frame.
	/// </summary>
	private bool isEndCapUpdated;

	/// <summary>
	/// The prefix and suffix persist across calls; the literal string "null" passed as an argument
	/// means "keep the stored value".
	/// </summary>
	private string prependText = string.Empty;

	private string appendText = string.Empty;

	/// <summary>
	/// Once non-empty, this replaces the buttonName given to PopulateTabButton. ChangeButtonText
	/// with an empty string clears it.
	/// </summary>
	private string overriddenButtonString = string.Empty;

	private void Start()
	{
		if (stackSpawner != null)
		{
			initialStackPosition = new Vector2(stackSpawner.transform.localPosition.x, stackSpawner.transform.localPosition.y);
		}
	}

	private void Update()
	{
		// RectTransform width and height read as zero until layout has sized the marks, and scales
		// computed from them would be meaningless.
		if (null != strokeMarks && !isStrokeScaleApplied && strokeMarks.gameObject.GetComponent<RectTransform>().GetWidth() > 0f && strokeMarks.gameObject.GetComponent<RectTransform>().GetHeight() > 0f)
		{
			isStrokeScaleApplied = true;
			SetStrokeTweenScales();
		}
		if (!isEndCapUpdated)
		{
			UpdateEndCap();
		}
	}

	public void UpdateEndCap()
	{
		// Returning here leaves isEndCapUpdated false, so Update calls this again on the next
		// frame.
		if (!(tabManager != null))
		{
			return;
		}
		// End caps start mirrored, and only the first-tab branch flips them back. For example,
		// with numTabs 3, index 2 shows mirrored end caps, index 0 shows unmirrored end caps and
		// index 1 shows the default art. With numTabs 1, index 0 takes the first branch and stays
		// mirrored.
		if (null != Background_EndCap)
		{
			Background_EndCap.transform.SetLocalScaleX(-1f);
		}
		if (null != Highlight_EndCap)
		{
			Highlight_EndCap.transform.SetLocalScaleX(-1f);
		}
		if (tabManager.numTabs - 1 == tabIndex)
		{
			if (null != Background_Default)
			{
				Background_Default.gameObject.SetActive(false);
			}
			if (null != Background_EndCap)
			{
				Background_EndCap.gameObject.SetActive(true);
			}
			if (null != Highlight_Default)
			{
				Highlight_Default.gameObject.SetActive(false);
			}
			if (null != Highlight_EndCap)
			{
				Highlight_EndCap.gameObject.SetActive(true);
			}
		}
		else if (tabManager.numTabs > 1 && tabIndex == 0)
		{
			if (null != Background_Default)
			{
				Background_Default.gameObject.SetActive(false);
			}
			if (null != Background_EndCap)
			{
				Background_EndCap.gameObject.SetActive(true);
			}
			if (null != Highlight_Default)
			{
				Highlight_Default.gameObject.SetActive(false);
			}
			if (null != Highlight_EndCap)
			{
				Highlight_EndCap.gameObject.SetActive(true);
			}
			if (null != Background_EndCap)
			{
				Background_EndCap.transform.SetLocalScaleX(1f);
			}
			if (null != Highlight_EndCap)
			{
				Highlight_EndCap.transform.SetLocalScaleX(1f);
			}
		}
		else
		{
			if (null != Background_Default)
			{
				Background_Default.gameObject.SetActive(true);
			}
			if (null != Background_EndCap)
			{
				Background_EndCap.gameObject.SetActive(false);
			}
			if (null != Highlight_Default)
			{
				Highlight_Default.gameObject.SetActive(true);
			}
			if (null != Highlight_EndCap)
			{
				Highlight_EndCap.gameObject.SetActive(false);
			}
		}
		isEndCapUpdated = true;
	}

	/// <summary>
	/// The stack count is applied first. Then the select or reset tween plays, the index is stored,
	/// and the label is rebuilt from the stored prefix and suffix.
	/// </summary>
	public void PopulateTabButton(string buttonName, bool selected = false, int tabIndex = 0, int fontSize = -1, int stackCount = 0, string prependText = "null", string appendText = "null")
	{
		UpdateStackCount(stackCount);
		if (selected)
		{
			SelectTween.Play();
		}
		else
		{
			ResetTween.Play();
		}
		this.tabIndex = tabIndex;
		if (prependText != "null")
		{
			this.prependText = prependText;
		}
		if (appendText != "null")
		{
			this.appendText = appendText;
		}
		// After ChangeButtonText has run, repopulating keeps that text instead of the name passed
		// in here.
		if (overriddenButtonString != string.Empty)
		{
			buttonName = overriddenButtonString;
		}
		Val_ButtonName.text = this.prependText + buttonName + this.appendText;
	}

	/// <summary>
	/// The high div is handled first and the low div second. If both flags are true, the edge
	/// detail ends with Y scale 1; if neither is true, its scale is left unchanged.
	/// </summary>
	public void SetDiv(bool setHigh, bool setLow)
	{
		if (highDiv != null)
		{
			highDiv.SetActive(setHigh);
			if (buttonFlipEdgeDetail != null && setHigh)
			{
				buttonFlipEdgeDetail.transform.SetLocalScaleY(-1f);
			}
		}
		if (lowDiv != null)
		{
			lowDiv.SetActive(setLow);
			if (buttonFlipEdgeDetail != null && setLow)
			{
				buttonFlipEdgeDetail.transform.SetLocalScaleY(1f);
			}
		}
	}

	/// <summary>
	/// Each image's current colour is the input to the mix, so calling this repeatedly mixes into
	/// already-mixed colours. Null entries are skipped.
	/// </summary>
	public void Colorize(Color bgColor, Color glowColor)
	{
		Image[] array = colorizeBGImages;
		foreach (Image image in array)
		{
			if (image != null)
			{
				image.color = HSVColorUtility.MixColorHueSat(image.color, bgColor);
			}
		}
		array = colorizeGlowImages;
		foreach (Image image2 in array)
		{
			if (image2 != null)
			{
				image2.color = HSVColorUtility.MixColorHueSat(image2.color, glowColor);
			}
		}
	}

	/// <summary>
	/// A count of -1 becomes 1 with the "!" text; any positive count with showBang also shows "!".
	/// Zero or any other negative count, such as -5, sets 0. stackSpawner must be assigned, because
	/// it is used here without a check.
	/// </summary>
	public void UpdateStackCount(int newCount, bool showBang = false)
	{
		if (newCount == -1)
		{
			newCount = 1;
			showBang = true;
		}
		if (newCount > 0)
		{
			if (showBang)
			{
				stackSpawner.SetCountString("!");
			}
			else
			{
				stackSpawner.SetCount(newCount);
			}
		}
		else
		{
			stackSpawner.SetCount(0);
		}
	}

	/// <summary>
	/// The manager is stored even when no Button component exists, so end caps and programmatic
	/// clicks still work.
	/// </summary>
	public void AddClickListener(UITabManager tabManager)
	{
		this.tabManager = tabManager;
		Button component = base.gameObject.GetComponent<Button>();
		if ((bool)component)
		{
			component.onClick.AddListener(OnClickTabButton);
		}
	}

	public void OnClickTabButton()
	{
		if (tabManager != null)
		{
			tabManager.OnClickTab(tabIndex, false);
			// The manager is notified before the click sound plays; with no manager, neither
			// happens.
			Singleton<LORNETIASoundPlayer>.Instance.PlayOneShot(clickSound, false);
		}
	}

	public void ChangeButtonText(string newButtonText, string newPrependText = "null", string newAppendText = "null")
	{
		if (newPrependText != "null")
		{
			prependText = newPrependText;
		}
		if (newAppendText != "null")
		{
			appendText = newAppendText;
		}
		// Stored so that later PopulateTabButton calls keep showing this text.
		overriddenButtonString = newButtonText;
		Val_ButtonName.text = prependText + newButtonText + appendText;
	}

	public void UpdateStackPositionOffset(Vector2 offset)
	{
		if (!isOffsetApplied)
		{
			isOffsetApplied = true;
			stackSpawner.gameObject.GetComponent<RectTransform>().SetLocalPositionX(initialStackPosition.x + offset.x);
			stackSpawner.gameObject.GetComponent<RectTransform>().SetLocalPositionY(initialStackPosition.y + offset.y);
		}
	}

	/// <summary>
	/// Only tweens that target the stroke marks' RectTransform and are TweenScale are changed. The
	/// padded scale becomes the start of the select tween and the end of the deselect tween.
	/// </summary>
	public void SetStrokeTweenScales()
	{
		if (!(strokeMarks != null))
		{
			return;
		}
		foreach (UITweener tween in SelectTween.Tweens)
		{
			if (!(tween.target != strokeMarks.gameObject.GetComponent<RectTransform>()))
			{
				TweenScale tweenScale = tween as TweenScale;
				if ((bool)tweenScale)
				{
					Vector2 vector = StrokeScale.StrokeScaleViaPadding(strokeMarks.GetComponent<RectTransform>(), strokeMarkScaledPadding);
					tweenScale.from = new Vector3(vector.x, vector.y, 1f);
				}
			}
		}
		foreach (UITweener tween2 in DeselectTween.Tweens)
		{
			if (!(tween2.target != strokeMarks.gameObject.GetComponent<RectTransform>()))
			{
				TweenScale tweenScale2 = tween2 as TweenScale;
				if ((bool)tweenScale2)
				{
					Vector2 vector2 = StrokeScale.StrokeScaleViaPadding(strokeMarks.GetComponent<RectTransform>(), strokeMarkScaledPadding);
					tweenScale2.to = new Vector3(vector2.x, vector2.y, 1f);
				}
			}
		}
	}
}
