/*
 * Checks which boosts apply, from two sides. One test asks the boost data manager about a boost
 * that has expired. The other opens an opponent's info popup in the PvP hub and compares each
 * superstar's boost tiles with the boost controller's preview.
 */
using System.Linq;
using MisaFen;
using UnityEngine;
using Xunit;

// Boosts.
public class BoostsTests
{
	[Fact]
	public void ABoostWhoseTimeHasRunOutNoLongerApplies()
	{
		GameRun.ToFrontEnd();
		WrestlerItem wrestler = PlayerInfoScript.Instance.SaveData.ResourcesData.Wrestlers.First();
		BoostData expired = BoostDataManager.Instance.GetData("Boost_Event_Old");

		Assert.True(expired.IsBoostActive(wrestler.Form));
		// IsBoostActive holds for this boost and this form, yet GetActiveBoosts for PVE leaves it
		// out, so the list is filtered on more than the form.
		Assert.DoesNotContain(expired, BoostDataManager.Instance.GetActiveBoosts(wrestler.Form, MatchMode.PVE));
	}

	// An opponent tile's info lists each of its superstars with the boosts that
	// apply to it in the match, one superstar after the other.
	[Fact]
	public void AnOpponentsSuperstarInfoListsTheBoostsThatApplyToEachSuperstar()
	{
		GameRun.ToFrontEnd();
		PvpHubTests.EnterHub();
		PvpHubTests.FindOpponents();
		GameRun.Tap("OpponentTile(Clone)");
		BattleSuperstarInfoPopupController popup = Object.FindObjectOfType<BattleSuperstarInfoPopupController>();
		System.Collections.Generic.List<WrestlerItem> team = Object.FindObjectOfType<PVPOffensiveSSController>().OpponentTiles[0].opponentItems;
		for (int i = 0; i < 2; i++)
		{
			Assert.Equal(LORNETIALocalization.Get(team[i].Form.Name), GameObject.Find("SSName").GetComponent<TMPro.TMP_Text>().text);
			// Gear-sourced buffs are dropped from the expected list. NotEmpty keeps the next
			// comparison from passing on two empty lists.
			string[] boosts = BoostController.Instance.GetPreviewBuffs(1, team[i].Form.SSGroup.ID).Where(b => b.Source != BuffData.BuffSource.Gear).Select(b => LORNETIALocalization.Get(b.Desc)).ToArray();
			Assert.NotEmpty(boosts);
			Assert.Equal(boosts, popup.BoostExpandableList.GetComponentsInChildren<BattleSuperstarInfoBoostTileController>().Select(t => t.BoostText.text));
			// NextButton moves the popup to the next superstar, and the 30 frames let its name and
			// tiles refresh before the next pass reads them.
			GameRun.Tap("NextButton");
			GameRun.Run(30);
		}
	}
}
