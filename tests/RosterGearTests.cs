/*
 * Opens the striker and goes through the gear tab to craft the first slot's gear from its parts,
 * then equips it. The second test checks that tapping a locked skin leaves the worn skin
 * unchanged. Each step waits for the next screen's object before going on.
 */
using MisaFen;
using UnityEngine;
using Xunit;

// Gear craft and equip, customising, the inventory, driven from the start.
public class RosterGearTests
{
	[Fact]
	public void CraftingTheSlotsGearFromItsPartsAndEquippingItFillsTheSlot()
	{
		RosterTests.OpenSuperstar("wrestler_striker");
		WPResourceData resources = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData;
		FrontEndTests.TapUntil("GearTab", "GearCraft");
		FrontEndTests.TapUntil("GearCraft", "CraftButton");
		GameRun.Tap("CraftButton");
		// After crafting, one Gear1 is held and 10 GearPart1 remain.
		Assert.Equal(1, resources.GetCurrencyAmount("Gear1"));
		Assert.Equal(10, resources.GetCurrencyAmount("GearPart1"));

		FrontEndTests.TapUntil("EquipButton", "GearEquipped");
		// Equipping fills slot 0 and takes the crafted gear out of the counts.
		Assert.True(resources.GetWrestler("wrestler_striker").GearSlotState[0]);
		Assert.Equal(0, resources.GetCurrencyAmount("Gear1"));
		Assert.Null(GameObject.Find("GearEquip(Clone)"));
	}

	[Fact]
	public void ASkinIsWornOnlyOnceTheSuperstarHoldsIt()
	{
		RosterTests.OpenSuperstar("wrestler_striker");
		WrestlerItem striker = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData.GetWrestler("wrestler_striker");
		FrontEndTests.TapUntil("SkinButton", "Skin_striker_gold");
		// The lock shows the skin is not yet held.
		Assert.NotNull(GameObject.Find("Skin_striker_gold/SkinLock"));
		GameRun.Tap("Skin_striker_gold");
		// The tap on a locked skin keeps the default visual.
		Assert.Equal("striker", striker.EquipedSkinVisualID);
	}
}
