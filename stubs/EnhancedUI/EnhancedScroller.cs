// Stand-in for the EnhancedScroller library: a list scroller over a ScrollRect. ReloadData asks its
// delegate for the number of cells, their sizes and, through GetCellView, a view for each cell,
// which it lays out one after another in its container (views are reused by cell identifier). The
// scroll position is the container's offset, from 0 to ScrollSize; every cell has a live view.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
	public delegate void ScrollerScrolledDelegate(EnhancedScroller scroller, Vector2 val, float scrollPosition);

	public delegate void CellViewVisibilityChangedDelegate(EnhancedScrollerCellView cellView);

	public interface IEnhancedScrollerDelegate
	{
		int GetNumberOfCells(EnhancedScroller scroller);

		float GetCellViewSize(EnhancedScroller scroller, int dataIndex);

		EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
	}

	public class EnhancedScrollerCellView : MonoBehaviour
	{
		// Views of one identifier are reused for each other.
		public string cellIdentifier;

		[System.NonSerialized] public int cellIndex;
		[System.NonSerialized] public int dataIndex;
		[System.NonSerialized] public bool active;

		public virtual void RefreshCellView()
		{
		}
	}

	public class EnhancedScroller : MonoBehaviour
	{
		public enum ScrollDirectionEnum { Vertical, Horizontal }

		public enum CellViewPositionEnum { Before, After }

		public ScrollDirectionEnum scrollDirection = ScrollDirectionEnum.Vertical;
		public float spacing;
		public RectOffset mPaddingResource = new RectOffset();
		public ScrollerScrolledDelegate scrollerScrolled;
		public CellViewVisibilityChangedDelegate cellViewVisibilityChanged;

		readonly SmallList<float> sizes = new SmallList<float>();
		readonly SmallList<float> offsets = new SmallList<float>();
		readonly List<EnhancedScrollerCellView> activeViews = new List<EnhancedScrollerCellView>();
		readonly List<EnhancedScrollerCellView> recycled = new List<EnhancedScrollerCellView>();
		RectTransform container;
		ScrollRect rect;

		public IEnhancedScrollerDelegate Delegate { get; set; }

		bool Vertical
		{
			get { return scrollDirection == ScrollDirectionEnum.Vertical; }
		}

		public ScrollRect scrollRect
		{
			get
			{
				if (rect == null)
				{
					rect = GetComponent<ScrollRect>() ?? gameObject.AddComponent<ScrollRect>();
					rect.onValueChanged.AddListener(v => Scrolled());
				}
				return rect;
			}
		}

		// The object the cell views sit in: the scroll rect's content.
		public RectTransform GetContainer
		{
			get
			{
				if (container == null)
				{
					container = scrollRect.content;
					if (container == null)
					{
						GameObject go = new GameObject("Container", typeof(RectTransform));
						go.transform.SetParent(transform, false);
						container = go.GetComponent<RectTransform>();
						scrollRect.content = container;
					}
				}
				return container;
			}
		}

		public int NumberOfCells
		{
			get { return sizes.Count; }
		}

		float ViewSize
		{
			get
			{
				RectTransform view = scrollRect.viewport != null ? scrollRect.viewport : transform as RectTransform;
				return view == null ? 0f : (Vertical ? view.rect.height : view.rect.width);
			}
		}

		float ContentSize
		{
			get
			{
				float padding = Vertical ? mPaddingResource.top + mPaddingResource.bottom : mPaddingResource.left + mPaddingResource.right;
				int n = sizes.Count;
				return padding + (n == 0 ? 0f : offsets[n - 1] + sizes[n - 1] - offsets[0]);
			}
		}

		// How far the content reaches past the view; below 0 when it is shorter than the view.
		public float ScrollSize
		{
			get { return ContentSize - ViewSize; }
		}

		public float ScrollPosition
		{
			get
			{
				Vector2 p = GetContainer.anchoredPosition;
				return Vertical ? p.y : -p.x;
			}
			set
			{
				float at = Mathf.Clamp(value, 0f, Mathf.Max(0f, ScrollSize));
				GetContainer.anchoredPosition = Vertical ? new Vector2(0f, at) : new Vector2(-at, 0f);
				Scrolled();
			}
		}

		void Scrolled()
		{
			if (scrollerScrolled != null)
			{
				// The share of the way scrolled, as the scroll rect gives it (1 = top or left).
				float share = ScrollSize > 0f ? Mathf.Clamp01(ScrollPosition / ScrollSize) : 0f;
				scrollerScrolled(this, Vertical ? new Vector2(0f, 1f - share) : new Vector2(share, 0f), ScrollPosition);
			}
		}

		// Asks the delegate for the cells afresh and makes a view for each.
		public void ReloadData(float scrollPositionFactor = 0f)
		{
			foreach (EnhancedScrollerCellView view in activeViews)
			{
				Recycle(view);
			}
			activeViews.Clear();
			sizes.Clear();
			offsets.Clear();
			if (Delegate == null)
			{
				return;
			}
			int count = Delegate.GetNumberOfCells(this);
			float at = Vertical ? mPaddingResource.top : mPaddingResource.left;
			for (int i = 0; i < count; i++)
			{
				float size = Delegate.GetCellViewSize(this, i);
				sizes.Add(size);
				offsets.Add(at);
				at += size + spacing;
			}
			RectTransform box = GetContainer;
			box.SetSizeWithCurrentAnchors(Vertical ? RectTransform.Axis.Vertical : RectTransform.Axis.Horizontal, ContentSize);
			for (int i = 0; i < count; i++)
			{
				EnhancedScrollerCellView view = Delegate.GetCellView(this, i, i);
				if (view == null)
				{
					continue;
				}
				view.cellIndex = i;
				view.dataIndex = i;
				view.active = true;
				view.transform.SetParent(box, false);
				view.gameObject.SetActive(true);
				RectTransform cell = view.GetComponent<RectTransform>();
				if (cell != null)
				{
					cell.SetSizeWithCurrentAnchors(Vertical ? RectTransform.Axis.Vertical : RectTransform.Axis.Horizontal, sizes[i]);
					cell.anchoredPosition = Vertical ? new Vector2(0f, -offsets[i]) : new Vector2(offsets[i], 0f);
				}
				activeViews.Add(view);
				if (cellViewVisibilityChanged != null)
				{
					cellViewVisibilityChanged(view);
				}
			}
			ScrollPosition = scrollPositionFactor * Mathf.Max(0f, ScrollSize);
		}

		void Recycle(EnhancedScrollerCellView view)
		{
			if (view == null)
			{
				return;
			}
			view.active = false;
			view.gameObject.SetActive(false);
			recycled.Add(view);
			if (cellViewVisibilityChanged != null)
			{
				cellViewVisibilityChanged(view);
			}
		}

		// A view like the prefab: a spare one of its identifier, else a new copy.
		public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
		{
			EnhancedScrollerCellView view = recycled.FirstOrDefault(v => v != null && v.cellIdentifier == cellPrefab.cellIdentifier);
			if (view != null)
			{
				recycled.Remove(view);
				return view;
			}
			view = Instantiate(cellPrefab.gameObject).GetComponent<EnhancedScrollerCellView>();
			view.transform.SetParent(GetContainer, false);
			return view;
		}

		public float GetScrollPositionForCell(int cellIndex, CellViewPositionEnum insertPosition)
		{
			if (cellIndex < 0 || cellIndex >= sizes.Count)
			{
				return 0f;
			}
			float at = offsets[cellIndex] + (insertPosition == CellViewPositionEnum.After ? sizes[cellIndex] : 0f);
			return Mathf.Clamp(at, 0f, Mathf.Max(0f, ScrollSize));
		}

		public void JumpToEnd()
		{
			ScrollPosition = ScrollSize;
		}

		public GameObject[] GetActiveCells()
		{
			return activeViews.Where(v => v != null).Select(v => v.gameObject).ToArray();
		}

		public void RefreshActiveCellViews()
		{
			foreach (EnhancedScrollerCellView view in activeViews)
			{
				if (view != null)
				{
					view.RefreshCellView();
				}
			}
		}
	}
}
