using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// The map screen ("frontEnd_cylinder"): pushed with a League and a Difficulty, it populates the
/// cylinder map with that league's quests and shows the sidebar of links beside it. The quest
/// info it opens is eventInfoScreen.
/// </summary>
public class MapCylinderStackController : UIScreen
{
	public const string prefabName = "frontEnd_cylinder";

	public PVESidebarController Sidebar;

	public LeagueData League { get; private set; }

	public int Difficulty { get; private set; }

	public bool IsSurvivorStory { get; private set; }

	public PVEQuestInfoTileScript eventInfoScreen
	{
		get
		{
			return Singleton<UIManager>.Instance.TryGetScreen<PVEQuestInfoTileScript>();
		}
	}

	public override void Setup()
	{
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		League = info.TryGet<LeagueData>("League");
		Difficulty = info.KeyExists("Difficulty") ? info.Get<int>("Difficulty") : 0;
		IsSurvivorStory = info.KeyExists("isSurvivorStory") && info.Get<bool>("isSurvivorStory");
		Singleton<MapCylinderController>.Instance.Populate(League, Difficulty);
		ShowSidebar(true);
		return base.PushRoutine(info);
	}

	public override IEnumerator PopRoutine()
	{
		ShowSidebar(false);
		Singleton<MapCylinderController>.Instance.Clear();
		return base.PopRoutine();
	}

	/// <summary>
	/// Coming back to the map shows the quests' new progress, and a fight card result that waits.
	/// </summary>
	public override void OnFocus()
	{
		base.OnFocus();
		MapCylinderController map = Singleton<MapCylinderController>.Instance;
		map.QuestSelected = false;
		map.SetActiveFor2DCanvas(true);
		map.Repopulate();
		map.ShowReservedFightCardResult();
		ShowSidebar(true);
	}

	public void ShowSidebar(bool show)
	{
		if (Sidebar == null)
		{
			return;
		}
		bool wasShown = Sidebar.gameObject.activeSelf;
		Sidebar.gameObject.SetActive(show);
		if (show && !wasShown)
		{
			Sidebar.Init();
		}
	}
}
