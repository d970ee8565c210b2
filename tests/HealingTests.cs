using System.Collections.Generic;
using MisaFen;
using UnityEngine;
using Xunit;

// Healing a hurt superstar with health packs outside battle.
public class HealingTests
{
	// A lost match that takes hpLost from the superstar on the server, which answers it (7002), as a battle's end does.
	internal static void LoseMatch(WrestlerItem wrestler, int hpLost)
	{
		PostMatchUtils.ResetEndMatchResult();
		int hp = wrestler.CalculateCurrentHP();
		TFServerOp op = Multiplayer.Multiplayer.EndMatch(SessionManager.Instance.theSession, "pvp", "Default", string.Empty, string.Empty, false, 0, 0, 0,
			new[] { wrestler.Form.ID }, new[] { hpLost }, 0, 0, 0, 0, 0, 0, new float[0], new string[0], string.Empty, new Dictionary<string, int>(), null);
		ICMultiplayer.Instance.BlockTillMessage(8001, null, op);
		op.Execute();
		GameRun.RunUntil(() => !InputLock.IsLocked() && wrestler.CalculateCurrentHP() < hp);
	}

	// A superstar knocked out in a lost PVP fight shows its health and heal cost on its
	// hub in the same launch, and is healed there; the hub then shows no old health or price.
	[Fact]
	public void ASuperstarKnockedOutInAFightIsHealedFromItsHubInTheSameLaunch()
	{
		PvpHubTests.FightAnOpponentWithTheTeamAt(1);
		BattleTests.PlayUntilTheOpponentsTurn();
		PostMatchTests.ToExit();
		GameRun.Tap("ExitButton");
		GameRun.RunUntil(() => GameRun.InFrontEnd && UIManager.Instance.TopScreen() is PVPHubScreenController);
		GameRun.Tap("HomeButton");
		GameRun.RunUntil(() => MainMenuStackRoot.isTop, 300);
		FrontEndTests.TapUntil("RosterButton", "Wrestler_wrestler_flyer");
		FrontEndTests.TapUntil("Wrestler_wrestler_flyer", "HealButton");
		Assert.Equal("0 / 90", GameObject.Find("FillText").GetComponent<TMPro.TMP_Text>().text);
		Assert.Equal("2/3", GameObject.Find("HealCost").GetComponent<TMPro.TMP_Text>().text);
		Assert.Equal("0 / 90", GameObject.Find("HealthLabel").GetComponent<TMPro.TMP_Text>().text);
		Assert.Equal("2/3", GameObject.Find("ButtonPrice").GetComponent<TMPro.TMP_Text>().text);
		GameRun.Tap("HealButton");
		GameRun.RunUntil(() => GameObject.Find("HealButton") == null, 100);
		Assert.Null(GameObject.Find("HealthLabel"));
		Assert.Null(GameObject.Find("ButtonPrice"));
		WrestlerItem flyer = PlayerInfoScript.Instance.SaveData.ResourcesData.GetWrestler("wrestler_flyer");
		Assert.Equal(flyer.HP, flyer.CalculateCurrentHP());
	}

	[Fact]
	public void AHurtSuperstarHealedWithPacksIsBackToFullAndThePacksAreSpentRefusedWithoutEnough()
	{
		GameRun.ToFrontEnd();
		WPResourceData resources = PlayerInfoScript.Instance.SaveData.ResourcesData;
		WrestlerItem wrestler = resources.GetWrestler("wrestler_striker");
		int packs = resources.HealthPack;
		LoseMatch(wrestler, wrestler.HP - 30);
		int cost = HealingManager.Instance.GetTotalNumHealthPacksRequiredForFullHP(wrestler);
		Assert.True(cost > 0 && cost <= packs);

		bool healed = false;
		HealingManager.Instance.HealWrestlerWithHealthPacks(wrestler, (success, dict) => healed = success);
		GameRun.RunUntil(() => healed);
		wrestler = resources.GetWrestler("wrestler_striker");
		Assert.Equal(wrestler.HP, wrestler.CalculateCurrentHP());
		Assert.Equal(packs - cost, resources.HealthPack);

		// Knocked out, the superstar needs more packs than are left: the server refuses.
		LoseMatch(wrestler, wrestler.HP);
		Assert.True(HealingManager.Instance.GetTotalNumHealthPacksRequiredForFullHP(wrestler) > resources.HealthPack);
		bool? answered = null;
		TFServerOp heal = Multiplayer.Multiplayer.HealWrestlerMax(SessionManager.Instance.theSession, wrestler.Form.ID, (success, dict) => answered = success);
		ICMultiplayer.Instance.BlockTillMessage(ClientToGameServerOp.HealWrestlerMax, null, heal);
		heal.Execute();
		GameRun.RunUntil(() => answered != null);
		Assert.False(answered);
		Assert.Equal(0, resources.GetWrestler("wrestler_striker").CalculateCurrentHP());
		Assert.Equal(packs - cost, resources.HealthPack);
	}
}
