using System;
using System.Collections;
using System.Collections.Generic;
using MisaFen;
using UnityEngine;

/// <summary>
/// The pre-match screen ("frontEnd_preMatch" for PVP, PVEPrepScreenController for PVE): the
/// player's team beside the opponents, and the fight button that starts the battle with them.
/// The team starts as the player's strongest healthy superstars, as many as the match takes.
/// </summary>
public class PreMatchController : UIScreen
{
	public const string prefabName = "frontEnd_preMatch";
	public const string INFO_PVP_MODE = "pvpMode";

	public enum PVPMode
	{
		Normal,
		Revenge,
		FactionFeud
	}

	/// <summary>
	/// Opponents of one form grouped: how many there are and the strongest one's power.
	/// </summary>
	public class EnemyListItem
	{
		public WrestlerItem Wrestler;
		public int Count;
		public int MaxPower;

		public EnemyListItem(WrestlerItem wrestler)
		{
			Wrestler = wrestler;
			Count = 1;
			MaxPower = wrestler.Talent;
		}

		public void AddEnemy(WrestlerItem wrestler)
		{
			Count++;
			if (wrestler.Talent > MaxPower)
			{
				Wrestler = wrestler;
				MaxPower = wrestler.Talent;
			}
		}
	}

	public GameObject PlayerBladePrefab;
	public Transform PlayerBladeParent;
	public List<CharacterBladeScript> playerBlades = new List<CharacterBladeScript>();
	public GameObject OpponentBladePrefab;
	public Transform OpponentBladeParent;
	public List<CharacterBladeScript> opponentBlades = new List<CharacterBladeScript>();

	public PVPMode Mode { get; protected set; }

	public List<WrestlerItem> PlayerTeam { get; protected set; }

	public List<WrestlerItem> OpponentTeam { get; protected set; }

	public static void OpenPvePrematch(QuestData quest, int difficulty)
	{
		GameStateData state = Singleton<PlayerInfoScript>.Instance.StateData;
		state.SetActiveQuest(quest, quest.League);
		state.IsPVP = false;
		state.IsFightCard = quest.League != null && quest.League.IsFightCard;
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add(PVEPrepScreenController.INFO_QUEST, quest);
		info.Add(PVEPrepScreenController.INFO_DIFFICULTY, difficulty);
		Singleton<UIManager>.Instance.QueuePush(PVEPrepScreenController.prefabName, info);
	}

	/// <summary>
	/// Opens the PVP pre-match against the opponent already set in the state data; a feud fight is
	/// a feud match, not a PVP one.
	/// </summary>
	public static void OpenPvpPrematch(PVPMode mode)
	{
		Singleton<PlayerInfoScript>.Instance.StateData.SetMatchMode(mode == PVPMode.FactionFeud ? MatchMode.FF : MatchMode.PVP);
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add(INFO_PVP_MODE, mode);
		Singleton<UIManager>.Instance.QueuePush(prefabName, info);
	}

	/// <summary>
	/// The blade templates that stand in the screen itself are hidden; their copies show the teams.
	/// </summary>
	public override void Setup()
	{
		foreach (GameObject template in new GameObject[] { PlayerBladePrefab, OpponentBladePrefab })
		{
			if (template != null && template.transform.IsChildOf(transform))
			{
				template.SetActive(false);
			}
		}
	}

	public override IEnumerator PushRoutine(UIScreen.ScreenInfo info)
	{
		Mode = info.TryGet<PVPMode>(INFO_PVP_MODE);
		OpponentTeam = BuildOpponentTeam();
		PlayerTeam = BuildDefaultTeam(TeamSize());
		PopulateBlades();
		return base.PushRoutine(info);
	}

	protected virtual int TeamSize()
	{
		return QuestDataManager.PVP_TEAM_SIZE;
	}

	protected virtual List<WrestlerItem> BuildOpponentTeam()
	{
		List<WrestlerItem> team = new List<WrestlerItem>();
		WPOpponentData opponent = Singleton<PlayerInfoScript>.Instance.StateData.PVPOpponent;
		if (opponent != null && opponent.wrestlerData != null)
		{
			foreach (WPOpponentWrestlerData data in opponent.wrestlerData)
			{
				if (data != null)
				{
					team.Add(data.wrestlerItem ?? new WrestlerItem(data, 0, false));
				}
			}
		}
		return team;
	}

	/// <summary>
	/// The strongest superstars of the player that are not hurt, at most count.
	/// </summary>
	public static List<WrestlerItem> BuildDefaultTeam(int count)
	{
		List<WrestlerItem> all = new List<WrestlerItem>();
		foreach (WrestlerItem wrestler in Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers)
		{
			if (wrestler != null && !wrestler.CalculateIsInjured())
			{
				all.Add(wrestler);
			}
		}
		all.Sort((a, b) => b.Talent.CompareTo(a.Talent));
		return all.GetRange(0, Math.Min(count, all.Count));
	}

	protected void PopulateBlades()
	{
		// The boosts of both teams in this match, which the blades' health counts as the battle does.
		Singleton<BoostController>.Instance.UpdatePreviewBoosts(PlayerTeam.ToArray(), OpponentTeam.ToArray(), PreMatchUtils.GetGameMode());
		PopulateBlades(playerBlades, PlayerTeam, PlayerBladePrefab, PlayerBladeParent, false);
		PopulateBlades(opponentBlades, OpponentTeam, OpponentBladePrefab, OpponentBladeParent, true);
	}

	static void PopulateBlades(List<CharacterBladeScript> blades, List<WrestlerItem> team, GameObject prefab, Transform parent, bool isOpponent)
	{
		while (blades.Count < team.Count)
		{
			GameObject go = prefab != null && parent != null
				? parent.InstantiateAsChild(prefab) : new GameObject((isOpponent ? "OpponentBlade" : "PlayerBlade") + blades.Count);
			blades.Add(go.GetComponent<CharacterBladeScript>() ?? go.AddComponent<CharacterBladeScript>());
		}
		for (int i = 0; i < blades.Count; i++)
		{
			blades[i].gameObject.SetActive(i < team.Count);
			blades[i].Populate(i < team.Count ? team[i] : null, isOpponent, i);
		}
	}

	/// <summary>
	/// Puts the team and the opponents in the state data and loads the battle; with no superstar
	/// healthy enough to fight, the player is told why instead.
	/// </summary>
	public virtual void OnClickFight()
	{
		if (PlayerTeam.Count == 0)
		{
			Singleton<SimplePopupController>.Instance.ShowMessage(LORNETIALocalization.Get("!!HEAL_BEFORE_MATCH_TITLE"),
				LORNETIALocalization.Get("!!HEAL_BEFORE_MATCH_DESC", "All your superstars are knocked out. Heal them or wait until they recover to fight."), true);
			return;
		}
		GameStateData state = Singleton<PlayerInfoScript>.Instance.StateData;
		state.PlayerWrestlers = PlayerTeam.ToArray();
		state.OpponentWrestlers = OpponentTeam.ToArray();
		state.CurrentWave = 0;
		WPAnalyticsManager.Instance.TrackBattleStart();
		LORNETIASingleton<SceneFlowManager>.Instance.LoadBattleScene(false, false);
	}
}
