using EnhancedUI.EnhancedScroller;

/// <summary>
/// The cell view of a scroller tile: a refresh fills the tile again from the data of the cell
/// that it shows, as the MultiViewScrollerController above it holds that data.
/// </summary>
public class ScrollerTileCellView : EnhancedScrollerCellView
{
	public override void RefreshCellView()
	{
		MultiViewScrollerController scroller = GetComponentInParent<MultiViewScrollerController>();
		if (scroller != null && dataIndex >= 0 && dataIndex < scroller.Data.Length)
		{
			scroller.Data[dataIndex].Populate(this);
		}
	}
}
