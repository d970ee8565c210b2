/// <summary>
/// Empty enemy-side variant of the team panel.
/// </summary>
public class HUDEnemyTeamController : HUDCommonTeamController
{
	public HUDEnemyTeamController()
	{
	}
}
