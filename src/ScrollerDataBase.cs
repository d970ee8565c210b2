using UnityEngine;
using EnhancedUI.EnhancedScroller;

/// <summary>
/// Data of one scroller cell. When the scroller shows the cell on a cell view, it calls
/// DataPopulateCallback to fill the view's object from this data.
/// </summary>
public class ScrollerDataBase
{
	public delegate void DataPopulateDelegate(EnhancedScrollerCellView cellview, ScrollerDataBase data, GameObject go);

	public DataPopulateDelegate DataPopulateCallback;

	// Fills the cell view from this data; a cell with no callback is left as it is.
	public void Populate(EnhancedScrollerCellView _cellview)
	{
		if (DataPopulateCallback != null && _cellview != null)
		{
			DataPopulateCallback(_cellview, this, _cellview.gameObject);
		}
	}
}
