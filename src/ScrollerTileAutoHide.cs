using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hides a tile's content while the tile is scrolled out of its scroll view, and shows it again
/// when it comes back in. Content is the part hidden; when unset, the tile's children are.
/// </summary>
public class ScrollerTileAutoHide : MonoBehaviour
{
	public GameObject Content;

	ScrollRect mScrollRect;
	Vector3[] mCorners = new Vector3[4];

	public void Init(ScrollRect scrollRect)
	{
		if (mScrollRect != null)
		{
			mScrollRect.onValueChanged.RemoveListener(OnScrolled);
		}
		mScrollRect = scrollRect;
		if (mScrollRect != null)
		{
			mScrollRect.onValueChanged.AddListener(OnScrolled);
		}
		Refresh();
	}

	void OnDestroy()
	{
		if (mScrollRect != null)
		{
			mScrollRect.onValueChanged.RemoveListener(OnScrolled);
		}
	}

	void OnScrolled(Vector2 position)
	{
		Refresh();
	}

	public void Refresh()
	{
		bool visible = IsInView();
		if (Content != null)
		{
			Content.SetActive(visible);
			return;
		}
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(visible);
		}
	}

	/// <summary>
	/// True when the tile's rectangle touches the view's; with no scroll view the tile shows.
	/// </summary>
	public bool IsInView()
	{
		RectTransform tile = transform as RectTransform;
		RectTransform view = mScrollRect == null ? null : (mScrollRect.viewport != null ? mScrollRect.viewport : mScrollRect.transform as RectTransform);
		if (tile == null || view == null)
		{
			return true;
		}
		tile.GetWorldCorners(mCorners);
		Vector3 tileMin = mCorners[0];
		Vector3 tileMax = mCorners[2];
		view.GetWorldCorners(mCorners);
		return tileMin.x <= mCorners[2].x && tileMax.x >= mCorners[0].x && tileMin.y <= mCorners[2].y && tileMax.y >= mCorners[0].y;
	}
}
