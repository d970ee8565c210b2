using UnityEngine;
using TMPro;

/// <summary>
/// The small bubble with a count on a button or tab (new items, things to do). A count of 0 or an
/// empty text hides it, -1 shows "!". A change after the first value plays the pop tween.
/// </summary>
public class StackBubbleController : MonoBehaviour
{
	public GameObject bubbleRoot;
	public LORNETIATextMeshProUGUI countText;
	public UITweenController popTween;

	public string CurrentText { get; private set; }

	public void SetStackCount(int count, bool firstTime = false)
	{
		SetStackString(count == 0 ? string.Empty : (count < 0 ? "!" : count.ToString()), firstTime);
	}

	public void SetStackString(string str, bool firstTime = false)
	{
		string text = str ?? string.Empty;
		bool changed = text != CurrentText;
		CurrentText = text;
		if (countText != null)
		{
			countText.text = text;
		}
		GameObject root = bubbleRoot != null ? bubbleRoot : gameObject;
		root.SetActive(text.Length > 0);
		if (changed && !firstTime && text.Length > 0 && popTween != null)
		{
			popTween.Play();
		}
	}
}
