// Stand-in for the engine UI's automatic layout: LayoutElement, the horizontal, vertical and grid
// layout groups, ContentSizeFitter and LayoutRebuilder. A rebuild places a group's active children
// one after another (or in grid cells) by their preferred sizes, and a fitter sizes its rectangle
// to what its group needs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	[Serializable]
	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;
	}
}

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout;
		public float minWidth = -1f;
		public float minHeight = -1f;
		public float preferredWidth = -1f;
		public float preferredHeight = -1f;
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding = new RectOffset();

		protected RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		protected static float Get(Vector2 v, int axis)
		{
			return axis == 0 ? v.x : v.y;
		}

		protected float Padding(int axis)
		{
			return axis == 0 ? padding.left + padding.right : padding.top + padding.bottom;
		}

		// The active children that take part in the layout.
		protected List<RectTransform> Children()
		{
			List<RectTransform> list = new List<RectTransform>();
			foreach (Transform child in transform)
			{
				LayoutElement e = child.GetComponent<LayoutElement>();
				if (child is RectTransform && child.gameObject.activeInHierarchy && (e == null || !e.enabled || !e.ignoreLayout))
				{
					list.Add((RectTransform)child);
				}
			}
			return list;
		}

		// A child's preferred size on an axis (0 across, 1 down): its layout element's, else its
		// own group's, else its rectangle's.
		protected static float Preferred(RectTransform rect, int axis)
		{
			LayoutElement e = rect.GetComponent<LayoutElement>();
			if (e != null && e.enabled)
			{
				float size = Mathf.Max(axis == 0 ? e.preferredWidth : e.preferredHeight, axis == 0 ? e.minWidth : e.minHeight);
				if (size >= 0f)
				{
					return size;
				}
			}
			LayoutGroup group = rect.GetComponent<LayoutGroup>();
			return group != null && group.enabled ? group.GetPreferredSize(axis) : Get(rect.sizeDelta, axis);
		}

		public abstract float GetPreferredSize(int axis);

		public abstract void SetLayout();

		// Gives a child its size on an axis, its near edge (left or top) at offset from the group's.
		protected void Place(RectTransform child, int axis, float offset, float size)
		{
			Rect own = rectTransform.rect;
			Vector2 p = child.anchoredPosition;
			if (axis == 0)
			{
				child.sizeDelta = new Vector2(size, child.sizeDelta.y);
				p.x = own.xMin + offset + child.pivot.x * size;
			}
			else
			{
				child.sizeDelta = new Vector2(child.sizeDelta.x, size);
				p.y = own.yMax - offset - (1f - child.pivot.y) * size;
			}
			child.anchoredPosition = p;
		}
	}

	// A row or column; with childControlWidth/Height the group sets its children's sizes on that
	// axis (preferred along the row, the whole breadth across it), else they keep their own.
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
		public bool childControlWidth = true;
		public bool childControlHeight = true;

		protected abstract int mainAxis { get; }

		bool Controls(int axis)
		{
			return axis == 0 ? childControlWidth : childControlHeight;
		}

		public override float GetPreferredSize(int axis)
		{
			List<RectTransform> children = Children();
			if (axis == mainAxis)
			{
				return Padding(axis) + children.Sum(c => Preferred(c, axis)) + spacing * Mathf.Max(0, children.Count - 1);
			}
			return Padding(axis) + (children.Count == 0 ? 0f : children.Max(c => Preferred(c, axis)));
		}

		public override void SetLayout()
		{
			int cross = 1 - mainAxis;
			float breadth = Get(rectTransform.sizeDelta, cross) - Padding(cross);
			float offset = mainAxis == 0 ? padding.left : padding.top;
			foreach (RectTransform child in Children())
			{
				float size = Controls(mainAxis) ? Preferred(child, mainAxis) : Get(child.sizeDelta, mainAxis);
				Place(child, mainAxis, offset, size);
				Place(child, cross, cross == 0 ? padding.left : padding.top, Controls(cross) ? breadth : Get(child.sizeDelta, cross));
				offset += size + spacing;
			}
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		protected override int mainAxis
		{
			get { return 0; }
		}
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		protected override int mainAxis
		{
			get { return 1; }
		}
	}

	// Cells of one size, left to right, as many to a row as the width takes.
	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize = new Vector2(100f, 100f);
		public Vector2 spacing;

		int Columns()
		{
			return Mathf.Max(1, Mathf.FloorToInt((rectTransform.sizeDelta.x - Padding(0) + spacing.x) / (cellSize.x + spacing.x)));
		}

		public override float GetPreferredSize(int axis)
		{
			int count = Children().Count;
			int n = axis == 0 ? Mathf.Min(Columns(), count) : Mathf.CeilToInt(count / (float)Columns());
			return Padding(axis) + n * Get(cellSize, axis) + Mathf.Max(0, n - 1) * Get(spacing, axis);
		}

		public override void SetLayout()
		{
			List<RectTransform> children = Children();
			int columns = Columns();
			for (int i = 0; i < children.Count; i++)
			{
				Place(children[i], 0, padding.left + (i % columns) * (cellSize.x + spacing.x), cellSize.x);
				Place(children[i], 1, padding.top + (i / columns) * (cellSize.y + spacing.y), cellSize.y);
			}
		}
	}

	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }

		public FitMode horizontalFit;
		public FitMode verticalFit;

		internal void SetLayout()
		{
			RectTransform rect = transform as RectTransform;
			LayoutGroup group = GetComponent<LayoutGroup>();
			if (rect == null || group == null)
			{
				return;
			}
			if (horizontalFit != FitMode.Unconstrained)
			{
				rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, group.GetPreferredSize(0));
			}
			if (verticalFit != FitMode.Unconstrained)
			{
				rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, group.GetPreferredSize(1));
			}
		}
	}

	public static class LayoutRebuilder
	{
		// Lays out the object and all under it: children first for their sizes, then its fitter and group.
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
			if (layoutRoot == null)
			{
				return;
			}
			foreach (Transform child in layoutRoot)
			{
				ForceRebuildLayoutImmediate(child as RectTransform);
			}
			ContentSizeFitter fitter = layoutRoot.GetComponent<ContentSizeFitter>();
			if (fitter != null && fitter.enabled)
			{
				fitter.SetLayout();
			}
			LayoutGroup group = layoutRoot.GetComponent<LayoutGroup>();
			if (group != null && group.enabled)
			{
				group.SetLayout();
			}
		}

		// The engine waits for the end of the frame; here the layout is done at once.
		public static void MarkLayoutForRebuild(RectTransform rect)
		{
			ForceRebuildLayoutImmediate(rect);
		}
	}
}
