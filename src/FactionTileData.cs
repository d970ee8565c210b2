using System;

/// <summary>
/// A faction as a tile shows it, with the tile's tap handed on through onClick.
/// </summary>
public class FactionTileData
{
	public AllianceData Alliance;

	public event Action<FactionTileData> onClick;

	public FactionTileData(AllianceData alliance)
	{
		Alliance = alliance;
	}

	public void Click()
	{
		if (onClick != null)
		{
			onClick(this);
		}
	}
}
