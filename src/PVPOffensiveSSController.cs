using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// The PVP opponent list ("frontEnd_pvp_offensive"): one tile for each opponent that the hub
/// found; tapping one chooses it, and the fight button sets it as the PVP opponent and opens the
/// pre-match when the tournament's entry rules let the player fight. A feud hub squad opens
/// it with "isFactionFeud" and "feudOppTeamId": then it shows that rival team alone and fights it
/// as a feud battle.
/// </summary>
public class PVPOffensiveSSController : UIScreen
{
	public const string prefabName = "frontEnd_pvp_offensive";

	public GameObject OpponentTilePrefab;
	public Transform OpponentTileParent;
	public GameObject SSInfoPanel;

	public WPOpponentData selectedOpponent { get; private set; }

	public bool isFactionFeud { get; private set; }

	public List<PVPOpponentMatchTileScript> OpponentTiles = new List<PVPOpponentMatchTileScript>();

	List<WPOpponentData> mOpponents = new List<WPOpponentData>();

	public List<WPOpponentData> Opponents
	{
		get
		{
			return mOpponents;
		}
	}

	public override void Setup()
	{
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		isFactionFeud = info != null && info.TryGet<bool>("isFactionFeud");
		List<WPOpponentData> found = isFactionFeud ? FeudOpponent(info.TryGet<string>("feudOppTeamId")) : Singleton<PVPHubController>.Instance.RequestedOpponents;
		mOpponents = found == null ? new List<WPOpponentData>() : new List<WPOpponentData>(found);
		selectedOpponent = mOpponents.Count > 0 ? mOpponents[0] : null;
		if (OpponentTilePrefab != null && OpponentTileParent != null)
		{
			OpponentTileParent.DestroyAllChildren();
			OpponentTiles.Clear();
			foreach (WPOpponentData opponent in mOpponents)
			{
				PVPOpponentMatchTileScript tile = OpponentTileParent.InstantiateAsChild(OpponentTilePrefab).GetComponent<PVPOpponentMatchTileScript>();
				if (tile != null)
				{
					tile.Populate(opponent, false);
					OpponentTiles.Add(tile);
				}
			}
		}
		return base.PushRoutine(info);
	}

	/// <summary>
	/// The rival member's team of that id in the current feud matchup, as an opponent whose
	/// superstars are the team's own, or an empty list.
	/// </summary>
	static List<WPOpponentData> FeudOpponent(string teamId)
	{
		List<WPOpponentData> list = new List<WPOpponentData>();
		FactionFeudMatchup matchup = Singleton<FactionFeudManager>.Instance.curOpponentMatchup;
		FactionFeudMember member = matchup == null ? null : Array.Find(matchup.members, m => m != null && Array.IndexOf(m.teamIds, teamId) >= 0);
		if (member != null)
		{
			WrestlerItem[] team = member.wrestlerTeams[Array.IndexOf(member.teamIds, teamId)];
			WPOpponentData opponent = new WPOpponentData { ID = member.ID, playerName = member.name, numWrestlers = team.Length };
			opponent.wrestlerData = Array.ConvertAll(team, w => w == null ? null : new WPOpponentWrestlerData { ID = w.Form.ID, level = w.Level, wrestlerItem = w });
			Array.ForEach(team, w => opponent.talent += w == null ? 0 : w.Talent);
			list.Add(opponent);
		}
		return list;
	}

	public void SelectOpponent(int index)
	{
		if (index >= 0 && index < mOpponents.Count)
		{
			selectedOpponent = mOpponents[index];
		}
	}

	/// <summary>
	/// Shows the superstar info ("frontEnd_ssinfopopup") in the info panel, as the battle HUD's
	/// ShowSSInfo does: the selected opponent's superstars (else the player's team) from startSlot,
	/// with the boosts that apply to them in this match.
	/// </summary>
	public void ShowSSInfo(int startSlot, bool isOpponent)
	{
		if (SSInfoPanel == null || selectedOpponent == null)
		{
			return;
		}
		List<WrestlerItem> opponents = OpponentTiles.Find(t => t.data == selectedOpponent).opponentItems;
		List<WrestlerItem> team = PreMatchController.BuildDefaultTeam(QuestDataManager.PVP_TEAM_SIZE);
		Singleton<BoostController>.Instance.UpdatePreviewBoosts(team.ToArray(), opponents.ToArray(), isFactionFeud ? MatchMode.FF : MatchMode.PVP);
		List<WrestlerItem> shown = isOpponent ? opponents : team;
		SSInfoPanel.SetActive(true);
		SSInfoPanel.transform.DestroyAllChildren();
		BattleSuperstarInfoPopupController popup = SSInfoPanel.InstantiateAsChild(UIPrefabs.GetPrefab(BattleSuperstarInfoPopupController.prefabName)).GetComponent<BattleSuperstarInfoPopupController>();
		popup.ShowList(shown, shown.ConvertAll(w => SSInfoPanel.transform.position), isOpponent, startSlot);
		popup.UpdateActiveBuffs(isOpponent);
	}

	/// <summary>
	/// Fights the selected opponent.
	/// </summary>
	public void OnClickFight()
	{
		if (selectedOpponent == null)
		{
			return;
		}
		// The superstar info closes as the fight is chosen.
		if (SSInfoPanel != null)
		{
			SSInfoPanel.transform.DestroyAllChildren();
		}
		GameStateData state = Singleton<PlayerInfoScript>.Instance.StateData;
		state.PVPOpponent = selectedOpponent;
		state.RevengeEntry = null;
		if (isFactionFeud)
		{
			// The feud's quest is made active the way the PVP entry does its tournament's.
			QuestData quest = DataManagerCore<QuestDataManager, QuestData>.Instance.GetDataWithDifficulty(MiscParams.FactionFeudQuest, 0);
			state.SetActiveQuest(quest, quest.League);
			PreMatchController.OpenPvpPrematch(PreMatchController.PVPMode.FactionFeud);
			return;
		}
		Singleton<PVPHubController>.Instance.SelectedOpponent = selectedOpponent;
		// The entry rules are checked on the player's PVP data as the server keeps it now.
		Multiplayer.Multiplayer.ExecuteBlockingGetPVPData(Singleton<SessionManager>.Instance.theSession, (bool success, Dictionary<string, object> dict) =>
		{
			if (success && CanEnter(Singleton<PVPHubController>.Instance.ActiveTournament, ICMultiplayer.lastTournamentPlayerData))
			{
				PreMatchController.OpenPvpPrematch(PreMatchController.PVPMode.Normal);
			}
		});
	}

	/// <summary>
	/// A fight is taken from the tournament's free plays while some are left; after them, a
	/// cooldown tournament waits until the last fight's cooldown is over and a paid one asks its
	/// entry cost (the server takes it at the fight's end). A refused fight says why.
	/// </summary>
	static bool CanEnter(PVPTournamentEntry tournament, WPTournamentPlayerData data)
	{
		if (tournament == null || data == null || data.usedFreePlays < tournament.FreePlayCount)
		{
			return true;
		}
		string freePlays = data.usedFreePlays + "/" + tournament.FreePlayCount;
		int wait = data.pvpCooldownTime - (int)TFUtils.ServerTimeUtc.UnixTimestamp();
		if (tournament.EntryType == PVPTournamentEntry.PVPEntryType.Cooldown && wait > 0)
		{
			Singleton<SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get("!!PVP_COOLDOWN_TITLE"),
				LORNETIALocalization.Get("!!PVP_COOLDOWN_DESC", "Free plays used: <free>. Your next fight is in <time>.").Replace("<free>", freePlays).Replace("<time>", PlayerInfoScript.BuildSeasonDaysString(wait)), true);
			return false;
		}
		ItemDataStrings cost = tournament.EntryCurrencyCost;
		if (tournament.EntryType == PVPTournamentEntry.PVPEntryType.Paid && cost != null
			&& Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetCurrencyAmount(cost.CurrencyID) < cost.CurrencyAmount)
		{
			Singleton<SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get("!!PVP_ENTRY_TITLE"),
				LORNETIALocalization.Get("!!ERR_NOT_ENOUGH_CURRENCY", "You do not have enough <currency> to <purpose>").Replace("<currency>", cost.CurrencyID)
					.Replace("<purpose>", LORNETIALocalization.Get("!!PVP_ENTRY_PURPOSE", "pay the entry of " + cost.CurrencyAmount)), true);
			return false;
		}
		return true;
	}
}
