using System;
using System.Collections.Generic;
using UnityEngine;
using EnhancedUI.EnhancedScroller;

/// <summary>
/// Feeds a scroller from a list of scroller data. A MultiViewScrollerData cell gets its view from
/// the prefab it names, any other cell from CellPrefab; each shown view is filled through the
/// data's populate callback.
/// </summary>
public class MultiViewScrollerController : MonoBehaviour, IEnhancedScrollerDelegate
{
	public EnhancedScroller myScroller;

	// View of the cells that name no prefab of their own.
	public EnhancedScrollerCellView CellPrefab;

	// Size of every cell along the scroll direction.
	public float CellSize = 120f;

	ScrollerDataBase[] mData = new ScrollerDataBase[0];
	Dictionary<string, EnhancedScrollerCellView> mPrefabs = new Dictionary<string, EnhancedScrollerCellView>();

	void Awake()
	{
		if (myScroller == null)
		{
			myScroller = GetComponent<EnhancedScroller>();
		}
		if (myScroller == null)
		{
			myScroller = gameObject.AddComponent<EnhancedScroller>();
		}
		myScroller.Delegate = this;
	}

	public GameObject GetContainerRoot
	{
		get { return myScroller == null ? null : myScroller.GetContainer.gameObject; }
	}

	public ScrollerDataBase[] Data
	{
		get { return mData; }
	}

	// Takes the cells and shows them, keeping the scroll position.
	public void SetData(ScrollerDataBase[] _data)
	{
		mData = _data ?? new ScrollerDataBase[0];
		if (myScroller == null)
		{
			Awake();
		}
		float at = myScroller.ScrollSize > 0f ? myScroller.ScrollPosition / myScroller.ScrollSize : 0f;
		myScroller.ReloadData(at);
	}

	/// <summary>
	/// Hides the old cells with the hide tween, shows the new ones with the show tween, then calls
	/// _on_done. With _reset the list starts again from the top.
	/// </summary>
	public void SetDataAndTween(ScrollerDataBase[] _data, UITweenController _hide, UITweenController _show, bool _reset, Action _on_done)
	{
		EventDelegate.Callback fill = () =>
		{
			SetData(_data);
			if (_reset)
			{
				Reset();
			}
			if (_show != null)
			{
				_show.Play();
			}
			if (_on_done != null)
			{
				_on_done();
			}
		};
		if (_hide != null && mData.Length > 0)
		{
			_hide.PlayWithCallback(fill);
		}
		else
		{
			fill();
		}
	}

	// Back to the first cell.
	public void Reset()
	{
		if (myScroller != null)
		{
			myScroller.ScrollPosition = 0f;
		}
	}

	public GameObject[] GetActiveCells()
	{
		return myScroller == null ? new GameObject[0] : myScroller.GetActiveCells();
	}

	// Scrolls so that the cell of _data stands in the middle of the view.
	public void CenteringCell(ScrollerDataBase _data)
	{
		int index = Array.IndexOf(mData, _data);
		if (index < 0 || myScroller == null)
		{
			return;
		}
		float at = myScroller.GetScrollPositionForCell(index, EnhancedScroller.CellViewPositionEnum.Before);
		RectTransform view = myScroller.GetComponent<RectTransform>();
		float viewSize = 0f;
		if (view != null)
		{
			viewSize = myScroller.scrollDirection == EnhancedScroller.ScrollDirectionEnum.Vertical ? view.rect.height : view.rect.width;
		}
		myScroller.ScrollPosition = Mathf.Clamp(at - (viewSize - CellSize) * 0.5f, 0f, Mathf.Max(0f, myScroller.ScrollSize));
	}

	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return mData.Length;
	}

	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		return CellSize;
	}

	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		ScrollerDataBase data = mData[dataIndex];
		EnhancedScrollerCellView prefab = GetPrefab(data);
		if (prefab == null)
		{
			return null;
		}
		EnhancedScrollerCellView view = scroller.GetCellView(prefab);
		data.Populate(view);
		return view;
	}

	EnhancedScrollerCellView GetPrefab(ScrollerDataBase _data)
	{
		MultiViewScrollerData multi = _data as MultiViewScrollerData;
		if (multi == null)
		{
			return CellPrefab;
		}
		string name = multi.GetPrefabName();
		EnhancedScrollerCellView prefab;
		if (string.IsNullOrEmpty(name))
		{
			return CellPrefab;
		}
		if (!mPrefabs.TryGetValue(name, out prefab))
		{
			GameObject go = UIPrefabs.GetPrefab(name);
			if (go == null)
			{
				Debug.LogWarning("MultiViewScrollerController: no prefab " + name);
				return CellPrefab;
			}
			prefab = go.GetComponent<EnhancedScrollerCellView>();
			if (prefab == null)
			{
				prefab = go.AddComponent<EnhancedScrollerCellView>();
			}
			prefab.cellIdentifier = name;
			mPrefabs[name] = prefab;
		}
		return prefab;
	}
}
