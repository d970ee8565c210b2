/*
 * Opens the roster from the front end and checks its order, a superstar's stats and moves, and
 * level up until nothing is left to spend. OpenSuperstar is also used by other test classes to
 * reach a superstar's tabs. Texts joins the texts of every object with a given name, so the
 * Contains checks pass if any of them holds the value.
 */
using MisaFen;
using UnityEngine;
using Xunit;

// The roster, driven from the start.
public class RosterTests
{
	[Fact]
	public void RosterListsTheSuperstarsStrongestFirst()
	{
		GameRun.ToFrontEnd();
		FrontEndTests.TapUntil("RosterButton", "Wrestler_wrestler_striker");
		Transform tiles = GameObject.Find("Tiles").transform;
		// One tile per wrestler in the save data.
		Assert.Equal(Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.Wrestlers.Count, tiles.childCount);
		// Only neighbours are compared, so equal talents may sit in either order.
		for (int i = 1; i < tiles.childCount; i++)
		{
			Assert.True(tiles.GetChild(i - 1).GetComponent<WrestlerTileScript>().Wrestler.Talent >= tiles.GetChild(i).GetComponent<WrestlerTileScript>().Wrestler.Talent);
		}
	}

	// Opens a superstar of the roster and waits for its tab buttons.
	internal static void OpenSuperstar(string wrestlerID)
	{
		GameRun.ToFrontEnd();
		FrontEndTests.TapUntil("RosterButton", "Wrestler_" + wrestlerID);
		FrontEndTests.TapUntil("Wrestler_" + wrestlerID, "DetailsTab");
	}

	static string Texts(string objectName)
	{
		// Objects with other names add empty strings, which leave only spaces in the joined text.
		return string.Join(" ", System.Linq.Enumerable.Select(Object.FindObjectsOfType<TMPro.LORNETIATextMeshProUGUI>(), t => t.name == objectName ? t.text : ""));
	}

	[Fact]
	public void SuperstarDetailsShowItsStatsAndItsMovesTabItsMoves()
	{
		OpenSuperstar("wrestler_striker");
		WrestlerItem striker = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler("wrestler_striker");
		FrontEndTests.TapUntil("DetailsTab", "Stats");
		Assert.Contains("!!MAX_HEALTH", Texts("Title"));
		Assert.Contains(striker.HP.ToString(), Texts("Value"));
		Assert.Contains(striker.Talent.ToString(), Texts("Value"));

		FrontEndTests.TapUntil("MovesTab", "Move_Strike");
		Assert.Contains("!!MOVE_STRIKE", Texts("Name"));
	}

	[Fact]
	public void LevelUpSpendsTheXPItemsAndCoinsThenRefusesWithoutMore()
	{
		OpenSuperstar("wrestler_striker");
		WPResourceData resources = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData;
		WrestlerItem striker = resources.GetWrestler("wrestler_striker");
		int coins = resources.SoftCurrency;
		int hp = striker.HP;
		FrontEndTests.TapUntil("DetailsTab", "LevelUpButton");
		GameRun.Tap("LevelUpButton");
		// Level 2 must be reached within 300 frames.
		GameRun.RunUntil(() => striker.Level == 2, 300);
		Assert.True(striker.HP > hp);
		// Every XP_Small item was spent on the level.
		Assert.Equal(0, resources.GetCurrencyAmount("XP_Small"));
		Assert.True(resources.SoftCurrency < coins);

		// Nothing left to spend: the screen says so and the level stays.
		GameRun.RunUntil(() => GameObject.Find("cantLevelMessage") != null, 300);
		// Tapped again only while the button exists; either way the level must still be 2 after 60
		// frames.
		if (GameObject.Find("LevelUpButton") != null)
		{
			GameRun.Tap("LevelUpButton");
		}
		GameRun.Run(60);
		Assert.Equal(2, striker.Level);
	}
}
