using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MisaFen;
using UnityEngine;

/// <summary>
/// The missions screen: a tab for the daily missions, one for the achievements and one for the
/// beginner achievements, each listing a tile per event with the player's progress toward its
/// milestone, those to claim first and the finished ones last. Pushed with "startTabType" (a
/// MissionTab); None opens the first tab with something to claim, else the daily missions.
/// </summary>
public class MissionMainController : UIScreen
{
	public const string prefabName = "frontEnd_mission_main";

	public enum MissionTab
	{
		None,
		Daily,
		Achievement,
		Beginner
	}

	public GameObject tileRoot;
	public GameObject tilePrefab;

	public MissionTab CurrentTab { get; private set; }

	public override void Setup()
	{
	}

	/// <summary>
	/// The list is filled once the server has sent the progress again (or has failed to).
	/// </summary>
	public override IEnumerator PushRoutine(ScreenInfo info)
	{
		MissionTab tab = info != null ? info.TryGet<MissionTab>("startTabType") : MissionTab.None;
		TFServerOp op = Multiplayer.Multiplayer.GetRulesBasedEventsProgress(Singleton<SessionManager>.Instance.theSession, delegate(bool success, Dictionary<string, object> dict)
		{
			if (tab == MissionTab.None)
			{
				tab = new[] { MissionTab.Daily, MissionTab.Achievement, MissionTab.Beginner }.FirstOrDefault(t => GetCells(t).Exists(c => c.Claimable));
			}
			SelectTab(tab == MissionTab.None ? MissionTab.Daily : tab);
		});
		op.Execute();
		yield return base.PushRoutine(info);
	}

	public void SelectTab(MissionTab tab)
	{
		CurrentTab = tab;
		tileRoot.transform.DestroyAllChildren();
		foreach (MissionTileCell cell in GetCells(tab))
		{
			MissionTileController tile = tileRoot.InstantiateAsChild(tilePrefab).GetComponent<MissionTileController>();
			if (tile != null)
			{
				tile.SetCondition(cell.PointMethod != null ? cell.PointMethod.CompletionCondition : string.Empty, cell.Claimable);
				tile.SetCell(cell);
			}
		}
	}

	public void OnClickDailyTab()
	{
		SelectTab(MissionTab.Daily);
	}

	public void OnClickAchievementTab()
	{
		SelectTab(MissionTab.Achievement);
	}

	public void OnClickBeginnerTab()
	{
		SelectTab(MissionTab.Beginner);
	}

	/// <summary>
	/// The tab's missions; none for the daily missions or achievements before their menu opens,
	/// and only the beginner achievements that the tutorial has opened.
	/// </summary>
	public static List<MissionTileCell> GetCells(MissionTab tab)
	{
		RBEManager rbe = Singleton<RBEManager>.Instance;
		WPPlayerData player = Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData;
		List<RBEEventData> events = new List<RBEEventData>();
		List<RBEUser> users = new List<RBEUser>();
		if (tab == MissionTab.Daily && player.IsFeatureUnlocked(MenuType.Missions))
		{
			events = rbe.lastMissions;
			users = rbe.lastMissionsUserData;
		}
		else if (tab == MissionTab.Achievement && player.IsFeatureUnlocked(MenuType.Achievements))
		{
			events = rbe.lastAchievements;
			users = rbe.lastAchievementsUserData;
		}
		else if (tab == MissionTab.Beginner)
		{
			events = rbe.lastFTUE_Achievements.FindAll(e => DataManagerCore<TutorialDataManager, TutorialState>.Instance.IsFTUEAchievementUnlocked(e.ID));
			users = rbe.lastFTUE_AchievementUserData;
		}
		return events.Select(e => new MissionTileCell(e, users.Find(u => u.EventID == e.ID)))
			.OrderBy(c => c.Claimable ? 0 : c.Complete ? 2 : 1).ToList();
	}
}
