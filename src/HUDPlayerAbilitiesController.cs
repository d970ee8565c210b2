/// <summary>
/// Empty player-side variant of the abilities panel.
/// </summary>
public class HUDPlayerAbilitiesController : HUDCommonAbilitiesController
{
	public HUDPlayerAbilitiesController()
	{
	}
}
