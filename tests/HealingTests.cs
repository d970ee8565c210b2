using System.Collections.Generic;
using MisaFen;
using Xunit;

// Issue 6 job 4: healing a hurt superstar with health packs outside battle.
public class HealingTests
{
	// A lost match that takes hpLost from the superstar, on the server and on the client, as a battle does.
	internal static void LoseMatch(WrestlerItem wrestler, int hpLost)
	{
		PostMatchUtils.ResetEndMatchResult();
		TFServerOp op = Multiplayer.Multiplayer.EndMatch(SessionManager.Instance.theSession, "pvp", "Default", string.Empty, string.Empty, false, 0, 0, 0,
			new[] { wrestler.Form.ID }, new[] { hpLost }, 0, 0, 0, 0, 0, 0, new float[0], new string[0], string.Empty, new Dictionary<string, int>(), null);
		ICMultiplayer.Instance.BlockTillMessage(8001, null, op);
		op.Execute();
		GameRun.RunUntil(() => !InputLock.IsLocked());
		wrestler.SetCurrentHP(wrestler.CalculateCurrentHP() - hpLost);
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
