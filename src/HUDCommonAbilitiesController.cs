/// <summary>
/// Empty base component for the shared abilities panel; the enemy and player ability controllers
/// derive from it.
/// </summary>
public class HUDCommonAbilitiesController : UnityEngine.MonoBehaviour
{
	public HUDCommonAbilitiesController()
	{
	}
}
