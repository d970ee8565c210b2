/*
 * Scroller data item for one gacha event panel, holding the event status and a new flag. OnClick
 * raises onClick with this item, then plays a click sound. The prefab name comes from the event's
 * PanelPrefab.
 */
using EnhancedUI.EnhancedScroller;
using MisaFen;
using LORNETIAMobile;

public class GachaTileData : MultiViewScrollerData 
{
	public delegate void OnClickCallback(GachaTileData cell);

	/// <summary>
	/// Asynchronous callback for when a cell is clicked
	/// </summary>
    public event OnClickCallback	onClick;

    public GachaEventStatus eventStatus;
	public bool isNew;

    public void OnClick()
	{
		if (onClick != null)
		{
			onClick(this);
		}

		LORNETIASoundPlayer.Instance.PlayClickSound1(); 
	}
	
	public override string GetPrefabName()
	{
		return eventStatus.Event.PanelPrefab;
	}
}
