/// <summary>
/// Empty base component for the shared team panel; the enemy and player team controllers derive
/// from it.
/// </summary>
public class HUDCommonTeamController : UnityEngine.MonoBehaviour
{
	public HUDCommonTeamController()
	{
	}
}
