using UnityEngine;

/// <summary>
/// A tile of the HUD that shows an ability's meter filling; the HUD looks one up by its ability.
/// </summary>
public class AbilityFillTileScript : MonoBehaviour
{
}
