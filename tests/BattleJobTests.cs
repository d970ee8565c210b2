using System.Linq;
using MisaFen;
using UnityEngine;
using Xunit;

// The battle as a player meets it, played from the start through the game's own code.
public class BattleJobTests
{
	// The board's first swap that makes a line of the colour, else its first swap.
	static void PlayALineOf(GemType colour)
	{
		GemMatch move = PZGameBoard.Instance.GetPossibleMatchList().SelectMany(m => m).FirstOrDefault(m => m.ContainsGemType(colour)) ?? PZGameBoard.Instance.GetPossibleMatchList()[0][0];
		BattleTests.Drag(move.SwappedGridCells[0].gameObject, move.SwappedGridCells[1].gameObject);
		GameRun.RunUntil(() => WPGame.Instance.GetCurrentGameState() == GameState.P1Turn && PZGame.Instance.GetPuzzleState() == PZGame.PuzzleState.Play, 3000);
	}

	// Job 1: lines of the superstar's colour fill its meter; a tap on its portrait then fires its ability.
	[Fact]
	public void LinesOfTheSuperstarsColourFillItsMeterAndATapFiresIt()
	{
		BattleTests.StartQuestBattle("Chapter1_Q1");
		BattleTests.ToPlayerTurn();
		PlayerState user = WPGame.Instance.UserPlayers[0], opponent = WPGame.Instance.OpponentPlayers[0];
		user.MaxHP = user.HP = opponent.MaxHP = opponent.HP = 100000;
		AbilityState move = user.AbilitySet[0];
		for (int turn = 0; turn < 20 && move.CostFilled < move.GetMaxFillAmount(); turn++)
		{
			PlayALineOf(GemType.Blue);
		}
		Assert.True(move.CanBeUsed());
		int hp = opponent.HP;
		GameRun.Tap("PlayerPortrait(Clone)");
		GameRun.RunUntil(() => opponent.HP < hp, 600);
		Assert.Equal(0, (int)move.CostFilled);
	}

	// Job 2: a line's damage goes through the buffs, the class advantage among them: the blue flyer's gems hit the red grappler for a quarter less (db_CharacterAdvantage).
	[Fact]
	public void ALinesDamageShowsTheClassAdvantage()
	{
		BattleTests.StartQuestBattle("Chapter1_Q1");
		BattleTests.ToPlayerTurn();
		PlayerState user = WPGame.Instance.UserPlayers[0], opponent = WPGame.Instance.OpponentPlayers[0];
		user.MaxHP = user.HP = opponent.MaxHP = opponent.HP = 1000;
		GemMatch line = PZGameBoard.Instance.GetPossibleMatchList().SelectMany(m => m).First(m => m.ContainsGemType(GemType.Blue));
		Assert.Equal(3, line.matches.Count);
		BattleTests.Drag(line.SwappedGridCells[0].gameObject, line.SwappedGridCells[1].gameObject);
		GameRun.RunUntil(() => WPGame.Instance.GetCurrentGameState() == GameState.P2AI, 3000);
		Assert.Equal(3 * Mathf.CeilToInt(user.GetStatForGemType(GemType.Blue) * 0.75f), 1000 - opponent.HP);
	}

	// Job 3: the second quest's opponent carries a bleed (its loadout); once its lines charge it, its AI fires it and the player's portrait shows the bleed.
	[Fact]
	public void TheQuestOpponentsBleedLandsOnThePlayersPortrait()
	{
		BattleTests.StartQuestBattle("Chapter1_Q2");
		GameRun.RunUntil(() => GameObject.Find("ContinueButton") != null);
		GameRun.Tap("ContinueButton"); // the battle tutorial's turn tip
		BattleTests.ToPlayerTurn();
		PlayerState user = WPGame.Instance.UserPlayers[0], opponent = WPGame.Instance.OpponentPlayers[0];
		user.MaxHP = user.HP = opponent.MaxHP = opponent.HP = 100000;
		for (int turn = 0; turn < 50 && user.GetStatusEffects().Count == 0; turn++)
		{
			GemMatch move = PZGameBoard.Instance.GetPossibleMatchList()[0][0];
			BattleTests.Drag(move.SwappedGridCells[0].gameObject, move.SwappedGridCells[1].gameObject);
			GameRun.RunUntil(() => user.GetStatusEffects().Count > 0 || (WPGame.Instance.GetCurrentGameState() == GameState.P1Turn && PZGame.Instance.GetPuzzleState() == PZGame.PuzzleState.Play), 3000);
		}
		Assert.Equal(-10, Assert.IsType<HealthEffectInfo>(Assert.Single(user.GetStatusEffects())).hp);
		HUDCharacterUIController portrait = BattleHUDControllerATL.Instance.GetHeroPortrait(user);
		GameRun.RunUntil(() => portrait.statusEffectGrid.childCount == 1, 300);
	}

	// Job 4: the AI reads its level's targeting rules: once the player's lead falls, the feud quest's opponent lead (AI level 1, "Lead") goes for the next in the team's order, not for the weakest.
	[Fact]
	public void TheAITargetsByItsLevelsTargetingRules()
	{
		BattleTests.StartQuestBattle("FF_Q1");
		BattleTests.ToPlayerTurn();
		PlayerState[] users = WPGame.Instance.UserPlayers;
		users[0].HP = 1;
		users[1].MaxHP = users[1].HP = 800;
		users[2].MaxHP = users[2].HP = 500;
		foreach (PlayerState opponent in WPGame.Instance.OpponentPlayers)
		{
			opponent.MaxHP = opponent.HP = 100000;
		}
		BattleTests.PlayUntilTheOpponentsTurn();
		GameRun.RunUntil(() => users[0].Eliminated, 900);
		BattleTests.ToPlayerTurn();
		GemMatch move = PZGameBoard.Instance.GetPossibleMatchList()[0][0];
		BattleTests.Drag(move.SwappedGridCells[0].gameObject, move.SwappedGridCells[1].gameObject);
		GameRun.RunUntil(() => users[1].HP < 800 || users[2].HP < 500, 3000);
		Assert.Equal(500, (int)users[2].HP);
	}

	// Job 5: with the AI against AI fields set on the battle scene's WPGame (its line in the prefab table), the settings' superstars fight each other out and the match logs their stats.
	[Fact]
	public void TheScenesAIvsAISettingsPlayTheBattleOutAndLogItsStats()
	{
		WPGame scene = Resources.Load<GameObject>("Scenes/Battle/WPGame").GetComponent<WPGame>();
		scene.useAIvsAISettings = scene.enableAIvsAILogging = true;
		scene.playerControlTypes = new[] { WPGame.PlayerControlType.CPU, WPGame.PlayerControlType.CPU };
		System.Text.StringBuilder log = new System.Text.StringBuilder();
		Application.LogCallback keep = (condition, stack, type) => log.AppendLine(condition);
		Application.logMessageReceived += keep;
		try
		{
			BattleTests.StartQuestBattle("Chapter1_Q1");
			GameRun.RunUntil(() => WPGame.HasInstance && (WPGame.Instance.GetCurrentGameState() == GameState.P1Victory || WPGame.Instance.GetCurrentGameState() == GameState.P2Victory), 9000);
			Assert.Equal("wrestler_striker", WPGame.Instance.UserPlayers[0].Wrestler.Form.ID);
			GameRun.RunUntil(() => log.ToString().Contains("AIvsAI"), 300);
			Assert.Contains("\nwrestler_striker,1,", log.ToString());
			Assert.Contains("\nwrestler_grappler,1,", log.ToString());
		}
		finally
		{
			Application.logMessageReceived -= keep;
			scene.useAIvsAISettings = scene.enableAIvsAILogging = false;
			scene.playerControlTypes = new[] { WPGame.PlayerControlType.Human, WPGame.PlayerControlType.CPU };
		}
	}

	// Job 6: the resurrection popup, left open a while as a player would, closes on Yes and charges its cost once.
	[Fact]
	public void TheResurrectionPopupClosesOnYesAndChargesOnce()
	{
		PlayerState user = BattleTests.ToResurrectionPopup();
		GameRun.Run(60);
		int cash = PlayerInfoScript.Instance.SaveData.ResourcesData.HardCurrency;
		GameRun.Tap("YesButton");
		BattleTests.ToPlayerTurn();
		Assert.Null(GameObject.Find("YesButton"));
		Assert.Equal((int)user.MaxHP, (int)user.HP);
		Assert.Equal(cash - 10, PlayerInfoScript.Instance.SaveData.ResourcesData.HardCurrency);
	}

	// Job 8: the quest's pre-match shows the opponent's health as the battle starts it (the loadout's health factor).
	[Fact]
	public void TheQuestPreMatchShowsTheOpponentsHealthAsTheBattleStartsIt()
	{
		RouteTests.ToPreMatch();
		FightAndCheckThePreMatchsOpponentHealth();
	}

	// From the pre-match: its first opponent's health is the battle's at the start.
	internal static void FightAndCheckThePreMatchsOpponentHealth()
	{
		string shown = Singleton<UIManager>.Instance.TryGetScreen<PVEPrepScreenController>().opponentBlades[0].HealthText.text;
		GameRun.Tap("FightButton");
		BattleTests.ToPlayerTurn();
		PlayerState opponent = WPGame.Instance.OpponentPlayers[0];
		Assert.Equal(opponent.HP + " / " + opponent.MaxHP, shown);
	}

	// Job 9: the battle's board is the scene's own: PZGame finds it as it wakes and makes no second one that outlives the battle, whose cells took drags in the front end and while the next battle loaded.
	[Fact]
	public void TheBattleHasOneBoardAndADragAsItLoadsThrowsNothing()
	{
		Assert.Equal("", GameRun.Exceptions(() =>
		{
			BattleTests.StartQuestBattle("Chapter1_Q1");
			GameRun.RunUntil(() => GameObject.Find("GridCell_3_3") != null);
			BattleTests.Drag(GameObject.Find("GridCell_3_2"), GameObject.Find("GridCell_3_3"));
			BattleTests.ToPlayerTurn();
			Assert.Single(Object.FindObjectsOfType<PZGameBoard>());
		}));
	}

	// Job 7: a line of loot gems flies to the loot counter's icon (its first one was missing, and the throw cut the line's destruction short, which stalled turns) and the turn goes on.
	[Fact]
	public void ALineOfLootGemsLeavesTheTurnGoingOn()
	{
		Assert.Equal("", GameRun.Exceptions(() =>
		{
			BattleTests.StartQuestBattle("Chapter1_Q1");
			BattleTests.ToPlayerTurn();
			foreach (PlayerState p in WPGame.Instance.AllPlayers)
			{
				p.MaxHP = p.HP = 100000;
			}
			GemMatch line = null;
			for (int turn = 0; turn < 40 && line == null; turn++)
			{
				line = PZGameBoard.Instance.GetPossibleMatchList().SelectMany(m => m).FirstOrDefault(m => m.ContainsGemType(GemType.Loot));
				GemMatch move = line ?? PZGameBoard.Instance.GetPossibleMatchList()[0][0];
				BattleTests.Drag(move.SwappedGridCells[0].gameObject, move.SwappedGridCells[1].gameObject);
				GameRun.RunUntil(() => WPGame.Instance.GetCurrentGameState() == GameState.P1Turn && PZGame.Instance.GetPuzzleState() == PZGame.PuzzleState.Play, 6000);
			}
			Assert.NotNull(line);
		}));
	}

	// In a new player's first quest, reached by taps and fought as it comes, one line of the flyer's colours (its finisher's purple charges the same meter) charges its move (Move_Dive), and a tap on its portrait fires it: the opponent's portrait shows the health it took.
	[Fact]
	public void ANewPlayersQuestBattleChargesAMoveThatATapFires()
	{
		RouteTests.ToPreMatch();
		GameRun.Tap("FightButton");
		BattleTests.ToPlayerTurn();
		PlayerState opponent = WPGame.Instance.OpponentPlayers[0];
		AbilityState move = WPGame.Instance.UserPlayers[0].AbilitySet[0];
		PlayALineOf(GemType.Purple);
		Assert.True(move.CanBeUsed());
		int hp = opponent.HP;
		GameRun.Tap("PlayerPortrait(Clone)");
		HUDCharacterUIController portrait = BattleHUDControllerATL.Instance.GetHeroPortrait(opponent);
		GameRun.RunUntil(() => opponent.HP < hp && portrait.gameObject.activeInHierarchy && portrait.healthAmtText.text == opponent.HP.ToString(), 600);
	}

	// In a feud battle the grappler's Move_Salve, fired whenever a green line has charged it, stamps heal gems that bear their modifier's texture (named Gem_Green_Heal_Own) and show it in the gem info of a tap; a line of them heals the team.
	[Fact]
	public void HealGemsAreToldApartAndALineOfThemHeals()
	{
		FeudTests.OpenFeudHub();
		FeudBrawlTests.ToRivalSquadBattle(0);
		foreach (PlayerState p in WPGame.Instance.AllPlayers)
		{
			p.MaxHP = 100000;
			p.HP = 50000;
		}
		PlayerState grappler = WPGame.Instance.UserPlayers[1];
		GemMatch healLine = null;
		for (int turn = 0; turn < 30 && healLine == null; turn++)
		{
			if (grappler.AbilitySet[0].CanBeUsed())
			{
				GameRun.Tap("PlayerPortrait(Clone)", 2);
				BattleTests.ToPlayerTurn();
			}
			healLine = PZGameBoard.Instance.GetPossibleMatchList().SelectMany(m => m).FirstOrDefault(m => Enumerable.Range(0, m.matches.Count).Any(i => m.GetGemModifier(i, 0) == GemModifier.Heal));
			if (healLine == null)
			{
				// a green line charges the Salve; the opponents' turns, with their charged moves and extra turns, take a while
				GemMatch move = PZGameBoard.Instance.GetPossibleMatchList().SelectMany(m => m).FirstOrDefault(m => m.ContainsGemType(GemType.Green)) ?? PZGameBoard.Instance.GetPossibleMatchList()[0][0];
				BattleTests.Drag(move.SwappedGridCells[0].gameObject, move.SwappedGridCells[1].gameObject);
				GameRun.RunUntil(() => WPGame.Instance.GetCurrentGameState() == GameState.P1Turn && PZGame.Instance.GetPuzzleState() == PZGame.PuzzleState.Play, 9000);
			}
		}
		PZGameBlock healGem = Object.FindObjectsOfType<PZGameBlock>().First(b => b.gemModifier == GemModifier.Heal && b.ownerPlayerIndex == 0);
		Assert.Equal("Gem_Green_Heal_Own", healGem.name);
		GameRun.Tap(healGem.gridCell.name);
		Assert.Equal("Technique (!!GEMMOD_HEAL)", AbilityHelp.Instance.gemInfoNameText.text);
		int hp = grappler.HP;
		BattleTests.Drag(healLine.SwappedGridCells[0].gameObject, healLine.SwappedGridCells[1].gameObject);
		GameRun.RunUntil(() => grappler.HP > hp, 3000);
	}

	// The HUD's pause button shows the pause menu, which stops the battle, and its
	// resume button goes on; the back key pauses it too.
	[Fact]
	public void ThePauseButtonAndTheBackKeyPauseTheBattle()
	{
		BattleTests.StartQuestBattle("Chapter1_Q1");
		BattleTests.ToPlayerTurn();
		GameRun.Tap("pauseButton");
		Assert.Equal(0f, Time.timeScale);
		GameRun.Tap("ResumeButton");
		Assert.Null(GameObject.Find("ResumeButton"));
		Assert.Equal(1f, Time.timeScale);
		StartUpJobTests.Back();
		Assert.NotNull(GameObject.Find("ResumeButton"));
		Assert.Equal(0f, Time.timeScale);
	}
}
