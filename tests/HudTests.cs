using MisaFen;
using UnityEngine;
using Xunit;

// The pre-match screen and the battle HUD.
public class HudTests
{
	[Fact]
	public void PreMatchShowsBothTeamsBeforeTheFight()
	{
		RouteTests.ToPreMatch();
		QuestData quest = DataManagerCore<QuestDataManager, QuestData>.Instance.GetData("Chapter1_Q1");

		PVEPrepScreenController screen = Singleton<UIManager>.Instance.TryGetScreen<PVEPrepScreenController>();
		Assert.Single(screen.PlayerTeam);
		Assert.Equal(screen.PlayerTeam[0].Form.Name, screen.playerBlades[0].NameText.text);
		Assert.Equal(quest.SetLoadouts.Count, screen.OpponentTeam.Count);
		Assert.Equal(screen.OpponentTeam[0].Form.Name, screen.opponentBlades[0].NameText.text);
		Assert.True(screen.opponentBlades[0].gameObject.activeInHierarchy);
		Assert.False(screen.OpponentBladePrefab.activeSelf);
	}

	static HUDCharacterUIController Portrait(PlayerState player)
	{
		return BattleHUDControllerATL.Instance.GetHeroPortrait(player);
	}

	static void PlayAMatch()
	{
		GemMatch move = PZGameBoard.Instance.GetPossibleMatchList()[0][0];
		BattleTests.Drag(move.SwappedGridCells[0].gameObject, move.SwappedGridCells[1].gameObject);
	}

	// Job 1: each portrait shows its wrestler's health, ability meter and status effects, and follows them.
	[Fact]
	public void PortraitsShowHealthMeterAndStatusEffectsAndFollowThem()
	{
		AbilityTests.StartBattleWithMove("Move_Guard");
		PlayerState user = WPGame.Instance.UserPlayers[0], opponent = WPGame.Instance.OpponentPlayers[0];
		HUDCharacterUIController mine = Portrait(user), theirs = Portrait(opponent);
		Assert.Equal(user.Wrestler.Form.Name, mine.charNameText.text);
		Assert.Equal(opponent.HP.ToString(), theirs.healthAmtText.text);
		Assert.Equal(0f, mine.abilityBarFill.fillAmount);

		// A sturdier opponent, so that no cascade of the match ends the battle.
		opponent.MaxHP = opponent.HP = 1000;
		BattleHUDControllerATL.Instance.UpdateHealthBar(opponent, -1, -1, false);
		PlayAMatch();
		GameRun.RunUntil(() => opponent.HP < 1000, 600);
		GameRun.RunUntil(() => theirs.healthAmtText.text == opponent.HP.ToString(), 300);
		Assert.True(theirs.healthBarFill.fillAmount < 1f);

		user.HP = 10000; // the opponent's turn must not end the battle
		BattleTests.ToPlayerTurn();
		AbilityTests.UseChargedMove();
		GameRun.RunUntil(() => mine.statusEffectGrid.childCount == 1, 300);
		Assert.Equal(user.GetStatusEffects()[0], mine.statusEffectGrid.GetChild(0).GetComponent<StatusEffectTileScript>().statusEffect);
	}

	// Job 2: tapping the portrait of a charged ability fires it; an uncharged one does nothing but show its tip (hidden till then), which says what charges it.
	[Fact]
	public void TappingAChargedAbilityFiresItAndAnUnchargedOneSaysWhatChargesIt()
	{
		BattleTests.StartQuestBattle("Chapter1_Q1");
		BattleTests.ToPlayerTurn();
		PlayerState opponent = WPGame.Instance.OpponentPlayers[0];
		HUDCharacterUIController mine = Portrait(WPGame.Instance.UserPlayers[0]);
		Assert.False(mine.abilNotReadyText.gameObject.activeInHierarchy);
		GameRun.Tap("PlayerPortrait(Clone)");
		Assert.Equal(GameState.P1Turn, WPGame.Instance.GetCurrentGameState());
		Assert.True(mine.abilNotReadyText.gameObject.activeInHierarchy);
		Assert.Contains("Gem_Blue", mine.abilNotReadyText.text);

		int hp = opponent.HP;
		AbilityState move = AbilityTests.UseChargedMove();
		Assert.Equal(GameState.P1Ability, WPGame.Instance.GetCurrentGameState());
		GameRun.RunUntil(() => opponent.HP < hp, 600);
		GameRun.RunUntil(() => mine.abilityBarFill.fillAmount == 0f, 300);
		Assert.Equal(0, (int)move.CostFilled);
	}

	// Job 4: after a match the attacker's portrait counts up the damage it dealt; the loot gem counter shows the loot gems matched against the next drop's need.
	[Fact]
	public void AMatchShowsTheDamageItDealtOnTheAttackersPortrait()
	{
		BattleTests.StartQuestBattle("Chapter1_Q1");
		BattleTests.ToPlayerTurn();
		PlayerState opponent = WPGame.Instance.OpponentPlayers[0];
		HUDCharacterUIController mine = Portrait(WPGame.Instance.UserPlayers[0]);
		// A sturdier opponent, so that no cascade of the match ends the battle.
		opponent.MaxHP = opponent.HP = 1000;
		BattleHUDControllerATL.Instance.UpdateHealthBar(opponent, -1, -1, false);
		PlayAMatch();
		GameRun.RunUntil(() => opponent.HP < 1000, 600);
		int shown = 0;
		GameRun.RunUntil(() => int.TryParse(mine.AttackVal.text, out shown) && shown > 0, 300);
		int loot = WPGame.Instance.Teams[0].lootGemCount;
		Assert.Equal(loot >= MiscParams.ThreeLootDropReq ? "!!MAX" : loot + "/" + (loot < MiscParams.OneLootDropReq ? MiscParams.OneLootDropReq : loot < MiscParams.TwoLootDropReq ? MiscParams.TwoLootDropReq : MiscParams.ThreeLootDropReq), GameObject.Find("LootGemCount").GetComponent<TMPro.LORNETIATextMeshProUGUI>().text);
	}
}
