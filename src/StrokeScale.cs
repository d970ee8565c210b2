using UnityEngine;

/// <summary>
/// Scales for the stroke marks around a tab button.
/// </summary>
public static class StrokeScale
{
	/// <summary>
	/// The scale that makes the rect larger by the padding on every side, e.g. a 100 wide rect with
	/// a padding of 10 gets an x scale of 1.2. A side of zero size keeps the scale 1.
	/// </summary>
	public static Vector2 StrokeScaleViaPadding(RectTransform rect, float padding)
	{
		float width = rect.GetWidth();
		float height = rect.GetHeight();
		float x = width > 0f ? (width + 2f * padding) / width : 1f;
		float y = height > 0f ? (height + 2f * padding) / height : 1f;
		return new Vector2(x, y);
	}
}
