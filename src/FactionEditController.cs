/// <summary>
/// Screen for editing the faction: its name, headline and logo; the logo tiles keep a link back
/// to it.
/// </summary>
public class FactionEditController : PopupContentScreen
{
	public const string PREFAB_NAME = "frontEnd_faction_edit";
}
