/*
 * Base data for one tile in the find dialogue's scroller. Subclasses set LinkType, Description and
 * redirect. UpdateTile copies Description onto the tile, and tapping follows the redirect.
 */
using MisaFen;
using UnityEngine;

public abstract class FindDialogueLinkData : MultiViewScrollerData
{
	public FindDialogueLinkType LinkType;

	public bool bModeLocked;

	protected string Description;

	protected Redirect redirect;
	
	public override string GetPrefabName()
	{
		return "frontEnd_find_item_tile";
	}
	
	public virtual void Populate()
	{
		
	}
	
	public virtual void OnTapGo()
	{
		// Tapping does nothing when a subclass left redirect unset.
		if(redirect != null)
		{
			redirect.Go(null);
		}
	}

	public virtual string GetIconPath()
	{
		return string.Empty;
	}

	public virtual void UpdateTile(FindDialogueLinkTileScript _tile)
	{
		// A tile without a description label is left unchanged.
		if(_tile.description != null)
		{
			_tile.description.text = this.Description;
		}
	}
}
