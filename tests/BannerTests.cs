/*
 * Drives the game's front end with taps and frame runs and checks four features: the tooltip
 * opened by favouring a weapon and closed by its close button, the banner shown after a gear
 * level-up, the tip slide show's stepping and wrapping, and the new-mission banner whose icon
 * moves to the top menu. Each test first reaches the front end, either with GameRun.ToFrontEnd or
 * through RosterTests.OpenSuperstar. It then finds UI objects by name with GameObject.Find or by
 * type with FindObjectOfType, so the tests depend on those object names. Every wait passes
 * RunUntil a condition and a count. Most text checks compare against raw "!!" keys, but the slide
 * show looks its title up through LORNETIALocalization.Get.
 */
using MisaFen;
using UnityEngine;
using Xunit;

// Banners and the slide show, tooltips, driven from the start.
public class BannerTests
{
	[Fact]
	public void FavouringAWeaponOpensATooltipThatItsCloseButtonCloses()
	{
		GameRun.ToFrontEnd();
		FrontEndTests.TapUntil("RosterButton", "WeaponsTab");
		FrontEndTests.TapUntil("WeaponsTab", "Weapon_weapon_chair");
		// Waits for the input lock to lift before checking that no close button exists yet, so the
		// close button found later can only come from the favourite tap.
		GameRun.RunUntil(() => !InputLock.IsLocked(), 100);
		Assert.Null(GameObject.Find("CloseButton"));

		FrontEndTests.TapUntil("FavoriteButton", "CloseButton");
		// GameObject.Find takes the first active object named Text, which the test expects to be
		// the tooltip's label.
		Assert.Equal("!!WEAPON_CACHE_FAVORTIE_LOCKED", GameObject.Find("Text").GetComponent<TMPro.LORNETIATextMeshProUGUI>().text);
		GameRun.Tap("CloseButton");
		// The close is confirmed through the tooltip controller singleton, not by the button
		// disappearing.
		GameRun.RunUntil(() => !Singleton<UIToolTipController>.Instance.IsActive(), 100);
	}

	[Fact]
	public void AFullGearLevelUpgradesAndItsBannerShowsThenGoes()
	{
		RosterTests.OpenSuperstar("wrestler_striker");
		WPResourceData resources = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData;
		// The fourth gear slot opens at level 2.
		FrontEndTests.TapUntil("DetailsTab", "LevelUpButton");
		GameRun.Tap("LevelUpButton");
		// The level is read from the save data rather than from the UI, because the gear slots
		// below depend on it.
		GameRun.RunUntil(() => resources.GetWrestler("wrestler_striker").Level == 2, 300);
		FrontEndTests.TapUntil("GearTab", "GearCraft");
		// Each pass crafts and equips one piece and waits until the equip button is gone before
		// starting the next, so every one of MiscParams.JaegerGearSlotCount slots is filled before
		// the level-up.
		for (int slot = 0; slot < MiscParams.JaegerGearSlotCount; slot++)
		{
			FrontEndTests.TapUntil("GearCraft", "CraftButton");
			GameRun.Tap("CraftButton");
			GameRun.Tap("EquipButton");
			GameRun.RunUntil(() => GameObject.Find("EquipButton") == null, 100);
		}
		// Coins are read after all the crafting, so the less-than check below reflects only the
		// level-up's cost.
		int coins = resources.SoftCurrency;

		FrontEndTests.TapUntil("GearUpgradeButton", "GearLevelUpButton");
		GameRun.Tap("GearLevelUpButton");
		GameRun.RunUntil(() => Object.FindObjectOfType<BannerController>() != null, 300);
		Assert.Equal("!!LOC_GEARLEVELUP", Object.FindObjectOfType<BannerController>().val_BannerText.text);
		Assert.Equal(2, resources.GetWrestler("wrestler_striker").GearLevel);
		Assert.True(resources.SoftCurrency < coins);
		// The banner must remove itself within the count for the test to end.
		GameRun.RunUntil(() => Object.FindObjectOfType<BannerController>() == null, 100);
	}

	[Fact]
	public void TheSlideShowStepsThroughEveryTipEachIntervalAndWraps()
	{
		GameRun.ToFrontEnd();
		SlideShowController slides = Singleton<SlideShowController>.Instance;
		slides.TriggerSlideShow(TipsType.Common);
		// Turns the interval into steps at 30 per second, so 2 seconds gives 60; running half of
		// that first places each later read in the middle of a tip's showing, away from the moment
		// a tip changes.
		int interval = (int)(slides.SlideShowInterval * 30);
		GameRun.Run(interval / 2);
		System.Collections.Generic.List<string> shown = new System.Collections.Generic.List<string>();
		// Five reads one interval apart: with four tips the fifth read lands on the first tip
		// again, which the two asserts below check.
		for (int i = 0; i <= 4; i++)
		{
			shown.Add(slides.title.text);
			GameRun.Run(interval);
		}
		// The common slide show takes every tip, in a shuffled order.
		Assert.Equal(4, System.Linq.Enumerable.Count(System.Linq.Enumerable.Distinct(shown.GetRange(0, 4))));
		Assert.Equal(shown[0], shown[4]);

		slides.StopSlideShow();
		GameRun.RunUntil(() => !slides.IsNowShowing, 100);

		// A later slide show of fewer tips starts from its first, wherever the last one stopped.
		Assert.Equal("", GameRun.Exceptions(() => { slides.TriggerSlideShow(TipsType.BeforeFTUE); GameRun.Run(5); }));
		Assert.Equal(LORNETIALocalization.Get("!!TIP_3_TITLE"), slides.title.text);
	}
	[Fact]
	public void ANewBeginnerMissionShowsItsBannerOnTheMapAndItsIconFliesToTheTopMenu()
	{
		GameRun.ToFrontEnd();
		// The missions menu fetches the events: the mission that the finished tutorial opened is new.
		GameRun.Tap("MissionRoot");
		GameRun.RunUntil(() => Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.IsNewFtueMission("FTUE_WinFights"), 300);
		// The missions screen is closed through UIManager's top screen before the test goes on to
		// the map.
		Singleton<UIManager>.Instance.TopScreen().CloseScreen();
		FrontEndTests.TapUntil("PlayButton", "RoadButton");
		FrontEndTests.TapUntil("RoadButton", "ChapterTile(Clone)");
		FrontEndTests.TapUntil("ChapterTile(Clone)", "Chapter1_Q1");

		GameRun.Tap("Chapter1_Q1");
		GameRun.RunUntil(() => Object.FindObjectOfType<NewMissionBannerController>() != null, 100);
		NewMissionBannerController banner = Object.FindObjectOfType<NewMissionBannerController>();
		Assert.Equal("!!RBE_PM_WIN_PVE", banner.val_BannerText.text);
		// Input stays locked while the banner shows.
		Assert.True(InputLock.IsLocked());
		// The dummy icon is hidden when its flight ends, and at that point it must sit at the top
		// menu's mission button.
		GameRun.RunUntil(() => !banner.dummyMissionIconRoot.activeSelf, 100);
		Assert.Equal(Singleton<TopMenuController>.Instance.missionRoot.transform.position, banner.dummyMissionIconRoot.transform.position);
		GameRun.RunUntil(() => Object.FindObjectOfType<NewMissionBannerController>() == null && !InputLock.IsLocked(), 100);
		// Once the banner has run, the mission no longer counts as new.
		Assert.False(Singleton<PlayerInfoScript>.Instance.SaveData.PlayerData.IsNewFtueMission("FTUE_WinFights"));
	}
}
