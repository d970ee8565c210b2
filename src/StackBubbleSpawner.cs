/*
 * Creates a count bubble from the "frontEnd_stackBubble" prefab in Start when none is assigned.
 * Until the bubble exists, SetCount and SetCountString only store their value, and Start applies
 * it after onInit runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StackBubbleSpawner : MonoBehaviour
{
	public StackBubbleController stackBubble;
	public Action onInit;
	[Tooltip("Stack will scale to fit this Rect")]
	public bool autoSize = true;
	[Tooltip("Stack will spawn with this value, empty for off")]
	public string startingString = string.Empty;

	/// <summary>
	/// The starting count wins over startingString; if neither is set, the bubble gets
	/// SetStackCount(0, true).
	/// </summary>
	[Tooltip("Stack will spawn with this value, -99 for off, -1 for ''!''")]
	public int startingCount = -99;

	private void Start()
	{
		// When a bubble is already assigned, Start exits here, and stored starting values are
		// never applied.
		if (!(stackBubble == null))
		{
			return;
		}
		GameObject prefab = UIPrefabs.GetPrefab("frontEnd_stackBubble");
		if (!(prefab != null))
		{
			return;
		}
		GameObject obj = base.gameObject.InstantiateAsChild(prefab);
		stackBubble = obj.GetComponent<StackBubbleController>();
		float width = GetComponent<RectTransform>().GetWidth();
		obj.transform.localPosition = new Vector3(0f, 0f, 0f);
		if (autoSize)
		{
			// The spawner itself is scaled, relative to a base width of 45. For example, a width
			// of 90 gives scale 2; a width of zero skips scaling.
			float num = width / 45f;
			if (num > 0f)
			{
				base.transform.localScale = new Vector3(num, num, 1f);
			}
		}
		if ((bool)base.gameObject.GetComponent<Image>())
		{
			base.gameObject.GetComponent<Image>().enabled = false;
		}
		onInit?.Invoke();
		if (startingCount != -99)
		{
			stackBubble.SetStackCount(startingCount);
		}
		else if (!string.IsNullOrEmpty(startingString))
		{
			stackBubble.SetStackString(startingString);
		}
		else
		{
			stackBubble.SetStackCount(0, true);
		}
	}

	public void SetCountString(string str, bool firstTime = false)
	{
		if (stackBubble != null)
		{
			stackBubble.SetStackString(str, firstTime);
		}
		else
		{
			startingString = str;
		}
	}

	public void SetCount(int count, bool firstTime = false)
	{
		if (stackBubble != null)
		{
			stackBubble.SetStackCount(count, firstTime);
		}
		else
		{
			// The firstTime flag is not kept when the value is stored for Start.
			startingCount = count;
		}
	}
}
