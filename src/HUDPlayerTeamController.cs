/// <summary>
/// Empty player-side variant of the team panel.
/// </summary>
public class HUDPlayerTeamController : HUDCommonTeamController
{
	public HUDPlayerTeamController()
	{
	}
}
