//This should specify where a SidebarLink can be active or not.  Add more to this enum as needed.  We're storing it as powers
//of 2 so that we can use the masking feature of enums.
public enum SidebarLinkLocation {

    Home            = 1,
    Home2           = 2,
    Map             = 4,
    Superstar       = 8,

    /// <summary>
    /// All equals 15, i.e. 1|2|4|8; a combination such as Home|Map is 5.
    /// </summary>
    All             = Home | Map | Superstar | Home2, //if you add new items, make sure to add them to this or edit this so it's dynamic based c off of a length
}
