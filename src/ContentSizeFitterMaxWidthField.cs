using UnityEngine;

/// <summary>
/// Keeps the width that a content size fitter gives its object at most maxWidth, so a long
/// tooltip text wraps instead of growing wider.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class ContentSizeFitterMaxWidthField : MonoBehaviour
{
	public float maxWidth = 250f;

	private void LateUpdate()
	{
		RectTransform rect = GetComponent<RectTransform>();
		if (rect != null && maxWidth > 0f && rect.GetWidth() > maxWidth)
		{
			rect.SetWidth(maxWidth);
		}
	}
}
