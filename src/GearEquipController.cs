using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using MisaFen;

/// <summary>
/// The gear equip screen of one gear slot: the gear piece the slot takes, how many the player
/// holds, and the parts its recipe takes. Crafting turns the parts into the piece; equipping puts
/// a held piece in the slot on the server, and the screen closes once the server agrees. A part
/// tile can show that part's own recipe (explore) or craft the part.
/// </summary>
public class GearEquipController : UIScreen
{
	public const string prefabName = "frontEnd_gear_equip";
	const string infoWrestler = "wrestler";
	const string infoSlot = "slot";

	public LORNETIATextMeshProUGUI NameText;
	public LORNETIATextMeshProUGUI OwnedText;
	public Transform PartGroup;
	public GameObject CraftTilePrefab;
	public GameObject EquipButton;
	public GameObject CraftButton;

	public WrestlerItem Wrestler { get; private set; }
	public int SlotIndex { get; private set; }
	public ItemDataStrings SlotGear { get; private set; }
	// The piece shown: the slot's gear, or a part explored from it.
	public RewardEntry Shown { get; private set; }

	public static void OpenGearEquip(WrestlerItem w, int slot)
	{
		UIScreen.ScreenInfo info = new UIScreen.ScreenInfo();
		info.Add(infoWrestler, w);
		info.Add(infoSlot, slot);
		Singleton<UIManager>.Instance.QueuePush(prefabName, info);
	}

	public override void Setup()
	{
		CraftTilePrefab = LORNETIAPrefabManager.Instance.FixPrefab(CraftTilePrefab) as GameObject;
	}

	public override IEnumerator PushRoutine(ScreenInfo info)
	{
		Wrestler = info.TryGet<WrestlerItem>(infoWrestler);
		SlotIndex = info.TryGet<int>(infoSlot);
		JaegerGroupGearData gear = JaegerGearDataDataManager.Instance.GetData(Wrestler.Form.GroupID, true);
		SlotGear = gear.Tiers[Wrestler.GearLevel - 1].Slots[SlotIndex].GearCurrency;
		Populate(new RewardEntry(SlotGear.CurrencyID, SlotGear.CurrencyAmount));
		return base.PushRoutine(info);
	}

	public void Populate(RewardEntry shown)
	{
		Shown = shown;
		string id = shown.GetItemID();
		WPResourceData resources = Singleton<PlayerInfoScript>.Instance.SaveData.ResourcesData;
		NameText.text = LORNETIALocalization.Get(shown.GetItemName());
		OwnedText.text = LORNETIALocalization.Get("!!OWN") + ": " + resources.GetCurrencyAmount(id) + " / " + shown.Amount;

		PartGroup.DestroyAllChildren();
		RecipeData recipe = RecipeDataManager.Instance.GetData(id, true);
		if (recipe != null)
		{
			foreach (ItemDataStrings part in recipe.Ingredients)
			{
				PartGroup.InstantiateAsChild(CraftTilePrefab).GetComponent<RosterSuperstarGearCraftTileScript>().Init(Wrestler, part);
			}
		}
		bool isSlotGear = id == SlotGear.CurrencyID;
		EquipButton.SetActive(isSlotGear && resources.GetCurrencyAmount(id) >= SlotGear.CurrencyAmount);
		CraftButton.SetActive(RecipeDataManager.Instance.CanCraftNow(id));
	}

	public void OnTapCraft()
	{
		RecipeDataManager.Instance.Craft(Shown.GetItemID(), delegate(bool success, Dictionary<string, object> dict)
		{
			Populate(Shown);
		});
	}

	/// <summary>
	/// Crafts a part from its own recipe; nothing happens when it cannot be crafted now.
	/// </summary>
	public void OnTapCraftFromGearTile(ItemDataStrings part)
	{
		RecipeDataManager.Instance.Craft(part.CurrencyID, delegate(bool success, Dictionary<string, object> dict)
		{
			Populate(Shown);
		});
	}

	public void OnTapEquip()
	{
		RosterSuperstarGearController.EquipGear(Wrestler.Form.ID, SlotIndex, delegate(bool success, Dictionary<string, object> dict)
		{
			if (success)
			{
				// The superstar under this screen stays in place: it takes the focus back as this
				// screen closes, which fills its gear tab again.
				CloseScreen();
			}
		});
	}
}
