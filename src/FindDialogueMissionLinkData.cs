/// <summary>
/// Builds a link that opens a given missions tab, with a caller-supplied description; the supplied
/// event supplies only the icon, not the redirect.
/// </summary>
public class FindDialogueMissionLinkData : FindDialogueLinkData
{
	protected RBEEventData RBEEvent;
	protected MissionMainController.MissionTab targetTab;

	public FindDialogueMissionLinkData(RBEEventData _e, MissionMainController.MissionTab _tab, string _desc)
	{
		this.RBEEvent = _e;
		this.redirect = new RedirectToMissions(_tab);
		this.LinkType = FindDialogueLinkType.Mission;
		this.Description = _desc;
	}

	public override string GetIconPath()
	{
		return this.RBEEvent.EventIcon;
	}
}
