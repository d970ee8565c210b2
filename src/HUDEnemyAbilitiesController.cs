/// <summary>
/// Empty enemy-side variant of the abilities panel.
/// </summary>
public class HUDEnemyAbilitiesController : HUDCommonAbilitiesController
{
	public HUDEnemyAbilitiesController()
	{
	}
}
