/*
 * Builds a link to a grab bag offer, filling the description once in the constructor from the
 * offer token and the bag's localized display name, and using a fixed offer icon.
 */
using MisaFen;

public class FindDialogueGrabBagLinkData : FindDialogueLinkData
{
    protected GrabBagData grabBag;

    public FindDialogueGrabBagLinkData(GrabBagData grabBag)
    {
        this.grabBag = grabBag;
        redirect = new RedirectToGrabBag(grabBag.ID, true);
        this.LinkType = FindDialogueLinkType.GrabBag;
        
        string s = LORNETIALocalization.Get("!!TOKEN_REDIRECT_OFFER");
        s = s.Replace("<offerName>", LORNETIALocalization.Get(this.grabBag.DisplayName));
        this.Description = s;
    }

    public override string GetIconPath()
    {
        return "UI/Currency/UI_Currency_Offer";
    }
}
