using UnityEngine;

/// <summary>
/// Size helpers for rect transforms, called through the class (the extension forms are in
/// UnityExtensions).
/// </summary>
public static class RectTransformExtensions
{
	/// <summary>
	/// Sets the height and keeps the anchors; a missing transform is left alone.
	/// </summary>
	public static void SetHeight(RectTransform rectTransform, float height)
	{
		if (rectTransform != null)
		{
			rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
		}
	}
}
