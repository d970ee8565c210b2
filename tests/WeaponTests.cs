using System.Linq;
using MisaFen;
using UnityEngine;
using Xunit;

// The weapon cache, driven from the start.
public class WeaponTests : System.IDisposable
{
	public void Dispose()
	{
		GameRun.RunUntil(() => !InputLock.IsLocked(), 100);
	}

	// Opens the weapon cache tab of the roster hub and waits for its tiles.
	static void OpenCache()
	{
		GameRun.ToFrontEnd();
		TapUntil("RosterButton", "WeaponsTab");
		TapUntil("WeaponsTab", "Weapon_weapon_chair");
	}

	// The cache's bars slide in and out with input locked: taps wait for them, and each test ends
	// with input free, as the next test starts the program afresh.
	static void Tap(string name)
	{
		GameRun.RunUntil(() => !InputLock.IsLocked(), 100);
		GameRun.Tap(name);
		GameRun.RunUntil(() => !InputLock.IsLocked(), 100);
	}

	static void TapUntil(string name, string shown)
	{
		Tap(name);
		GameRun.RunUntil(() => GameObject.Find(shown) != null, 300);
	}

	static string[] ListedWeapons()
	{
		return Object.FindObjectsOfType<WeaponTileScript>().Where(t => t.name.StartsWith("Weapon_")).Select(t => t.Cell.weaponItem.Weapon.ID).ToArray();
	}

	static string Texts(string objectName)
	{
		return string.Join(" ", Object.FindObjectsOfType<TMPro.LORNETIATextMeshProUGUI>().Where(t => t.name == objectName).Select(t => t.text));
	}

	[Fact]
	public void CacheListsTheWeaponsStrongestFirstAndFiltersByColour()
	{
		OpenCache();
		Assert.Equal(new[] { "weapon_kendo", "weapon_ladder", "weapon_chair" }, ListedWeapons());
		Tap("FilterDropDown");
		Tap("FilterDropDown_0");
		GameRun.RunUntil(() => GameObject.Find("Weapon_weapon_ladder") == null, 100);
		Assert.Equal(new[] { "weapon_kendo", "weapon_chair" }, ListedWeapons());
	}

	[Fact]
	public void CompareThenEquipOnACharacterOfTheWeaponsColour()
	{
		OpenCache();
		Tap("CompareButton");
		Tap("Weapon_weapon_chair");
		Assert.Contains("Kendo stick", Texts("Name"));
		Assert.Contains("Steel chair", Texts("Name"));
		Tap("CancelCompareButton");

		Tap("Weapon_weapon_chair");
		TapUntil("EquipButton", "Character_wrestler_grappler");
		Assert.Null(GameObject.Find("Character_wrestler_flyer"));
		Tap("Character_wrestler_grappler");
		Tap("Character_wrestler_grappler");
		WrestlerItem grappler = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler("wrestler_grappler");
		GameRun.RunUntil(() => grappler.GetEquippedWeapon(false) != null, 100);
		Assert.Equal("weapon_chair", grappler.GetEquippedWeapon(false).Weapon.ID);
	}

	[Fact]
	public void ImprovingSpendsTheCoinsItsLevelDataAsksAndRefusesWithoutThem()
	{
		OpenCache();
		WPResourceData resources = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData;
		string kendo = resources.Weapons.Values.First(w => w.Weapon.ID == "weapon_kendo").UniqueID;
		TapUntil("ImproveButton", "ProceedButton");
		Tap("Weapon_weapon_chair");
		// The chair's 150 XP: 100 to level 2 and 50 more, at 2 coins an XP.
		Assert.Contains("300/1,000", Texts("Price"));

		// One coin short: no upgrade is offered.
		resources.SetCurrencyToInventoryLocal("SoftCurrency", 299, null);
		Tap("ProceedButton");
		Assert.Null(GameObject.Find("ConfirmUpgradeButton"));
		Assert.Equal(1, resources.Weapons[kendo].Level);

		resources.SetCurrencyToInventoryLocal("SoftCurrency", 1000, null);
		TapUntil("ProceedButton", "ConfirmUpgradeButton");
		// The coins spent meanwhile, the confirm refuses, naming them and the improve.
		resources.SetCurrencyToInventoryLocal("SoftCurrency", 0, null);
		TapUntil("ConfirmUpgradeButton", "SimplePopup_Body");
		Assert.Equal("You do not have enough coins to Improve.\n300", GameObject.Find("SimplePopup_Body").GetComponent<TMPro.TMP_Text>().text);
		Tap("SimplePopup_OK");
		resources.SetCurrencyToInventoryLocal("SoftCurrency", 1000, null);
		Tap("ConfirmUpgradeButton");
		GameRun.RunUntil(() => resources.Weapons[kendo].Level == 2, 100);
		Assert.Equal(700, resources.SoftCurrency);
		Assert.Equal(2, resources.Weapons.Count);
	}

	// The superstar hub's tabs stand in the code's order, and its weapon tab
	// equips a weapon of the superstar's colour on it.
	[Fact]
	public void TheSuperstarHubsWeaponTabEquipsAWeaponOnItsSuperstar()
	{
		RosterTests.OpenSuperstar("wrestler_grappler");
		Transform buttons = Object.FindObjectOfType<RosterSuperstarHubController>().transform.Find("Tabs/TabButtons");
		Assert.Equal(new[] { "DetailsTab", "GearTab", "MovesTab", "WeaponTab" }, buttons.Cast<Transform>().Select(t => t.name).ToArray());
		TapUntil("WeaponTab", "weapon_chair");
		Assert.Null(GameObject.Find("WeaponTile"));
		Tap("weapon_chair");
		WrestlerItem grappler = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler("wrestler_grappler");
		GameRun.RunUntil(() => grappler.GetEquippedWeapon(false) != null, 100);
		Assert.Equal("weapon_chair", grappler.GetEquippedWeapon(false).Weapon.ID);
	}
}
