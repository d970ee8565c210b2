/*
 * From the loot screen opens the second gacha tile and the poster's detail from its loot table,
 * then draws the poster, activates it and confirms. A relaunch then checks the superstar is held
 * and no poster is left.
 */
using MisaFen;
using UnityEngine;
using Xunit;

// Posters, from the loot button's superstar gacha.
public class PosterTests
{
	[Fact]
	public void APosterTileOpensItsDetailAndADrawnPosterActivatesItsSuperstarOnTheServer()
	{
		GameRun.ToFrontEnd();
		GameRun.Tap("LootButton");
		GameRun.RunUntil(() => GameObject.Find("GachaTile(Clone)") != null);
		// The second of the matching gacha tiles.
		GameRun.Tap("GachaTile(Clone)", 2);
		GameRun.RunUntil(() => GameObject.Find("OpenSingleButton") != null);
		GameRun.Tap("LootTable/Rewards/RewardTile(Clone)/Item/ItemTile(Clone)");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is PosterManagementController);
		PosterManagementController detail = (PosterManagementController)Singleton<UIManager>.Instance.TopScreen();
		Assert.Equal("Poster_champion", detail.Poster.ID);
		// No copy is held before the draw.
		Assert.Equal("0", detail.CountText.text);
		detail.Back();
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is GachaDetailController);

		GameRun.Tap("OpenSingleButton");
		// Up to 300 frames, for the draw's results to show the activate button.
		GameRun.RunUntil(() => GameObject.Find("ActivateButton") != null, 300);
		GameRun.Tap("ActivateButton");
		GameRun.RunUntil(() => GameObject.Find("ConfirmButton") != null);
		GameRun.Tap("ConfirmButton");
		GameRun.RunUntil(() => Singleton<UIManager>.Instance.TopScreen() is RosterSuperstarHubController);

		// The checks below read the state loaded anew at startup, not the screens of the run
		// before.
		GameRun.Relaunch();
		GameRun.RunUntil(() => GameRun.InFrontEnd);
		WPResourceData resources = PlayerInfoScript.Instance.SaveData.ResourcesData;
		Assert.NotNull(resources.GetWrestlerBySSGroupID("champion"));
		// The drawn poster was spent by activating it.
		Assert.Equal(0, resources.GetPosterCount(detail.Poster));
	}
}
