/*
 * Builds a link to a given event, with a redirect to that event, a caller-supplied description and
 * the event's own icon.
 */
using MisaFen;

public class FindDialogueRBELinkData : FindDialogueLinkData
{
	protected RBEEventData RBEEvent;

	public FindDialogueRBELinkData(RBEEventData _e, string _desc)
	{
		this.RBEEvent = _e;
		this.redirect = new RedirectToRBE(this.RBEEvent);
		this.LinkType = FindDialogueLinkType.RBE;
		this.Description = _desc;
	}
	
	public override string GetIconPath()
	{
		return this.RBEEvent.EventIcon;
	}
}
