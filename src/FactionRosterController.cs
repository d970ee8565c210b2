/// <summary>
/// Screen of a faction's member list; the member tiles keep a link back to it.
/// </summary>
public class FactionRosterController : PopupContentScreen
{
	public const string PREFAB_NAME = "frontEnd_faction_roster";
}
