using System.Linq;
using MisaFen;
using UnityEngine;
using Xunit;

// Issue 11: the weapon cache, driven from the start.
public class WeaponTests
{
	// Opens the weapon cache tab of the roster hub and waits for its tiles.
	static void OpenCache()
	{
		GameRun.ToFrontEnd();
		FrontEndTests.TapUntil("RosterButton", "WeaponsTab");
		FrontEndTests.TapUntil("WeaponsTab", "Weapon_weapon_chair");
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
		GameRun.Tap("FilterDropDown");
		GameRun.Tap("FilterDropDown_0");
		GameRun.RunUntil(() => GameObject.Find("Weapon_weapon_ladder") == null, 100);
		Assert.Equal(new[] { "weapon_kendo", "weapon_chair" }, ListedWeapons());
	}

	[Fact]
	public void CompareThenEquipOnACharacterOfTheWeaponsColour()
	{
		OpenCache();
		GameRun.Tap("CompareButton");
		GameRun.Tap("Weapon_weapon_chair");
		Assert.Contains("Kendo stick", Texts("Name"));
		Assert.Contains("Steel chair", Texts("Name"));
		GameRun.Tap("CancelCompareButton");

		GameRun.Tap("Weapon_weapon_chair");
		FrontEndTests.TapUntil("EquipButton", "Character_wrestler_grappler");
		Assert.Null(GameObject.Find("Character_wrestler_flyer"));
		GameRun.Tap("Character_wrestler_grappler");
		GameRun.Tap("Character_wrestler_grappler");
		WrestlerItem grappler = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler("wrestler_grappler");
		GameRun.RunUntil(() => grappler.GetEquippedWeapon(false) != null, 100);
		Assert.Equal("weapon_chair", grappler.GetEquippedWeapon(false).Weapon.ID);
	}
}
