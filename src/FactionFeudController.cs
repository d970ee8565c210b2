using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// The feud hub ("frontEnd_factionfeud"): the player's faction and the opponent faction of the
/// current feud, one lineup tile a member, filled again at each unified update. The tiles route
/// their taps here: the player's team, choosing an opponent, the battle with the claimed one,
/// setting up or joining a lineup, and leaving. The hub also holds the live feed of the feud's
/// fights and the history tiles of the current and the previous brawl.
/// </summary>
public class FactionFeudController : UIScreen
{
	public const string prefabName = "frontEnd_factionfeud";

	public GameObject MemberTilePrefab;
	public Transform AllyTileParent;
	public Transform EnemyTileParent;
	public FactionFeudBrawlJaegerListScript[] OpponentSquads;
	public GameObject ChatPopup;
	public FactionFeudLiveFeedTileScript LiveFeed;
	public GameObject HistoryTilePrefab;
	public Transform HistoryTileParent;

	// How many of the manager's live feed entries the live feed tile has been given.
	private int liveFeedShown;

	// What the hub does when it next refreshes, e.g. "join" once a heal let the player join.
	public string routing = string.Empty;
	public bool chatPopupShown;

	public string SelectedOpponentID { get; private set; }

	public override void Setup()
	{
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		Singleton<FactionFeudManager>.Instance.OnFactionFeudUnifiedUpdate += Populate;
		Populate();
		return base.PushRoutine(info);
	}

	public override IEnumerator PopRoutine()
	{
		Singleton<FactionFeudManager>.Instance.OnFactionFeudUnifiedUpdate -= Populate;
		return base.PopRoutine();
	}

	public override void OnFocus()
	{
		base.OnFocus();
		if (routing == "join")
		{
			routing = string.Empty;
			OnClickGo();
		}
	}

	public void Populate()
	{
		FactionFeudManager manager = Singleton<FactionFeudManager>.Instance;
		PopulateTiles(AllyTileParent, manager.curAllianceMatchup, true);
		PopulateTiles(EnemyTileParent, manager.curOpponentMatchup, false);
		for (; LiveFeed != null && liveFeedShown < manager.curLiveFeed.Count; liveFeedShown++)
		{
			LiveFeedData lfd = manager.curLiveFeed[liveFeedShown];
			LiveFeed.AddToLiveFeed(lfd.allyName, lfd.oppName, lfd.allyPortraitPath, lfd.oppPortraitPath, lfd.isAllyWinner, lfd.warScorePlus);
		}
		if (HistoryTileParent != null && HistoryTilePrefab != null)
		{
			HistoryTileParent.DestroyAllChildren();
			PopulateHistory(manager.curAllianceMatchup, manager.curOpponentMatchup, true);
			PopulateHistory(manager.prevAllianceMatchup, manager.prevOpponentMatchup, false);
		}
	}

	/// <summary>
	/// Once the screens have settled with the hub on top, the feud's next step not yet shown comes
	/// over it.
	/// </summary>
	public override void OnScreenUpdateDone()
	{
		if (Singleton<UIManager>.Instance.TopScreen() == this)
		{
			Singleton<FactionFeudManager>.Instance.ShowWarAnims();
		}
	}

	/// <summary>
	/// Adds a history tile of a brawl's two factions: the time left while it runs, else whether the
	/// player's faction won it on war score. A brawl without both sides gets no tile.
	/// </summary>
	void PopulateHistory(FactionFeudMatchup ally, FactionFeudMatchup opponent, bool isCurrent)
	{
		if (ally == null || opponent == null)
		{
			return;
		}
		FactionFeudHistoryTileScript tile = HistoryTileParent.InstantiateAsChild(HistoryTilePrefab).GetComponent<FactionFeudHistoryTileScript>();
		tile.CurrentRoot.SetActive(isCurrent);
		tile.PastRoot.SetActive(!isCurrent);
		tile.VictoryRoot.SetActive(!isCurrent && ally.factionWarScore > opponent.factionWarScore);
		tile.DefeatRoot.SetActive(!isCurrent && ally.factionWarScore <= opponent.factionWarScore);
		tile.val_CurrentFeudTimeRemaining.text = isCurrent ? Singleton<FactionFeudManager>.Instance.warTimeLeftInFeudInString : string.Empty;
		tile.playerFactionTile.PopulateValues(ally.name, ally.factionLogo, ally.factionLevel, ally.factionCount, ally.factionWarScore, Rank(ally), ally.GetTotalTalent());
		tile.opponentFactionTile.PopulateValues(opponent.name, opponent.factionLogo, opponent.factionLevel, opponent.factionCount, opponent.factionWarScore, Rank(opponent), opponent.GetTotalTalent());
	}

	// The side's rank on the feud's leaderboard, or 0 when it is not on it.
	int Rank(FactionFeudMatchup side)
	{
		List<FactionFeudLeaderboardEntryData> board = Singleton<FactionFeudManager>.Instance.curFactionFeudLeaderBoard;
		FactionFeudLeaderboardEntryData entry = board == null ? null : board.Find(e => e.ID == side.teamID);
		return entry == null ? 0 : entry.rank;
	}

	void PopulateTiles(Transform parent, FactionFeudMatchup matchup, bool isAlly)
	{
		if (parent == null || MemberTilePrefab == null)
		{
			return;
		}
		parent.DestroyAllChildren();
		if (matchup == null)
		{
			return;
		}
		for (int i = 0; i < matchup.members.Length; i++)
		{
			FactionFeudMemberLineupTileScript tile = parent.InstantiateAsChild(MemberTilePrefab).GetComponent<FactionFeudMemberLineupTileScript>();
			if (tile != null)
			{
				tile.Populate(matchup.members[i], i + 1, isAlly);
			}
		}
	}

	/// <summary>
	/// Shows the player's own lineup as a fight card.
	/// </summary>
	public void OnClickMyTeam()
	{
		FactionFeudManager manager = Singleton<FactionFeudManager>.Instance;
		if (manager.curFactionFeud == null || manager.curPlayerRoster == null)
		{
			return;
		}
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add("FactionFeud", manager.curFactionFeud);
		info.Add("FactionFeudMember", manager.curPlayerRoster);
		Singleton<UIManager>.Instance.QueuePush("frontEnd_factionfeud_fightcard", info);
	}

	/// <summary>
	/// Shows the squads of the opponent member, each one a brawl list to attack.
	/// </summary>
	public void OnClickSelectOpponent(string memberId)
	{
		SelectedOpponentID = memberId;
		FactionFeudMatchup matchup = Singleton<FactionFeudManager>.Instance.curOpponentMatchup;
		FactionFeudMember member = matchup == null ? null : Array.Find(matchup.members, m => m.ID == memberId);
		if (member == null || OpponentSquads == null)
		{
			return;
		}
		for (int i = 0; i < OpponentSquads.Length; i++)
		{
			OpponentSquads[i].gameObject.SetActive(i < member.teamIds.Length);
			if (i < member.teamIds.Length)
			{
				OpponentSquads[i].Populate(member, i, true);
			}
		}
	}

	/// <summary>
	/// Fights the squad that the player claimed.
	/// </summary>
	public void OnClickBattle()
	{
		FactionFeudManager manager = Singleton<FactionFeudManager>.Instance;
		if (manager.curPlayerRoster == null || manager.curPlayerRoster.IsDefeated())
		{
			return;
		}
		Singleton<PlayerInfoScript>.Instance.StateData.IsFactionFeud = true;
		PreMatchController.OpenPvpPrematch(PreMatchController.PVPMode.FactionFeud);
	}

	/// <summary>
	/// Opens the lineup screen to pick the superstars the player brings to the feud.
	/// </summary>
	public void OnClickSetupTeam()
	{
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add("isFactionFeud", true);
		Singleton<UIManager>.Instance.QueuePush(FightClubController.prefabName, info);
	}

	/// <summary>
	/// Joins the feud with the lineup set up; the lineup screen confirms the join.
	/// </summary>
	public void OnClickGo()
	{
		OnClickSetupTeam();
	}

	public void OnClickChat()
	{
		chatPopupShown = !chatPopupShown;
		if (ChatPopup != null)
		{
			ChatPopup.SetActive(chatPopupShown);
		}
		if (chatPopupShown)
		{
			Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.ResetFactionFeudChatStackCounter();
		}
	}

	/// <summary>
	/// Opens the feud's faction leaderboard.
	/// </summary>
	public void OnClickLeaderboard()
	{
		Singleton<UIManager>.Instance.QueuePush(FactionFeudLeaderboardController.PREFAB_NAME, new UIScreen.ScreenInfo());
	}

	/// <summary>
	/// Opens the popup of what each rank of the feud wins.
	/// </summary>
	public void OnClickPrizes()
	{
		Singleton<UIManager>.Instance.QueuePush(FactionFeudPrizePopupController.prefabName, new UIScreen.ScreenInfo());
	}

	public void OnClickLeave()
	{
		CloseScreen();
	}

	public override void Back()
	{
		OnClickLeave();
	}
}
