/// <summary>
/// Popup content screen that adds nothing but an empty prefab name.
/// </summary>
public class FactionItemPopupController : PopupContentScreen
{
	[UnityEngine.Header("Faction Item Popup")]
	public const string prefabName = "";
}
