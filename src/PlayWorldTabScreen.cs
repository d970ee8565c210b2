using MisaFen;
using UnityEngine;

/// <summary>
/// Screen for the world tab of the play hub (tab 0): the road, which opens mode select for the
/// story books, the survivor stories, and the rivalries, which enter PVP. These are the "road" and
/// "rivalries" targets of Redirect; the hub counts the new survivor stories and the PVP stack on
/// this tab.
/// </summary>
public class PlayWorldTabScreen : UITabScreen
{
	public const string PREFAB_NAME = "frontEnd_playWorldTabScreen";

	public void OnClickRoad()
	{
		new RedirectToModeSelect(ModeSelectPVEController.Mode.PVE).Go();
	}

	public void OnClickSurvivorStories()
	{
		Singleton<UIManager>.Instance.QueuePush(SurvivorStoriesController.PREFAB_NAME, new UIScreen.ScreenInfo());
	}

	public void OnClickRivalries()
	{
		Singleton<PVPHubController>.Instance.OnClickRivalries();
	}
}
