/*
 * Shows one gear ingredient inside a craft view: an item tile and an "owned / required" count.
 * Init stores the required item and reads the player's stock of it, then UpdateGearImage rebuilds
 * the tile and text. When stock is short, the tile is clickable and opens the gear in
 * GearEquipController. OnTapFind queues the find screen for this reward. OnTapCraft hands the gear
 * to the equip screen if one exists.
 */
using UnityEngine;
using TMPro;
using LORNETIA;
using MisaFen;


public class RosterSuperstarGearCraftTileScript : MonoBehaviour
{
    [Header("Gear Craft Tile prefabs")]
    [SerializeField] private GameObject prefabGearTile;
    [SerializeField] private GameObject goGearImageRoot;

    [Header("Gear Craft Tile Text")]
    [SerializeField] private LORNETIATextMeshProUGUI textOwn;

    [Header("Tweens")]
    [SerializeField] public UITweenController CraftEffectTween;

    /// <summary>
    /// Set on each UpdateGearImage; stays null when RewardEntry rejects the currency id.
    /// </summary>
    private RewardEntry gearAsReward;
    ItemDataStrings Gear;

    public void Awake() {

    }

    /// <summary>
    /// Gear is assigned here and read by every other method, so Init must run first.
    /// </summary>
    public void Init(WrestlerItem _w, ItemDataStrings _gear, bool showConnector  = false) {
        Gear = _gear;

        int stock = PlayerInfoScript.Instance.SaveData.ResourcesData.GetCurrencyAmount(Gear.CurrencyID);
        UpdateGearImage(stock);
    }

    public void UpdateButton(int _stock) {

        if (Gear.CurrencyAmount <= _stock) {
        }
    }

    public void UpdateGearImage(int _stock) {
        // The old tile is destroyed so each update leaves exactly one tile.
        goGearImageRoot.transform.DestroyAllChildren();
        var tile = goGearImageRoot.transform.InstantiateAsChild(prefabGearTile).GetComponent<ItemTileScript>();

        if (tile) {
            RewardEntry reward = null;

            // try-catch for invalid currency ids. shouldn't be problem unless map changed.
            try {
                reward = new RewardEntry(Gear.CurrencyID, _stock);
            }
            catch (System.ArgumentException) {
            }
            // If the constructor threw, the tile is populated with a null reward.
            gearAsReward = reward;

            // The click handler is attached only when stock is below the required amount.
            if (_stock < Gear.CurrencyAmount) {
                tile.Populate(gearAsReward, ItemNumberOrientation.None, -1, onClick: ExploreGear);
            }
            else {
                tile.Populate(gearAsReward, ItemNumberOrientation.None, -1);
            }
        }

        int currentCurrency = _stock;
        int requiredCurrency = Gear.CurrencyAmount;

        // E.g. 3 owned of 5 needed shows "Own: 3 / 5" in red; the nobr tags keep the count on one
        // line.
        string colorText = (currentCurrency < requiredCurrency) ? "<#ff0000>" : "<#00ff00>";
        textOwn.text = colorText + LORNETIALocalization.Get("!!OWN") + ": <nobr>" + currentCurrency.ToString() + " / "
            + requiredCurrency.ToString() + "</nobr></color>";
    }

    public void ExploreGear(GameObject go) {
        var gearEquip = MisaFen.Singleton<UIManager>.Instance.GetScreen<GearEquipController>();
        // Passes the reward built in the last UpdateGearImage, which can be null.
        gearEquip.Populate(gearAsReward);
    }

    public void OnTapFind() {
        var info = new UIScreen.ScreenInfo();
        info.Add("target_currency", gearAsReward);
        MisaFen.Singleton<UIManager>.Instance.QueuePush("frontEnd_find_item", info);
    }

    public void OnTapCraft() {
        // Does nothing when no equip screen is available.
        var equipScreen = MisaFen.Singleton<UIManager>.Instance.TryGetScreen<GearEquipController>();
        if(equipScreen != null) {
            equipScreen.OnTapCraftFromGearTile(Gear);
        }
    }
}
