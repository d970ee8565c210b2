using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Eased scrolling of a vertical scroll rect so that a point of its content comes to the top of
/// the view. Offsets are in the scroll rect's units: 0 at the top, growing as the content moves up.
/// </summary>
public static class ScrollRectAutoScroll
{
	/// <summary>
	/// localPosition is a point in the scroll rect's local space, measured with the content at the
	/// top. The scroll stops at either end of the content.
	/// </summary>
	public static IEnumerator AutoScrollToLocalPosition(ScrollRect scrollRect, Vector2 localPosition, float duration, iTween.EaseType easeType)
	{
		RectTransform view = scrollRect.transform as RectTransform;
		float range = GetRange(scrollRect);
		float from = -GetVerticalDenormalizedPosition(scrollRect);
		float to = Mathf.Clamp(view.rect.yMax - localPosition.y, 0f, range);
		float time = 0f;
		while (time < duration)
		{
			time += Time.deltaTime;
			float offset = Mathf.Lerp(from, to, Ease(easeType, Mathf.Clamp01(time / duration)));
			SetOffset(scrollRect, offset, range);
			yield return null;
		}
		SetOffset(scrollRect, to, range);
	}

	/// <summary>
	/// Scrolls to where a world point is now.
	/// </summary>
	public static IEnumerator AutoScrollToWorldPosition(ScrollRect scrollRect, Vector3 worldPosition, float duration, iTween.EaseType easeType)
	{
		Vector3 local = scrollRect.transform.InverseTransformPoint(worldPosition);
		// The point as it would be with the content at the top.
		local.y += GetVerticalDenormalizedPosition(scrollRect);
		yield return AutoScrollToLocalPosition(scrollRect, local, duration, easeType);
	}

	/// <summary>
	/// The scroll position in units, 0 at the top and negative below it.
	/// </summary>
	public static float GetVerticalDenormalizedPosition(ScrollRect scrollRect)
	{
		return (scrollRect.verticalNormalizedPosition - 1f) * GetRange(scrollRect);
	}

	static float GetRange(ScrollRect scrollRect)
	{
		if (scrollRect.content == null)
		{
			return 0f;
		}
		RectTransform view = scrollRect.viewport != null ? scrollRect.viewport : scrollRect.transform as RectTransform;
		return Mathf.Max(0f, scrollRect.content.rect.height - view.rect.height);
	}

	static void SetOffset(ScrollRect scrollRect, float offset, float range)
	{
		if (range > 0f)
		{
			scrollRect.verticalNormalizedPosition = 1f - offset / range;
		}
	}

	// Quadratic easing in the direction that the ease type names.
	static float Ease(iTween.EaseType easeType, float t)
	{
		string name = easeType.ToString();
		if (name.StartsWith("easeInOut"))
		{
			return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
		}
		if (name.StartsWith("easeIn"))
		{
			return t * t;
		}
		if (name.StartsWith("easeOut"))
		{
			return 1f - (1f - t) * (1f - t);
		}
		return t;
	}
}
