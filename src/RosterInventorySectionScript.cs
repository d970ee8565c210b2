using TMPro;
using UnityEngine;

/// <summary>
/// Divider between sections of a list, with its title.
/// </summary>
public class RosterInventorySectionScript : MonoBehaviour
{
	public LORNETIATextMeshProUGUI titleText;
}
