using System.Collections.Generic;
using System.Linq;
using MisaFen;
using TMPro;
using UnityEngine;
using Xunit;

// After a quest battle, back to the map; progress across launches, stars, wave quests.
public class QuestProgressTests
{
	// From the front end by taps: chapter 1's map, the quest (by its go button), its pre-match and
	// fight, then the board's first swap on each of the player's turns (a tutorial dialog's continue
	// first), the opponents left at 1 HP and the loot gems matched held at lootGems, until the
	// post-match's exit can be tapped (a rank-up popup closed on the way).
	public static void WinQuest(string questId, int lootGems = 0, string goButton = "GoButton")
	{
		ToChapter1Map();
		GameRun.Tap(questId);
		GameRun.Tap(goButton);
		GameRun.RunUntil(() => GameObject.Find("FightButton") != null, 300);
		GameRun.Tap("FightButton");
		for (int turn = 0; turn < 20 && (!WPGame.HasInstance || WPGame.Instance.GetCurrentGameState() != GameState.P1Victory); turn++)
		{
			GameRun.RunUntil(() => HoldLoot(lootGems) && (WPGame.Instance.GetCurrentGameState() == GameState.P1Victory
				|| (WPGame.Instance.GetCurrentGameState() == GameState.P1Turn && PZGame.Instance.GetPuzzleState() == PZGame.PuzzleState.Play)));
			// A battle tutorial's dialog holds the board until it is read.
			if (GameObject.Find("ContinueButton") != null)
			{
				GameRun.Tap("ContinueButton");
			}
			else if (WPGame.Instance.GetCurrentGameState() == GameState.P1Turn)
			{
				WPGame.Instance.UserPlayers[0].HP = WPGame.Instance.UserPlayers[0].MaxHP;
				foreach (PlayerState opponent in WPGame.Instance.OpponentPlayers)
				{
					opponent.HP = 1;
				}
				GemMatch move = PZGameBoard.Instance.GetPossibleMatchList()[0][0];
				BattleTests.Drag(move.SwappedGridCells[0].gameObject, move.SwappedGridCells[1].gameObject);
				for (int frame = 0; frame < 30; frame++)
				{
					HoldLoot(lootGems);
					GameRun.Run(1);
				}
			}
		}
		GameRun.RunUntil(() =>
		{
			HoldLoot(lootGems);
			return PostMatchUtils.resultReceived;
		});
		PostMatchTests.ToExit();
	}

	// Sets the loot gems that the battle's player has matched, where a battle runs; whether one does.
	static bool HoldLoot(int lootGems)
	{
		if (!WPGame.HasInstance || WPGame.Instance.Teams == null || WPGame.Instance.Teams[0] == null)
		{
			return false;
		}
		WPGame.Instance.Teams[0].lootGemCount = lootGems;
		return true;
	}

	// From the front end by taps: the play hub's road, mode select, chapter 1's map.
	static void ToChapter1Map()
	{
		RouteTests.ToChapterTiles();
		GameRun.Tap("ChapterTile(Clone)");
		GameRun.RunUntil(() => GameObject.Find("Chapter1_Q1") != null, 300);
		GameRun.Run(30);
	}

	static bool Locked(string questId)
	{
		return GameObject.Find(questId).GetComponent<MapCylinderNodeScript>().LockedObj.activeSelf;
	}

	[Fact]
	public void LeavingAWonQuestsPostMatchOpensItsChapterMapWithTheNextQuestOpen()
	{
		GameRun.ToFrontEnd();
		WinQuest("Chapter1_Q1");
		GameRun.Tap("ExitButton");
		GameRun.RunUntil(() => GameRun.InFrontEnd && Singleton<UIManager>.Instance.TopScreen() is MapCylinderStackController && GameObject.Find("Chapter1_Q2") != null);
		GameRun.Run(30);
		Assert.False(Locked("Chapter1_Q2"));
		Assert.True(Locked("Chapter1_Q3"));
	}

	[Fact]
	public void ARelaunchShowsTheProgressThatTheServerKeeps()
	{
		GameRun.ToFrontEnd();
		WinQuest("Chapter1_Q1");
		GameRun.Relaunch();
		GameRun.RunUntil(() => GameRun.InFrontEnd);
		ToChapter1Map();
		Assert.True(GameObject.Find("Chapter1_Q1").GetComponent<MapCylinderNodeScript>().CompletedObj.activeSelf);
		Assert.False(Locked("Chapter1_Q2"));
	}

	// The server adds the rewards of each rank that a win's XP passes (db_PlayerRankRewards,
	// rank 2 at 100 XP: 500 coins and a health pack), and the client gets them with the inventory
	// that follows; a win that raises no rank adds none.
	[Fact]
	public void AWinThatRaisesTheRankAddsTheRanksRewardsAndOneThatRaisesNoneAddsNone()
	{
		GameRun.ToFrontEnd();
		WPResourceData resources = PlayerInfoScript.Instance.SaveData.ResourcesData;
		int packs = resources.GetCurrencyAmount("HealthPack");
		WinQuest("Chapter1_Q1");
		Assert.Equal(packs, resources.GetCurrencyAmount("HealthPack"));
		int soft = resources.GetCurrencyAmount("SoftCurrency");
		GameRun.Tap("ExitButton");
		GameRun.RunUntil(() => GameRun.InFrontEnd && GameObject.Find("Chapter1_Q2") != null);
		GameRun.Tap("HomeButton");
		GameRun.RunUntil(() => MainMenuStackRoot.isTop, 300);

		WinQuest("Chapter1_Q2");
		List<RewardEntry> rolled = new List<RewardEntry>(RewardManager.mQuestRewards.ItemLooted) { RewardManager.mQuestRewards.GuaranteedRewardEntry };
		Assert.Equal(2, PlayerInfoScript.Instance.SaveData.PlayerData.GetPlayerRank());
		Assert.Equal(packs + 1, resources.GetCurrencyAmount("HealthPack"));
		Assert.Equal(soft + 500 + rolled.Where(r => r != null && r.GetItemID() == "SoftCurrency").Sum(r => r.Amount), resources.GetCurrencyAmount("SoftCurrency"));
		Assert.Contains("\"HealthPack\":" + (packs + 1), Server(9001, new Dictionary<string, object>()).Replace(" ", ""));
	}

	// Stars: one per loot-drop requirement (db_MiscParams' 3, 6, 9 loot gems) that the matched loot gems reach, at least one.
	[Fact]
	public void AWinEarnsAStarPerLootDropRequirementReached()
	{
		GameRun.ToFrontEnd();
		WinQuest("Chapter1_Q1", MiscParams.TwoLootDropReq);
		PostMatchVictoryController screen = UIManager.Instance.TryGetScreen<PostMatchVictoryController>();
		Assert.Equal(2, screen.GetComponentsInChildren<PostMatchVictoryStarScript>().Count(s => s.ShowWinStarTween.GetComponent<TweenAlpha>().tweenFactor >= 1f));
		GameRun.Tap("ExitButton");
		GameRun.RunUntil(() => GameRun.InFrontEnd && GameObject.Find("Chapter1_Q2") != null);
		int stars;
		PlayerInfoScript.Instance.SaveData.PVEProgressionData.GetQuestStarCount(0, QuestDataManager.Instance.GetData("Chapter1_Q1", true), out stars);
		Assert.Equal(2, stars);
	}

	// Loot gems come with the refills (their weight in db_Gem); the battle HUD's loot counter
	// counts those matched against the next requirement, and a quest won by moves that take the loot
	// lines (the player's superstars kept standing) earns two stars or three.
	[Fact]
	public void AWinPlayedForTheLootLinesEarnsTwoOrThreeStarsAndTheHudCountsTheLootGems()
	{
		RouteTests.ToPreMatch();
		GameRun.Tap("FightButton");
		BattleTests.ToPlayerTurn();
		for (int move = 0; move < 20 && WPGame.Instance.GetCurrentGameState() != GameState.P1Victory; move++)
		{
			GameRun.RunUntil(() => WPGame.Instance.GetCurrentGameState() == GameState.P1Victory || (WPGame.Instance.GetCurrentGameState() == GameState.P1Turn && PZGame.Instance.GetPuzzleState() == PZGame.PuzzleState.Play));
			if (WPGame.Instance.GetCurrentGameState() == GameState.P1Turn)
			{
				foreach (PlayerState p in WPGame.Instance.UserPlayers)
				{
					p.HP = p.MaxHP = 1000;
				}
				GemMatch line = PZGameBoard.Instance.GetPossibleMatchList().OrderByDescending(m => m.Sum(l => l.GetGemCount(GemType.Loot, GemModifier.None, -1))).First()[0];
				BattleTests.Drag(line.SwappedGridCells[0].gameObject, line.SwappedGridCells[1].gameObject);
				GameRun.Run(30);
			}
		}
		PostMatchTests.ToExit();
		int loot = WPGame.Instance.Teams[0].lootGemCount;
		Assert.Equal(loot >= MiscParams.ThreeLootDropReq ? "!!MAX" : loot + "/" + MiscParams.ThreeLootDropReq, GameObject.Find("LootGemCount").GetComponent<TMP_Text>().text);
		PostMatchVictoryController screen = UIManager.Instance.TryGetScreen<PostMatchVictoryController>();
		Assert.InRange(screen.GetComponentsInChildren<PostMatchVictoryStarScript>().Count(s => s.ShowWinStarTween.GetComponent<TweenAlpha>().tweenFactor >= 1f), 2, 3);
	}

	[Fact]
	public void AWonQuestsInfoOpensWithItsStars()
	{
		GameRun.ToFrontEnd();
		WinQuest("Chapter1_Q1");
		GameRun.Tap("ExitButton");
		GameRun.RunUntil(() => GameRun.InFrontEnd && GameObject.Find("Chapter1_Q2") != null);
		GameRun.Run(30);
		GameRun.Tap("Chapter1_Q1");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PVEQuestInfoTileScript, 300);
		GameRun.Run(30);
		Assert.NotNull(GameObject.Find("StarFilled1"));
		Assert.Null(GameObject.Find("StarFilled2"));
		Assert.NotNull(GameObject.Find("StarEmpty2"));
	}

	// Won one a launch: chapter 1's wave quest is fought wave by wave from its map, and its win opens chapter 2.
	[Fact]
	public void TheWaveQuestIsFoughtFromTheMapAcrossLaunchesAndOpensChapter2()
	{
		GameRun.ToFrontEnd();
		foreach (string questId in new[] { "Chapter1_Q1", "Chapter1_Q2", "Chapter1_Q3" })
		{
			WinQuest(questId);
			// Past the last wave: the wave quest was won in its second.
			Assert.Equal(questId == "Chapter1_Q3" ? 2 : 1, PlayerInfoScript.Instance.StateData.CurrentWave);
			GameRun.Relaunch();
			GameRun.RunUntil(() => GameRun.InFrontEnd);
		}
		RouteTests.ToChapterTiles();
		GameRun.Run(30);
		PVEChapterTileScript second = System.Array.Find(Object.FindObjectsOfType<PVEChapterTileScript>(), c => c.league != null && c.league.ID == "Chapter2");
		Assert.True(second.unlockedGroupObj.activeSelf);
	}

	// One star won: the second box is locked; its unlock button pays the slot's cost (10 hard
	// currency) and shows what the server rolled, which the inventory gets.
	[Fact]
	public void ALockedStarLootBoxOpensForItsCostAndPaysWhatTheServerRolls()
	{
		GameRun.ToFrontEnd();
		WinQuest("Chapter1_Q1");
		WPResourceData resources = PlayerInfoScript.Instance.SaveData.ResourcesData;
		int gems = resources.HardCurrency;
		GameRun.Tap("Loot2/StarLoot(Clone)/UnlockButton");
		GameRun.RunUntil(() => PostMatchUtils.resultRewardsReceived, 60);
		GameRun.Run(10);
		RewardEntry reward = PostMatchUtils.resultRewards[0];
		Assert.Equal(reward.GetItemID(), GameObject.Find("Loot2/StarLoot(Clone)/Item").GetComponentInChildren<ItemTileScript>().rewardEntry.GetItemID());
		Assert.Equal(gems - 10 + (reward.GetItemID() == "HardCurrency" ? reward.Amount : 0), resources.HardCurrency);

		// Opened: a second tap pays nothing more.
		GameRun.Tap("Loot2/StarLoot(Clone)/UnlockButton");
		GameRun.Run(10);
		Assert.Equal(gems - 10 + (reward.GetItemID() == "HardCurrency" ? reward.Amount : 0), resources.HardCurrency);
	}

	// The server opens only a locked box of the last won quest, once, and only when it is paid for.
	[Fact]
	public void TheServerRefusesAWonOrOpenedBoxAndOneNotPaidFor()
	{
		GameRun.ToFrontEnd();
		WinQuest("Chapter1_Q1");
		System.Func<int, string> open = slot => Server(8005, new System.Collections.Generic.Dictionary<string, object> { { "loot_index", slot }, { "talent", 0 } });
		Assert.Contains("\"error\":-31", open(0));
		Assert.Contains("\"error\":0", open(1));
		Assert.Contains("\"error\":-31", open(1));

		// One-star wins and their third box (20 hard currency) until the hard currency runs short.
		TFServerOp won = Multiplayer.Multiplayer.EndMatch(SessionManager.Instance.theSession, "pve", "Book1", "Chapter1", "Chapter1_Q1", true, 0, 0, 0,
			new string[0], new int[0], 1, 0, 0, 0, 0, 0, new float[0], new string[0], "b1", new System.Collections.Generic.Dictionary<string, int>(), null);
		string answer = string.Empty;
		for (int i = 0; i < 10 && !answer.Contains("\"error\":-30"); i++)
		{
			Server(8001, won.Args);
			answer = open(2);
		}
		Assert.Contains("\"error\":-30", answer);
	}

	// The server's answer to a message of the player, as JSON.
	static string Server(int op, System.Collections.Generic.Dictionary<string, object> args)
	{
		return GameServer.GameServer.Handle(MiniJSON.Json.Serialize(new System.Collections.Generic.Dictionary<string, object> { { "op", op }, { "player", ICMultiplayer.LoggedInPlayerID }, { "args", args } }));
	}

	// The player's rank points as the server keeps them.
	static int RankPoints()
	{
		return System.Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(Server(2050, new System.Collections.Generic.Dictionary<string, object>()), "\"rank_point\":\\s*(-?\\d+)").Groups[1].Value);
	}

	// A PVP fight lost in play (the player's superstars at 1 HP) lists on the defeat screen the rank
	// points that it cost.
	[Fact]
	public void ALostPvpFightListsTheRankPointsItCost()
	{
		GameRun.ToFrontEnd();
		PvpHubTests.EnterHub();
		// A rival's attack lost against the player's defence (as the server has it), so that there are
		// rank points to lose and the player's free play is still there.
		PvpEntryTests.RivalAttacks(false);
		int before = RankPoints();
		GameRun.Tap("FindOpponentsButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PVPOffensiveSSController, 300);
		GameRun.Tap("OffensiveFightButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PreMatchController, 300);
		GameRun.Tap("FightButton");
		for (int turn = 0; turn < 20 && UIManager.Instance.TryGetScreen<PostMatchDefeatController>() == null; turn++)
		{
			GameRun.RunUntil(() => UIManager.Instance.TryGetScreen<PostMatchDefeatController>() != null || (WPGame.HasInstance && WPGame.Instance.GetCurrentGameState() == GameState.P1Turn && PZGame.Instance.GetPuzzleState() == PZGame.PuzzleState.Play));
			if (UIManager.Instance.TryGetScreen<PostMatchDefeatController>() == null)
			{
				foreach (PlayerState user in WPGame.Instance.UserPlayers)
				{
					user.HP = System.Math.Min(user.HP, 1);
				}
				foreach (PlayerState opponent in WPGame.Instance.OpponentPlayers)
				{
					opponent.MaxHP = opponent.HP = 10000;
				}
				GemMatch move = PZGameBoard.Instance.GetPossibleMatchList()[0][0];
				BattleTests.Drag(move.SwappedGridCells[0].gameObject, move.SwappedGridCells[1].gameObject);
				GameRun.Run(30);
			}
		}
		GameRun.RunUntil(() => GameObject.Find("StatLosses/StatLoss(Clone)/Qty") != null);
		Assert.True(RankPoints() < before);
		Assert.Equal("!!PVP_RANK_POINTS", GameObject.Find("StatLosses/StatLoss(Clone)/Name").GetComponent<LORNETIATextMeshProUGUI>().text);
		Assert.Equal((before - RankPoints()).ToString(), GameObject.Find("StatLosses/StatLoss(Clone)/Qty").GetComponent<LORNETIATextMeshProUGUI>().text);
	}
}
