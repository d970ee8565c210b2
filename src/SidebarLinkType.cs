//This represents the different type of SidebarLinkTypes.  Add more if needed.
public enum SidebarLinkType //this ordering needs to be kept the same
{
    /// <summary>
    /// None is -1 and Offer through NonOffer are 0 to 3, so All at 4 equals their count.
    /// </summary>
    None                = -1,

    Offer               = 0,
    CashContract        = 1,
    RewardedVideo       = 2,
    NonOffer            = 3,
    
    All                 = 4, //don't move All.  If you insert a new type before it, All won't work correctly.  We need to update the count
}
