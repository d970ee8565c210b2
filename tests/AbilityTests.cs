using System.Linq;
using MisaFen;
using UnityEngine;
using Xunit;

// Abilities, buffs and status effects, in a battle started as the pre-match screen's fight button does.
public class AbilityTests
{
	// The quest battle, with the player's first wrestler carrying the given move in its first slot.
	public static void StartBattleWithMove(string moveId)
	{
		GameRun.ToFrontEnd();
		QuestData quest = QuestDataManager.Instance.GetData("Chapter1_Q1");
		GameStateData state = PlayerInfoScript.Instance.StateData;
		state.SetActiveQuest(quest, quest.League);
		state.IsPVP = false;
		state.PlayerWrestlers = PreMatchController.BuildDefaultTeam(quest.PlayerTeamSize).ToArray();
		state.PlayerWrestlers[0].AbilitySet[0] = new AbilityItem(AbilityDataManager.Instance.GetData(moveId), false, false);
		state.OpponentWrestlers = quest.SetLoadouts.Select(l => PVEPrepScreenController.BuildOpponentWrestler(l)).ToArray();
		state.CurrentWave = 0;
		LORNETIASingleton<SceneFlowManager>.Instance.LoadBattleScene(false, false);
		BattleTests.ToPlayerTurn();
		GameRun.Run(30);
	}

	// Fills the player's first move and taps its portrait, as the player does once the meter is full.
	public static AbilityState UseChargedMove()
	{
		AbilityState move = WPGame.Instance.UserPlayers[0].AbilitySet[0];
		BattleHUDControllerATL.Instance.FillAbilityMeter(move, move.GetMaxFillAmount());
		GameRun.Tap("PlayerPortrait(Clone)");
		return move;
	}

	static string Board()
	{
		return string.Join(",", PZGameBoard.Instance.GetGridCells().Select(c => c.block == null ? "-" : c.block.gemType + ":" + c.block.gemModifier));
	}

	// Job 1: a charged move runs its trigger script on the board or the players and empties its meter.
	[Theory]
	[InlineData("Move_Shatter")]
	[InlineData("Move_Brand")]
	[InlineData("Move_Swap")]
	[InlineData("Move_Shuffle")]
	[InlineData("Move_Leech")]
	public void AChargedMoveRunsItsTriggerScriptAndEmptiesItsMeter(string moveId)
	{
		StartBattleWithMove(moveId);
		PlayerState user = WPGame.Instance.UserPlayers[0], opponent = WPGame.Instance.OpponentPlayers[0];
		user.HP = user.MaxHP / 2;
		string board = Board();
		int userHp = user.HP, opponentHp = opponent.HP;

		AbilityState move = UseChargedMove();
		GameRun.RunUntil(() => WPGame.Instance.GetCurrentGameState() == GameState.P1Turn && PZGame.Instance.GetPuzzleState() == PZGame.PuzzleState.Play, 900);

		// emptied, though the gems that it breaks or lines up may charge it again
		Assert.True(move.CostFilled < move.GetMaxFillAmount());
		if (moveId == "Move_Leech")
		{
			Assert.Equal(opponentHp - 20, (int)opponent.HP);
			Assert.Equal(userHp + 20, (int)user.HP);
		}
		else
		{
			Assert.NotEqual(board, Board());
		}
	}

	// Job 2: a bleed lands on the opponent for one turn, takes its health on its turn, and runs out.
	[Fact]
	public void ABleedTicksOnTheOpponentsTurnsAndRunsOut()
	{
		StartBattleWithMove("Move_Lacerate");
		PlayerState user = WPGame.Instance.UserPlayers[0], opponent = WPGame.Instance.OpponentPlayers[0];
		UseChargedMove();
		BattleTests.ToPlayerTurn();
		HealthEffectInfo bleed = Assert.IsType<HealthEffectInfo>(Assert.Single(opponent.GetStatusEffects()));
		Assert.Equal(-10, bleed.hp);

		// Up to the opponent's turn (a line of four gives the player another move first).
		for (int move = 0; move < 6 && opponent.GetStatusEffects().Count > 0; move++)
		{
			user.HP = 10000;
			opponent.HP = 10000;
			GemMatch match = PZGameBoard.Instance.GetPossibleMatchList()[0][0];
			BattleTests.Drag(match.SwappedGridCells[0].gameObject, match.SwappedGridCells[1].gameObject);
			BattleTests.ToPlayerTurn();
		}
		Assert.Equal(0, bleed.turnsLeft);
		Assert.Empty(opponent.GetStatusEffects());
	}

	internal static void PlayAMatch()
	{
		GemMatch match = PZGameBoard.Instance.GetPossibleMatchList()[0][0];
		BattleTests.Drag(match.SwappedGridCells[0].gameObject, match.SwappedGridCells[1].gameObject);
	}

	// Plays matches until the condition holds, running each frame through the watcher.
	static void PlayUntil(System.Func<bool> done, System.Action watch, int matches = 8)
	{
		for (int i = 0; i < matches && !done(); i++)
		{
			PlayAMatch();
			GameRun.RunUntil(() =>
			{
				watch();
				return done() || (WPGame.Instance.GetCurrentGameState() == GameState.P1Turn && PZGame.Instance.GetPuzzleState() == PZGame.PuzzleState.Play);
			});
		}
		Assert.True(done());
	}

	// Job 2: a dodge keeps the opponent's hits off the player while it lasts; the first hit after it lands.
	[Fact]
	public void ADodgeKeepsTheOpponentsHitsOffWhileItLasts()
	{
		StartBattleWithMove("Move_Guard");
		PlayerState user = WPGame.Instance.UserPlayers[0], opponent = WPGame.Instance.OpponentPlayers[0];
		user.MaxHP = user.HP = opponent.MaxHP = opponent.HP = 1000;
		UseChargedMove();
		BattleTests.ToPlayerTurn();
		RecurringEffectInfo dodge = Assert.IsType<RecurringEffectInfo>(Assert.Single(user.GetStatusEffects()));
		Assert.Equal(RecurringEffectInfo.Types.Dodge, dodge.Type);

		int opponentTurns = 0;
		bool inOpponentTurn = false;
		PlayUntil(() => !user.HasRecurringEffect(RecurringEffectInfo.Types.Dodge), () =>
		{
			bool now = WPGame.Instance.GetCurrentGameState() == GameState.P2AI;
			opponentTurns += now && !inOpponentTurn ? 1 : 0;
			inOpponentTurn = now;
			Assert.Equal(1000, (int)user.HP);
		});
		Assert.True(opponentTurns > 0);
		PlayUntil(() => user.HP < 1000, () => { });
	}

	// Job 2: a stunned opponent skips its turn, so the player moves again unhurt; then the stun is gone.
	[Fact]
	public void AStunnedOpponentSkipsItsTurn()
	{
		StartBattleWithMove("Move_Stun");
		PlayerState user = WPGame.Instance.UserPlayers[0], opponent = WPGame.Instance.OpponentPlayers[0];
		user.MaxHP = user.HP = opponent.MaxHP = opponent.HP = 1000;
		UseChargedMove();
		BattleTests.ToPlayerTurn();
		Assert.True(opponent.ShouldSkipTurn());

		bool opponentsTurn = false, opponentMoved = false;
		PlayUntil(() => !opponent.ShouldSkipTurn(), () =>
		{
			GameState state = WPGame.Instance.GetCurrentGameState();
			opponentsTurn |= state >= GameState.P2Cooldown && state <= GameState.P2TurnStart;
			opponentMoved |= state == GameState.P2AI;
		});
		Assert.True(opponentsTurn);
		Assert.False(opponentMoved);
		Assert.Equal(1000, (int)user.HP);
	}

	// Job 3: a gem damage boost doubles each gem in the match's damage breakdown, and the opponent takes its total.
	[Fact]
	public void AGemDamageBoostDoublesTheMatchDamageInItsBreakdown()
	{
		StartBattleWithMove("Move_Pump");
		PlayerState opponent = WPGame.Instance.OpponentPlayers[0];
		opponent.MaxHP = opponent.HP = 1000;
		UseChargedMove();
		BattleTests.ToPlayerTurn();
		Assert.IsType<DamageBoostInfo>(Assert.Single(WPGame.Instance.UserPlayers[0].GetStatusEffects()));

		PlayAMatch();
		GameRun.RunUntil(() => WPGame.Instance.GetCurrentGameState() == GameState.P2TurnBanner || WPGame.Instance.GetCurrentGameState() == GameState.P1TurnBanner, 900);
		CalculatedNumberComposite damage = PZGame.Instance.GetTotalGemDamage(0);
		Assert.Contains("x2 GemDamageBoostPercent", damage.ToString());
		Assert.Equal(1000 - damage.GetFinalValue(), (int)opponent.HP);
	}

	// Job 4: a heal move heals its user.
	[Fact]
	public void AHealMoveHealsItsUser()
	{
		StartBattleWithMove("Move_Mend");
		PlayerState user = WPGame.Instance.UserPlayers[0];
		user.MaxHP = 1000;
		user.HP = 500;
		UseChargedMove();
		BattleTests.ToPlayerTurn();
		Assert.Equal(520, (int)user.HP);
	}

	// Job 4: under heal block the opponent's turn-start heal fires but heals nothing.
	[Fact]
	public void HealBlockStopsTheOpponentsHeal()
	{
		StartBattleWithMove("Move_Sever");
		PlayerState opponent = WPGame.Instance.OpponentPlayers[0];
		opponent.MaxHP = 1000;
		opponent.HP = 500;
		UseChargedMove();
		BattleTests.ToPlayerTurn();
		Assert.True(opponent.HasRecurringEffect(RecurringEffectInfo.Types.HealBlock));
		AbilityState toughness = opponent.PassiveAbilitySet[0];
		toughness.CurrentCooldown = 0;

		int hp = opponent.HP;
		PlayUntil(() => toughness.CurrentCooldown > 0, () =>
		{
			Assert.True(opponent.HP <= hp);
			hp = opponent.HP;
		});
		Assert.True(opponent.HasRecurringEffect(RecurringEffectInfo.Types.HealBlock));
	}

	// Job 5: the wrestler's passive heal fires at the start of its turn once its cooldown has run out, and starts it again.
	[Fact]
	public void APassiveHealFiresAtTurnStartWhenItsCooldownRunsOut()
	{
		BattleTests.StartQuestBattle("Chapter1_Q1");
		BattleTests.ToPlayerTurn();
		PlayerState user = WPGame.Instance.UserPlayers[0], opponent = WPGame.Instance.OpponentPlayers[0];
		user.MaxHP = opponent.MaxHP = opponent.HP = 5000;
		user.HP = 2500;
		AbilityState toughness = Assert.Single(user.PassiveAbilitySet);
		Assert.Equal("Passive_Toughness", toughness.Item.Form.ID);

		int hp = user.HP;
		System.Collections.Generic.List<string> heals = new System.Collections.Generic.List<string>();
		PlayUntil(() => heals.Count > 0, () =>
		{
			if (user.HP > hp)
			{
				heals.Add((user.HP - hp) + " " + WPGame.Instance.GetCurrentGameState());
			}
			hp = user.HP;
		});
		// The turn-start phase runs the passive as the user's ability, before the user can move.
		Assert.Equal("10 P1Ability", Assert.Single(heals));
		Assert.Equal(3f, (float)toughness.CurrentCooldown);
	}

	// The breakdown's rules: steps apply in order, neutral steps are left out, Set records the
	// change, a child breakdown counts in its parent, and a step changed deep down rebuilds both.
	[Fact]
	public void ABreakdownAppliesItsStepsInOrderAndRebuildsOnAChange()
	{
		CalculatedNumberComposite gem = new CalculatedNumberComposite("GemTotal");
		gem.Add("Base", 10f);
		gem.Multiply("Boost", 1.5f);
		gem.Add("Flat", 0f);
		gem.Multiply("Neutral", 1f);
		gem.Set("Cap", 12f);
		Assert.Equal("12 GemTotal\n    10 Base\n    x1.5 Boost\n    -3 Cap", gem.ToString().Replace("\r", ""));

		CalculatedNumberComposite total = new CalculatedNumberComposite("All");
		total.Apply(gem);
		total.Multiply("Combo", 2f);
		Assert.Equal(24, total.GetFinalValue());
		total.UpdateValues("Boost", 2f, true);
		Assert.Equal(34, total.GetFinalValue());
		// A step set to its neutral value is dropped.
		total.UpdateValues("Boost", 1f, true);
		Assert.Equal(2, gem.EntryCount());
		Assert.Equal(14, total.GetFinalValue());
	}

	// What a hit or heal does to a player: heals stop at full health, a dodge stops only the other
	// side's hits (not a bleed, which has no attacker), immunity stops every hit.
	[Fact]
	public void DamageAndHealingFollowTheTargetsEffects()
	{
		BattleTests.StartQuestBattle("Chapter1_Q1");
		BattleTests.ToPlayerTurn();
		PlayerState user = WPGame.Instance.UserPlayers[0], opponent = WPGame.Instance.OpponentPlayers[0];
		user.MaxHP = 100;
		user.HP = 90;
		Assert.Equal(-10, WPGame.Instance.ApplyDamage(null, user, -25, true));
		Assert.Equal(100, (int)user.HP);

		user.AddRecurringEffect(null, 2, null, null, RecurringEffectInfo.Types.Dodge, false, false);
		Assert.Equal(0, WPGame.Instance.ApplyDamage(opponent, user, 30, true));
		Assert.Equal(10, WPGame.Instance.ApplyDamage(null, user, 10, false));
		user.AddRecurringEffect(null, 2, null, null, RecurringEffectInfo.Types.Immunity, false, false);
		Assert.Equal(0, WPGame.Instance.ApplyDamage(null, user, 10, false));
		Assert.Equal(90, (int)user.HP);
	}

	// Out of battle a heal takes whole health packs for the missing health, one more to lift an
	// injury, and only the packs not owned are bought.
	[Fact]
	public void AHealTakesWholeHealthPacksAndOneMoreForAnInjury()
	{
		GameRun.ToFrontEnd();
		WrestlerItem wrestler = PreMatchController.BuildDefaultTeam(1)[0];
		HealingManager healing = Singleton<HealingManager>.Instance;
		wrestler.SetCurrentHP(wrestler.HP);
		Assert.Equal(0, healing.GetTotalNumHealthPacksRequiredForFullHP(wrestler));
		wrestler.SetCurrentHP(wrestler.HP - 1);
		Assert.Equal(1, healing.GetTotalNumHealthPacksRequiredForFullHP(wrestler));

		wrestler.SetCurrentHP(0);
		int packs = MiscParams.HealthPackRemoveInjuryCost + Mathf.CeilToInt((wrestler.HP + 1) / (float)MiscParams.HealthPackHealAmount);
		Assert.Equal(packs, healing.GetTotalNumHealthPacksRequiredForFullHP(wrestler));
		Assert.Equal(packs - 1, healing.GetNumHealthPacksNeedingToBePurchasedForFullHP(wrestler, 1));
		Assert.Equal(0, healing.GetNumHealthPacksNeedingToBePurchasedForFullHP(wrestler, packs + 1));
	}
}
