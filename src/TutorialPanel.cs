using System.Collections;
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorial's overlay: the dialog of the displayed step with its continue button, highlight
/// and arrow markers over target objects, the pointing hand (chevron), tool tips and a full-screen
/// blocker while a dialog waits.
/// </summary>
public class TutorialPanel : MonoBehaviour
{
	public Camera mUICam;

	public Canvas TUTORIAL_CANVAS;

	// Parent of one marker per highlighted object, in highlight order.
	public Transform HighlightParent;

	// Parent of one arrow marker per pointed-at object.
	public Transform ArrowParent;

	// The pointing hand.
	public GameObject PointerObject;

	public LORNETIATextMeshProUGUI DialogText;

	public Button ContinueButton;

	public LORNETIATextMeshProUGUI ToolTipText;

	private TutorialState mDisplayedState;

	private Vector3 mTapObjectOffset = Vector3.zero;

	private List<GameObject> mChevronTargets = new List<GameObject>();

	private string mHandAnimation = string.Empty;

	public bool IsReady
	{
		get;
		private set;
	}

	private void Awake()
	{
		TUTORIAL_CANVAS = TUTORIAL_CANVAS ?? gameObject.GetComponent<Canvas>() ?? gameObject.AddComponent<Canvas>();
		HighlightParent = HighlightParent ?? MakeChild("TutorialPanel_Highlights").transform;
		ArrowParent = ArrowParent ?? MakeChild("TutorialPanel_Arrows").transform;
		PointerObject = PointerObject ?? MakeChild("TutorialPanel_Pointer");
		DialogText = DialogText ?? MakeChild("TutorialPanel_Dialog").AddComponent<LORNETIATextMeshProUGUI>();
		ToolTipText = ToolTipText ?? MakeChild("TutorialPanel_ToolTip").AddComponent<LORNETIATextMeshProUGUI>();
		if (ContinueButton == null)
		{
			GameObject go = MakeChild("TutorialPanel_Continue");
			go.AddComponent<LORNETIATextMeshProUGUI>().text = LORNETIALocalization.Get("!!TAP_TO_CONTINUE");
			ContinueButton = go.AddComponent<Button>();
		}
		ContinueButton.onClick.AddListener(OnClickContinue);
		HideDialog();
		PointerObject.SetActive(false);
		ToolTipText.gameObject.SetActive(false);
		IsReady = true;
	}

	private GameObject MakeChild(string childName)
	{
		GameObject child = new GameObject(childName);
		child.transform.SetParent(transform, false);
		return child;
	}

	/// <summary>
	/// Shows the step: a dialog step shows its text ("!!" and the state ID) and waits for the
	/// continue button.
	/// </summary>
	public void DisplayState(TutorialState state)
	{
		mDisplayedState = state;
		if (state == null || state.PopupType != TutorialState.PopupTypeEnum.Dialog)
		{
			HideDialog();
			return;
		}
		DialogText.text = LORNETIALocalization.Get("!!" + state.ID);
		DialogText.gameObject.SetActive(true);
		ContinueButton.gameObject.SetActive(true);
	}

	// The step is done: its dialog, markers, hand and tool tip go away.
	public void PassCurrentState(TutorialState state)
	{
		if (mDisplayedState == state)
		{
			mDisplayedState = null;
		}
		HideDialog();
		HideArrows();
		HideHighlight();
		SetChevronVisible(false);
		ToolTipText.gameObject.SetActive(false);
	}

	private void HideDialog()
	{
		DialogText.gameObject.SetActive(false);
		ContinueButton.gameObject.SetActive(false);
	}

	private void OnClickContinue()
	{
		if (mDisplayedState != null && mDisplayedState.State == TutorialPhase.Active)
		{
			Singleton<TutorialController>.Instance.AdvanceTutorialState();
		}
	}

	// While a dialog waits, taps anywhere else are blocked.
	public bool IsFullScreenColliderActive()
	{
		return ContinueButton.gameObject.activeSelf;
	}

	public void ShowHighlight(GameObject target, TutorialState state)
	{
		MakeMarker(HighlightParent, "Highlight_" + target.name, target, Vector3.zero);
	}

	public void HideHighlight()
	{
		HighlightParent.DestroyAllChildren();
	}

	public void ShowArrows(Vector3 offset, GameObject target, int index)
	{
		MakeMarker(ArrowParent, "Arrow_" + index + "_" + target.name, target, offset);
	}

	public void HideArrows()
	{
		ArrowParent.DestroyAllChildren();
	}

	private void MakeMarker(Transform parent, string markerName, GameObject target, Vector3 offset)
	{
		GameObject marker = new GameObject(markerName);
		marker.transform.SetParent(parent, false);
		marker.transform.position = target.transform.position + offset;
	}

	// The hand's animation, e.g. "TapEnhancedBottomToTop", over the index-th target; the hand is
	// shown, and the name is kept for the animation to play.
	public void SetHandAnimation(string animation, int index)
	{
		mHandAnimation = animation;
		PointerObject.SetActive(true);
	}

	// "x,y": where the hand points, relative to its target.
	public void SetTapObjectOffset(string param)
	{
		string[] parts = param.Split(',');
		float x = 0f;
		float y = 0f;
		if (parts.Length >= 2)
		{
			float.TryParse(parts[0].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x);
			float.TryParse(parts[1].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y);
		}
		mTapObjectOffset = new Vector3(x, y, 0f);
	}

	public void ResetTapObjectOffset()
	{
		mTapObjectOffset = Vector3.zero;
	}

	/// <summary>
	/// The hand moves from the first board cell to the next; onlyFirst keeps it on the first.
	/// </summary>
	public void ShowChevron(List<PZGameGridCell> cells, bool onlyFirst)
	{
		List<GameObject> targets = new List<GameObject>();
		foreach (PZGameGridCell cell in cells)
		{
			targets.Add(cell.gameObject);
		}
		ShowChevron(targets, onlyFirst);
	}

	public void ShowChevron(List<GameObject> targets, bool oneWay)
	{
		mChevronTargets = new List<GameObject>(targets);
		if (mChevronTargets.Count > 0 && mChevronTargets[0] != null)
		{
			PointerObject.transform.position = mChevronTargets[0].transform.position + mTapObjectOffset;
		}
		SetChevronVisible(true);
	}

	public void SetChevronVisible(bool visible)
	{
		PointerObject.SetActive(visible);
	}

	public bool IsChevronVisible()
	{
		return PointerObject.activeSelf;
	}

	// Drops the board cells and objects that the hand was forced onto.
	public void ResetForceObjects()
	{
		mChevronTargets.Clear();
	}

	public void ShowToolTip(GameObject root, string text)
	{
		ToolTipText.text = text;
		ToolTipText.transform.position = root.transform.position;
		ToolTipText.gameObject.SetActive(true);
	}

	/// <summary>
	/// Waits until the named buffed item is shown, then makes it the step's target and points an
	/// arrow at it.
	/// </summary>
	public IEnumerator AttachTutorialObjectToBuffedItem(string itemName)
	{
		GameObject target = null;
		while ((target = GameObject.Find(itemName)) == null)
		{
			yield return null;
		}
		AttachToDisplayedState(target);
		ShowArrows(mTapObjectOffset, target, 0);
	}

	/// <summary>
	/// Waits until the named button exists, then makes it the step's target and puts the hand on it.
	/// </summary>
	public IEnumerator AttachTutorialObjectToTapTarget(string buttonName)
	{
		GameObject target = null;
		while ((target = GameObject.Find(buttonName)) == null)
		{
			yield return null;
		}
		AttachToDisplayedState(target);
		ShowChevron(new List<GameObject> { target }, true);
	}

	private void AttachToDisplayedState(GameObject target)
	{
		TutorialState state = mDisplayedState ?? Singleton<PlayerInfoScript>.Instance.StateData.ActiveTutorialState;
		if (state != null)
		{
			TutorialObject.Attach(target, state.ID);
		}
	}
}
