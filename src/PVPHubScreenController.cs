using System.Collections;
using System.Collections.Generic;
using MisaFen;
using TMPro;
using UnityEngine;

/// <summary>
/// The PVP hub ("frontEnd_pvp_hub"), pushed at the end of PVPHubController's entry chain: the
/// running tournament with its season and time left, the next one of its schedule, and the
/// buttons to the rules, the battle log, the leaderboard, its rank rewards and the opponent search.
/// </summary>
public class PVPHubScreenController : UIScreen
{
	public const string prefabName = "frontEnd_pvp_hub";
	public const string rulesPrefabName = "frontEnd_pvp_rules";

	public LORNETIATextMeshProUGUI TournamentName;
	public LORNETIATextMeshProUGUI SeasonName;
	public LORNETIATextMeshProUGUI TimeLeft;
	public LORNETIATextMeshProUGUI NextTournament;

	public override void Setup()
	{
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		PVPHubController hub = Singleton<PVPHubController>.Instance;
		// Reached by a redirect (back from a PVP battle), the hub takes the tournament last fetched.
		if (hub.ActiveTournament == null)
		{
			hub.ActiveTournament = ICMultiplayer.lastActiveTournamentEntry;
		}
		PVPTournamentEntry active = hub.ActiveTournament;
		TournamentName.text = LORNETIALocalization.Get(active.TournamentName);
		SeasonName.text = LORNETIALocalization.Get(active.SeasonName);
		// The tournament after the running one in its season's schedule, if any.
		NextTournament.text = string.Empty;
		foreach (PVPScheduleData schedule in PVPScheduleDataManager.Instance.GetDatabase())
		{
			int index = schedule.Tournaments.IndexOf(active);
			if (index >= 0 && index + 1 < schedule.Tournaments.Count)
			{
				NextTournament.text = LORNETIALocalization.Get(schedule.Tournaments[index + 1].TournamentName);
			}
		}
		Update();
		return base.PushRoutine(info);
	}

	void Update()
	{
		PVPHubController hub = Singleton<PVPHubController>.Instance;
		TimeLeft.text = PlayerInfoScript.BuildSeasonDaysString(hub.SecondsUntilTournamentEnd(hub.ActiveTournament));
	}

	public void OnClickRules()
	{
		Singleton<UIManager>.Instance.QueuePush(rulesPrefabName, null);
	}

	public void OnClickBattleLog()
	{
		Singleton<PVPHubController>.Instance.OnClickBattleLog();
	}

	public void OnClickLeaderboard()
	{
		Singleton<PVPHubController>.Instance.OnClickLeaderboard(false);
	}

	public void OnClickLeaderboardReward()
	{
		Singleton<PVPHubController>.Instance.OnClickLeaderboardReward(false);
	}

	/// <summary>
	/// Asks the server for opponents; once they are in, the offensive screen lists them.
	/// </summary>
	public void OnClickFindOpponents()
	{
		TFServerOp op = Multiplayer.Multiplayer.FindOpponents(Singleton<SessionManager>.Instance.theSession, (bool success, Dictionary<string, object> dict) =>
		{
			if (success)
			{
				Singleton<UIManager>.Instance.QueuePush(PVPOffensiveSSController.prefabName, null);
			}
		});
		ICMultiplayer.Instance.BlockTillMessage(2005, null, op);
		op.Execute();
	}

	public void OnClickBack()
	{
		CloseScreen();
	}
}
