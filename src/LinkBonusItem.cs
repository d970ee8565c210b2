using MisaFen;

/// <summary>
/// A link bonus a team has: the link (an EraAndStable row by its ID) and its logo.
/// </summary>
public class LinkBonusItem
{
	public string link_ID;
	public string link_logo;

	public LinkBonusItem(EraAndStableData link)
	{
		link_ID = link.ID;
		link_logo = link.LogoTexture;
	}
}
